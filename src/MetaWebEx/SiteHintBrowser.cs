/*
 * Declares the browser contract that site hints use. It has identity and capability flags that
 * only a subclass can set, and abstract launch, run-state, kill, close, speed and script calls
 * that each browser must supply. WebBrowser adds nothing and is the base the caller's browser
 * derives from.
 */
using System;
using System.Collections.Generic;

namespace MetaWebEx
{
	/// <summary>
	/// A browser that a site hint can record from. Its flags are set by the class that implements
	/// it.
	/// </summary>
	public abstract class SiteHintBrowser
	{
		public class LaunchParams
		{
		}

		public class RunningParams
		{
		}

		/// <summary>
		/// The setters are protected, so the flags change only from inside the browser's own class.
		/// Any flag a subclass leaves alone reads false, and Id and Name read null.
		/// </summary>
		public string Id { get; protected set; }
		public string Name { get; protected set; }
		public bool IsInstalled { get; protected set; }
		public bool IsDefault { get; protected set; }
		public bool IsProtected { get; protected set; }
		public bool IsTagPollingSupported { get; protected set; }
		public bool IsAbleForceFullHD { get; protected set; }
		public bool IsAble6chAudioPlayback { get; protected set; }
		public bool IsAbleSubtitleCapture { get; protected set; }
		public bool IsAbleSubtitleSearch { get; protected set; }
		public bool IsSandboxable { get; protected set; }
		public bool IsVideoRecordable { get; protected set; }
		public bool DoesSubtitleCaptureRequireWorkaround { get; protected set; }
		public bool IsHighSpeedVideoRecordingSupported { get; protected set; }
		public bool IsAdvancedSplittingSupported { get; protected set; }

		public abstract bool PreLaunch(LaunchParams param);
		public abstract bool Launch(LaunchParams param);
		public abstract bool Launch(string url);
		public abstract string GetCommandLineArguments(LaunchParams param);
		public abstract bool IsRunning(ref RunningParams param);
		public abstract bool IsRunning();
		public abstract bool Kill();
		public abstract bool Close();
		public abstract List<RecordingSpeed> GetRecordingSpeeds();
		public abstract string GetJavascriptCodeToInject();
	}

	/// <summary>
	/// The caller's browser, which SiteHintBrowserManaged wraps.
	/// </summary>
	public abstract class WebBrowser : SiteHintBrowser
	{
	}
}
