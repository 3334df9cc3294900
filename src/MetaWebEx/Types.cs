/*
 * Declares the enums and plain data classes passed between the caller and the library. The classes
 * hold only auto-properties with no checks, so any property may be null or default.
 */
using System.Collections.Generic;

namespace MetaWebEx
{
	//- Enums ---------------------------------------------------------

	public enum Feature
	{
		/// <summary>
		/// The declaration order fixes the underlying values at 0 to 3. FeatureBase passes one of
		/// these to the engine to say which feature a call is for.
		/// </summary>
		FT_INTERNET_AUDIO,
		FT_INTERNET_VIDEO,
		FT_STREAM_RECORDER_WITH_TAGGING,
		FT_STREAM_RECORDER_CONTINIOUS
	}

	public enum WarningImportance
	{
		/// <summary>
		/// Declared from low to high, so the values 0, 1 and 2 compare in order of importance.
		/// </summary>
		WarningImportanceLow,
		WarningImportanceMedium,
		WarningImportanceHigh
	}

	public enum RecordingQuality { }

	public enum OperationResult { }

	//- Data ----------------------------------------------------------

	public class ResolvingResult { }

	public class RecordingSpeed { }

	public class RecordingQualityProfile
	{
		public string Name { get; set; }
	}

	public class SessionTags { }

	public class VideoLinkParams { }

	public class AudioLinkParams { }

	public class VideoInfoBoxSettings
	{
		public List<WarningSection> WarningSections { get; set; }
		public bool ShowWarningPanel { get; set; }
	}

	public class WarningSection
	{
		public string Id { get; set; }
		public bool Show { get; set; }
		public bool ShowMoreInfoLink { get; set; }
		public string Logo { get; set; }
		public string Text { get; set; }
		public string Link { get; set; }
		public WarningImportance Importance { get; set; }
	}

	public class VideoRecordingSettings
	{
		public bool HighSpeed { get; set; }
		public bool ForceFullHD { get; set; }
		public bool Enable6chAudio { get; set; }
	}

	/// <summary>
	/// The SourcesInfo resource, as JavaScriptSerializer reads it.
	/// </summary>
	public class SiteHints
	{
		/// <summary>
		/// JavaScriptSerializer fills properties by matching their names, so renaming one stops it
		/// being read from SourcesInfo.
		/// </summary>
		public List<SiteHint> Sites { get; set; }
	}

	public class SiteHint
	{
		public string SourceKey { get; set; }
		public List<RecordingQualityProfile> RecordingQualityProfiles { get; set; }
		// Not in the resource: filled from the player-app registry by SiteMetadataManaged.
		public List<SiteHintPlayerApp> PlayerApps { get; set; }
	}
}
