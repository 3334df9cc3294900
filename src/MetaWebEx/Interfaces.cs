/*
 * Declares the contract between the recording application and this library. The application hands
 * in collaborators through IMetaWebEx's setters, starts the engine, and then works through the
 * feature objects, site metadata and hook engine the engine exposes. The listener interfaces are
 * what the application's downloader and licence checker receive through SetListener to report back
 * on.
 */
using System;
using System.Collections.Generic;

namespace MetaWebEx
{
	//- Handed in by the caller ---------------------------------------

	public interface IIdGenerator { }
	/// <summary>
	/// These declare no members, so any class of the caller's can implement them as it stands.
	/// </summary>
	public interface IConfig { }
	public interface IProxyRetriever { }
	public interface ITextProvider { }
	public interface ITagsReaderFactory { }
	public interface IMediaFileFactory { }
	public interface IDriverChecker { }
	public interface IUserDataEvents { }
	public interface IMetaWebExListener { }
	public interface IUrlResolver { }
	public interface IPlaybackDeviceProvider { }
	public interface IEqualizersManager { }
	public interface ISystemDefaultPlaybackDeviceResetter { }
	public interface IAudioVideoMultiplexerFactory { }
	public interface IVideoResizerFactory { }
	public interface IMediaJoinerFactory { }
	public interface IHookingVideoRecorder { }

	/// <summary>
	/// The checker reports through the listener it is given, whose only call, OnLicenseChanged,
	/// carries no detail of the change.
	/// </summary>
	public interface ILicenseChecker
	{
		void SetListener(ILicenseCheckerListener listener);
	}

	/// <summary>
	/// The downloader reports each item, named by an Int32 id, to the listener it is given.
	/// </summary>
	public interface IDownloader
	{
		void SetListener(IDownloaderListener listener);
	}

	//- Implemented by this library -----------------------------------

	public interface IMetaWebEx
	{
		/// <summary>
		/// The example calls the setters it uses before Start.
		/// </summary>
		void SetIdGenerator(IIdGenerator idGenerator);
		void SetConfig(IConfig config);
		void SetProxyRetriever(IProxyRetriever proxyRetriever);
		void SetTextProvider(ITextProvider textProvider);
		void SetTagsReaderFactory(ITagsReaderFactory tagsReaderFactory);
		void SetMediaFileFactory(IMediaFileFactory mediaFileFactory);
		void SetAppMainWnd(IntPtr appMainWnd);
		void SetAppName(string appName);
		void SetLicenseChecker(ILicenseChecker licenseChecker);
		void SetDownloader(IDownloader downloader);
		void SetDriverChecker(IDriverChecker driverChecker);
		void SetUserDataEvents(IUserDataEvents userDataEvents);
		void SetListener(IMetaWebExListener listener);
		void Start();
		void Stop();
		void ClearCache();
		SiteMetadata SiteMetadata { get; }
		IDomainRecognizer DomainRecognizer { get; }
		IInternetAudioFeature InternetAudioFeature { get; }
		IInternetVideoFeature InternetVideoFeature { get; }
		IStreamRecorderWithTaggingFeature StreamRecorderWithTaggingFeature { get; }
		StreamRecorderContinuousFeature StreamRecorderContinuousFeature { get; }
		IFingerprintService FingerprintService { get; }
		bool FinalizeItem(Int32 id);
		void RemoveItem(Int32 id);
		void DownloadVideoLink(VideoLinkParams param);
		void DownloadAudioLink(AudioLinkParams param);
	}

	/// <summary>
	/// Each call names its item by id. The resolved call carries a ResolvingResult with a separate
	/// failed flag, and the finished call carries the MIME content subtype and an OperationResult.
	/// </summary>
	public interface IDownloaderListener
	{
		void OnDownloadStarted(Int32 itemId);
		void OnDownloadUrlResolved(Int32 itemId, ResolvingResult result, bool failed);
		void OnDownloadProgress(Int32 itemId, Int64 totalBytesTransfered);
		void OnDownloadFinished(Int32 itemId, string mimeContentSubtype, OperationResult result);
	}

	public interface ILicenseCheckerListener
	{
		void OnLicenseChanged();
	}

	public interface IConfigListener
	{
		void OnConfigChanged(string keyName);
	}

	public interface IAdaptiveStreamingJoinerFactory
	{
		IAdaptiveStreamingJoiner CreateAdaptiveStreamingJoiner(int itemId);
	}

	public interface IAdaptiveStreamingJoiner { }
	public interface IUrlIgnoreList { }

	//- Features ------------------------------------------------------

	public interface IFeature
	{
		/// <summary>
		/// Start takes a site-hint source key, the same kind of key as SiteHint.SourceKey and the
		/// player app ids such as "spotify". FeatureBase marshals the bool results of Start, Stop
		/// and Mute as one byte.
		/// </summary>
		bool Start(string siteHintSourceKey);
		bool Stop();
		bool IsStarted { get; }
		bool Mute(bool isMuted);
		bool IsMuted { get; }
		/// <summary>
		/// FeatureBase passes the value to the engine unchanged, with no range check.
		/// </summary>
		int VolumeLevel { get; set; }
	}

	/// <summary>
	/// The internet features add radio-rip checking, a URL ignore list and a replaceable URL
	/// resolver to the common feature calls.
	/// </summary>
	public interface IInternetFeature : IFeature
	{
		bool CheckRadioRip();
		IUrlIgnoreList GetUrlIgnoreList();
		void SetUrlResolver(IUrlResolver urlResolver);
	}

