/*
 * Tests for SiteHintBrowserManaged and JSCodeStorage. The wrapper is expected to take some flags
 * from the wrapped browser and others from its constructor arguments, and to pass calls straight
 * through to the browser. It is also expected to put a controller script ahead of the browser's
 * own script. The Wrap helper fixes the source key to "netflix" and sets every boolean argument
 * except the subtitle one, so each test varies only what it checks. The page scripts are read
 * through the IJSCodeStorage interface.
 */
using System.Collections.Generic;
using MetaWebEx;
using MetaWebExInterface;
using Xunit;

namespace MetaWebEx.Tests
{
	public class BrowserAndScriptTests
	{
		/// <summary>
		/// Only subtitleCapture and the speeds list vary between tests; the other positional
		/// booleans stay fixed so the flag assertions below can pin which argument surfaces as
		/// which property.
		/// </summary>
		static SiteHintBrowserManaged Wrap(FakeBrowser browser, bool subtitleCapture, List<RecordingSpeed> speeds = null)
		{
			return new SiteHintBrowserManaged("netflix", browser, true, true, false, subtitleCapture, true, false, speeds);
		}

		[Fact]
		public void BrowserFlagsComeFromTheBrowserAndTheSource()
		{
			var speeds = new List<RecordingSpeed>();
			var managed = Wrap(new FakeBrowser("js"), true, speeds);

			Assert.Equal("fake", managed.Id);
			Assert.Equal("Fake", managed.Name);
			Assert.True(managed.IsInstalled);
			Assert.False(managed.IsDefault);
			Assert.True(managed.IsProtected);
			Assert.True(managed.IsTagPollingSupported);
			Assert.True(managed.IsAbleForceFullHD);
			Assert.False(managed.IsAble6chAudioPlayback);
			Assert.True(managed.IsAbleSubtitleSearch);
			Assert.True(managed.IsSandboxable);
			Assert.False(managed.IsVideoRecordable);
			// This is true only because both the browser's flag and the subtitleCapture argument
			// are true; the last assertion shows that a false argument turns it off.
			Assert.True(managed.DoesSubtitleCaptureRequireWorkaround);
			Assert.True(managed.IsHighSpeedVideoRecordingSupported);
			Assert.False(managed.IsAdvancedSplittingSupported);
			// Same, not Equal: the list passed to the constructor is handed back by reference.
			// FakeBrowser returns null speeds, so the list cannot have come from the browser.
			Assert.Same(speeds, managed.GetRecordingSpeeds());
			Assert.False(Wrap(new FakeBrowser("js"), false).DoesSubtitleCaptureRequireWorkaround);
		}

		[Fact]
		public void BrowserCallsGoToTheWrappedBrowser()
		{
			var browser = new FakeBrowser("js");
			var managed = Wrap(browser, false);
			var launch = new SiteHintBrowser.LaunchParams();
			// Starts as null so that the later Same check proves IsRunning(ref) wrote the
			// browser's Filled object into it.
			SiteHintBrowser.RunningParams running = null;

			Assert.True(managed.PreLaunch(launch));
			Assert.True(managed.Launch(launch));
			Assert.True(managed.Launch("https://example.org/"));
			Assert.Equal("--fake", managed.GetCommandLineArguments(launch));
			Assert.True(managed.IsRunning(ref running));
			Assert.True(managed.IsRunning());
			Assert.True(managed.Kill());
			Assert.True(managed.Close());

			Assert.Same(browser.Filled, running);
			// FakeBrowser logs neither GetCommandLineArguments nor IsRunning(ref), so the single
			// "IsRunning" entry comes from the parameterless call. The list order matches the
			// order of the calls above.
			Assert.Equal(new[] { "PreLaunch", "Launch", "Launch https://example.org/", "IsRunning", "Kill", "Close" }, browser.Calls);
		}

		[Fact]
		public void InjectedScriptIsTheControllersThenTheBrowsersOwn()
		{
			string script = Wrap(new FakeBrowser("var browserOwn = 1;"), false).GetJavascriptCodeToInject();

			// TrimStart lets the controller script open with whitespace. With the "netflix"
			// source, it opens with the NetflixController object.
			Assert.StartsWith("var NetflixController = {", script.TrimStart());
			Assert.Contains("function selectController()", script);
			Assert.EndsWith("var browserOwn = 1;", script);
			// The controller's selectController function must come before the browser's text, so
			// the browser's script is appended rather than prepended.
			Assert.True(script.IndexOf("function selectController()") < script.IndexOf("var browserOwn"));
		}

		[Fact]
		public void BrowserWithoutScriptGetsNothingAdded()
		{
			// A null script from the browser stays null and an empty one stays empty, so no
			// controller code is added when the browser injects nothing.
			Assert.Null(Wrap(new FakeBrowser(null), false).GetJavascriptCodeToInject());
			Assert.Equal("", Wrap(new FakeBrowser(""), false).GetJavascriptCodeToInject());
		}

		[Fact]
		public void PageScriptsAreReachableThroughTheInterface()
		{
			IJSCodeStorage storage = new JSCodeStorage();

			string library = storage.codeTVPrograms();
			string check = storage.codeCheckVideoPage();

			Assert.Contains("function addStyle(name, css, doc)", library);
			Assert.Contains("function setMutedInt(muted)", library);
			Assert.StartsWith("function formatResponse(isVideo, reason)", check);
			Assert.Contains("goodVideoPage:isVideo, reason:reason, location:document.location.href", check);
			Assert.EndsWith("isProperVideoPage();", check.TrimEnd());
		}
	}
}
