/*
 * Test doubles shared by the engine and browser tests. ListenerKeeper plays both the license
 * checker and the downloader and keeps whichever listener the engine hands it, so tests can call
 * that listener directly. FakeBrowser fixes its flags and script in the constructor. It returns
 * true from every action and logs most action names to Calls in order. The assembly attribute
 * makes the tests run one after another.
 */
using System.Collections.Generic;
using MetaWebEx;
using Xunit;

// PlayerApps is one instance per process, and some tests replace it.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MetaWebEx.Tests
{
	class ListenerKeeper : ILicenseChecker, IDownloader
	{
		public ILicenseCheckerListener LicenseListener;
		public IDownloaderListener DownloaderListener;
		/// <summary>
		/// The two SetListener overloads differ only by listener type, so each registration lands
		/// in its own field.
		/// </summary>
		public void SetListener(ILicenseCheckerListener listener) { LicenseListener = listener; }
		public void SetListener(IDownloaderListener listener) { DownloaderListener = listener; }
	}

	class FakeBrowser : WebBrowser
	{
		public string Script;
		public List<string> Calls = new List<string>();
		/// <summary>
		/// The same object is returned on every IsRunning(ref) call, so tests can check it by
		/// identity.
		/// </summary>
		public RunningParams Filled = new RunningParams();

		public FakeBrowser(string script)
		{
			Script = script;
			// Flags not set here, such as IsDefault and IsVideoRecordable, are expected to read
			// false through the wrapper.
			Id = "fake"; Name = "Fake"; IsInstalled = true; IsTagPollingSupported = true; IsSandboxable = true;
			DoesSubtitleCaptureRequireWorkaround = true; IsHighSpeedVideoRecordingSupported = true;
		}

		public override bool PreLaunch(LaunchParams param) { Calls.Add("PreLaunch"); return true; }
		public override bool Launch(LaunchParams param) { Calls.Add("Launch"); return true; }
		public override bool Launch(string url) { Calls.Add("Launch " + url); return true; }
		/// <summary>
		/// Not logged, like IsRunning(ref) below, which is why neither appears in the expected call
		/// list.
		/// </summary>
		public override string GetCommandLineArguments(LaunchParams param) { return "--fake"; }
		public override bool IsRunning(ref RunningParams param) { param = Filled; return true; }
		public override bool IsRunning() { Calls.Add("IsRunning"); return true; }
		public override bool Kill() { Calls.Add("Kill"); return true; }
		public override bool Close() { Calls.Add("Close"); return true; }
		/// <summary>
		/// Returns null, so any speeds the wrapper reports must come from its own constructor.
		/// </summary>
		public override List<RecordingSpeed> GetRecordingSpeeds() { return null; }
		public override string GetJavascriptCodeToInject() { return Script; }
	}
}