	public interface IInternetAudioFeature : IInternetFeature { }

	public interface IInternetVideoFeature : IInternetFeature
	{
		void SetAudioVideoMultiplexerFactory(IAudioVideoMultiplexerFactory audioVideoMultiplexerFactory);
		void SetVideoResizerFactory(IVideoResizerFactory videoResizerFactory);
		void SetMediaJoinerFactory(IMediaJoinerFactory mediaJoinerFactory);
		void SetHookingVideoRecorder(IHookingVideoRecorder hookingVideoRecorder);
		IHookEngine GetHookEngine();
		IAdaptiveStreamingJoinerFactory GetAdaptiveStreamingJoinerFactory();
		RecordingSpeed CurrentRecordingSpeed { get; set; }
		string BrowserId { get; set; }
		void SetAdvancedSplitting(bool bEnable);
		void RecordOneVideoMode(bool bEnable);
	}

	/// <summary>
	/// The per-process calls and the session tags; the settings below are shared with the
	/// continuous feature.
	/// </summary>
	public interface IStreamRecorderWithTaggingFeature : IFeature
	{
		/// <summary>
		/// These calls take the streaming process id. GetVolumeLevel returns one level and writes
		/// the left and right channel levels through its ref arguments.
		/// </summary>
		double GetAvgVolumeLevel(int streamingProcessId);
		double GetVolumeLevel(int streamingProcessId, ref double left, ref double right);
		bool IsRecording(int streamingProcessId);
		void SetSessionTags(SessionTags sessionTags);
		void SetSessionTagsActive(bool value);
		bool IsAllowedToGetTagsFromStreamingService { get; set; }

		void SetPlaybackDeviceProvider(IPlaybackDeviceProvider playbackDeviceProvider);
		void SetEqualizersManager(IEqualizersManager equalizersManager);
		void SetSystemDefaultPlaybackDeviceResetter(ISystemDefaultPlaybackDeviceResetter defaultPlaybackDeviceResetter);
		void StartJoin(List<int> itemIds, bool isAuto);
		bool IsHooking { get; }
		bool IsHighSpeedHooking { get; set; }
		bool IsOptimizedForAudiobooks { get; set; }
		bool IsStudioQualityRecording { get; set; }
		uint StudioQualitySampleRate { get; set; }
		RecordingSpeed CurrentRecordingSpeed { get; set; }
	}

	/// <summary>
	/// Repeats the tagging recorder's settings, but its level and recording calls take no process
	/// id, and it has no session tags.
	/// </summary>
	public interface StreamRecorderContinuousFeature : IFeature
	{
		double GetAvgVolumeLevel();
		double GetVolumeLevel(ref double left, ref double right);
		bool IsRecording();

		void SetPlaybackDeviceProvider(IPlaybackDeviceProvider playbackDeviceProvider);
		void SetEqualizersManager(IEqualizersManager equalizersManager);
		void SetSystemDefaultPlaybackDeviceResetter(ISystemDefaultPlaybackDeviceResetter defaultPlaybackDeviceResetter);
		void StartJoin(List<int> itemIds, bool isAuto);
		bool IsHooking { get; }
		bool IsHighSpeedHooking { get; set; }
		bool IsOptimizedForAudiobooks { get; set; }
		bool IsStudioQualityRecording { get; set; }
		uint StudioQualitySampleRate { get; set; }
		RecordingSpeed CurrentRecordingSpeed { get; set; }
	}

	//- Site metadata -------------------------------------------------

	public interface SiteMetadata
	{
		/// <summary>
		/// SiteMetadataManaged compares the source key with ordinal string equality, so case
		/// matters. It gives null when no hint has the key or when no hints were set.
		/// </summary>
		SiteHint FindSite(string sourceKey);
	}

	public interface IDomainRecognizer { }

	//- Hooking, fingerprints, detectors, info box --------------------

	public interface IHookEngine
	{
		/// <summary>
		/// HookEngineManaged creates the audio hook, the video hook and the frame converter once,
		/// in its constructor.
		/// </summary>
		void Init();
		IAudioHook GetAudioHook();
		IVideoHook GetVideoHook();
		IVideoFrameConverter GetVideoFrameConverter();
	}

	public interface IAudioHook { }
	public interface IVideoHook { }
	public interface IVideoFrameConverter { }
	public interface IFingerprintService { }
	public interface IIncompatibleAppsDetector { }

	public interface IIncompatibleAppsDetectorFactory
	{
		IIncompatibleAppsDetector CreateIncompatibleAppsDetector();
	}

	public interface IInfoBoxSettings
	{
		/// <summary>
		/// Builds the info box for one site-hint source key and the chosen recording settings; the
		/// example reads the warning sections of the result.
		/// </summary>
		VideoInfoBoxSettings GetSettingsForVideo(string siteHintSourceKey, VideoRecordingSettings recordingSettings);
	}
}

namespace MetaWebExInterface
{
	/// <summary>
	/// This interface sits in its own namespace, so callers need MetaWebExInterface as well as
	/// MetaWebEx.
	/// </summary>
	public interface IJSCodeStorage
	{
		string codeTVPrograms();
		string codeCheckVideoPage();
	}
}
