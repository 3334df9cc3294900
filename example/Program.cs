/*
 * Shows the calls a recording application makes. It creates the engine through MetaWebExFactory,
 * hands in its licence checker and downloader, and starts the engine and the internet audio
 * feature. It then reads info box warnings, a player app and site hints, wraps its own browser for
 * a site, and disposes the engine. Each step prints what it got, so the output can be checked line
 * by line.
 */
using System;
using System.Collections.Generic;
using MetaWebEx;

// Does the recording application's part, and no more: creates the engine and calls the library.
class Program
{
	// The application's licence checker and downloader: here they only keep the listener.
	class LicenseChecker : ILicenseChecker
	{
		/// <summary>
		/// Public so that Main can compare the listener with the engine; each SetListener call
		/// replaces the one kept before.
		/// </summary>
		public ILicenseCheckerListener Listener;
		public void SetListener(ILicenseCheckerListener listener) { Listener = listener; }
	}

	class Downloader : IDownloader
	{
		public IDownloaderListener Listener;
		public void SetListener(IDownloaderListener listener) { Listener = listener; }
	}

	// The application's browser.
	class Browser : WebBrowser
	{
		/// <summary>
		/// Only these three properties are set, so every other flag of SiteHintBrowser reads false.
		/// </summary>
		public Browser() { Id = "example"; Name = "Example browser"; IsInstalled = true; }
		public override bool PreLaunch(LaunchParams param) { return true; }
		public override bool Launch(LaunchParams param) { return true; }
		public override bool Launch(string url) { return true; }
		public override string GetCommandLineArguments(LaunchParams param) { return ""; }
		public override bool IsRunning(ref RunningParams param) { return false; }
		public override bool IsRunning() { return false; }
		public override bool Kill() { return true; }
		public override bool Close() { return true; }
		/// <summary>
		/// Gives null rather than an empty list, so any loop over the speeds has to test for null
		/// first.
		/// </summary>
		public override List<RecordingSpeed> GetRecordingSpeeds() { return null; }
		/// <summary>
		/// The script defines one helper, urlContains, which tests whether the page's full URL
		/// contains the given substring.
		/// </summary>
		public override string GetJavascriptCodeToInject() { return "function urlContains(s) { return document.location.href.includes(s); }"; }
	}

	static void Main()
	{
		IMetaWebEx engine = new MetaWebExFactory().CreateMetaWebEx();
		var licenseChecker = new LicenseChecker();
		var downloader = new Downloader();
		engine.SetLicenseChecker(licenseChecker);
		engine.SetDownloader(downloader);
		Console.WriteLine("licence checker got the engine as listener: " + (licenseChecker.Listener == engine));
		Console.WriteLine("downloader got the engine as listener: " + (downloader.Listener == engine));

		engine.Start();
		// The engine is started first, and the feature is then started with the site-hint source
		// key "spotify".
		Console.WriteLine("internet audio started for spotify: " + engine.InternetAudioFeature.Start("spotify"));
		engine.InternetAudioFeature.VolumeLevel = 70;
		Console.WriteLine("internet audio volume: " + engine.InternetAudioFeature.VolumeLevel);

		VideoInfoBoxSettings infoBox = new InfoBoxSettingsManaged("DE", engine.SiteMetadata)
			.GetSettingsForVideo("youtube", new VideoRecordingSettings { HighSpeed = true });
		foreach (WarningSection section in infoBox.WarningSections)
			Console.WriteLine("warning " + section.Id + ": " + (section.Show ? "shown, " + section.Text : "hidden"));

		PlayerApp tidal = PlayerApps.Instance.GetPlayerApp("TIDAL");
		Console.WriteLine("player app TIDAL: " + tidal.Name + ", " + tidal.GetRecordingQualityProfiles().Count + " quality profiles");
		SiteHint napster = engine.SiteMetadata.FindSite("napster");
		Console.WriteLine("site hint napster: " + napster.PlayerApps.Count + " player apps");
		// A key that no site hint has is expected to give null, which this line prints as none.
		Console.WriteLine("site hint for an unknown key: " + (engine.SiteMetadata.FindSite("unknown") == null ? "none" : "found"));

		var browser = new SiteHintBrowserManaged("netflix", new Browser(), true, true, true, false, false, false, null);
		Console.WriteLine("browser " + browser.Name + " script length: " + browser.GetJavascriptCodeToInject().Length);

		((IDisposable)engine).Dispose();
		Console.WriteLine("after dispose, volume reads " + engine.InternetAudioFeature.VolumeLevel);
	}
}
