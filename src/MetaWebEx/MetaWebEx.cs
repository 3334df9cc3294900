/*
 * Wraps a native engine, reached through a raw pointer and the IMetaWebEx_ functions, behind
 * managed interfaces for features, downloads, stream recording and video recording. The
 * constructor builds the site-metadata, domain-recognizer, feature and fingerprint objects. It
 * then loads site hints from the embedded SourcesInfo resource and creates the native engine. The
 * feature objects hold this wrapper and forward their calls to it. Setters only store
 * collaborators, while the forwarding methods check the pointer, call native and return a fixed
 * fallback when it is zero; Dispose releases the engine and zeroes the pointer, so later calls
 * fall back too.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using MetaWebEx;
using System.Web.Script.Serialization;

internal partial class MetaWebExManaged : IMetaWebEx, IDownloaderListener, IAdaptiveStreamingJoinerFactory, IUrlIgnoreList, ILicenseCheckerListener, IConfigListener, IDisposable
{
	//- Construction -------------------------------------------------

	public MetaWebExManaged()
	{
		// Keeps the folder part of the running assembly's file path, for example the directory
		// that holds the loaded .dll.
		_basePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

		_siteMetadataManaged = new SiteMetadataManaged();
		_domainRecognizerManaged = new DomainRecognizerManaged();

		// The pointer stays zero until CreateNative at the end, so any call the feature
		// constructors below make back into this wrapper gets the zero-pointer fallbacks.
		m_pMetaWebEx = IntPtr.Zero;
		_urlResolver = null;
		_downloader = null;
		_userDataEvents = null;

		// Each feature receives this wrapper as its back-reference; the two stream-recorder
		// features share the StreamRecorderFeature type and differ only in the Feature value
		// passed.
		_internetAudioFeature = new InternetAudioFeature(Feature.FT_INTERNET_AUDIO, this);
		_internetVideoFeature = new InternetVideoFeature(Feature.FT_INTERNET_VIDEO, this);
		_streamRecorderWithTaggingFeature = new StreamRecorderFeature(Feature.FT_STREAM_RECORDER_WITH_TAGGING, this);
		_streamRecorderContinuousFeature = new StreamRecorderFeature(Feature.FT_STREAM_RECORDER_CONTINIOUS, this);
		_fingerprintService = new FingerprintServiceManaged();

		// Runs last; if reading or deserializing the hints throws, the constructor fails and no
		// native engine is created.
		CreateNative();
	}

	//- IMetaWebEx interface -----------------------------------------

	// IMetaWebEx
	public virtual void SetIdGenerator(IIdGenerator idGenerator)
	{
		_idGenerator = idGenerator;
	}

	public virtual void SetConfig(IConfig config)
	{
		_config = config;
	}

	public virtual void SetProxyRetriever(IProxyRetriever proxyRetriever)
	{
		_proxyRetriever = proxyRetriever;
	}

	public virtual void SetTextProvider(ITextProvider textProvider)
	{
		_textProvider = textProvider;
	}

	public virtual void SetTagsReaderFactory(ITagsReaderFactory tagsReaderFactory)
	{
		_tagsReaderFactory = tagsReaderFactory;
	}

	public virtual void SetMediaFileFactory(IMediaFileFactory mediaFileFactory)
	{
		_mediaFileFactory = mediaFileFactory;
	}

	public virtual void SetAppMainWnd(IntPtr appMainWnd)
	{
		_appMainWnd = appMainWnd;
	}

	public virtual void SetAppName(string appName)
	{
		_appName = appName;
	}

	public virtual void SetLicenseChecker(ILicenseChecker licenseChecker)
	{
		// Registers this wrapper as the checker's listener before storing it, so a null argument
		// throws here and the previously stored checker stays in place.
		licenseChecker.SetListener(this);

		_licenseChecker = licenseChecker;
	}

	public void SetUrlResolver(IUrlResolver urlResolver)
	{
		_urlResolver = urlResolver;
	}

	public virtual void SetDownloader(IDownloader downloader)
	{
		// Stored before registering, so a null argument is stored first and then throws on the
		// SetListener call.
		_downloader = downloader;

		_downloader.SetListener(this);
	}

    public virtual void SetDriverChecker(IDriverChecker driverChecker) 
    {
        _driverChecker = driverChecker;
    }

	public virtual void SetUserDataEvents(IUserDataEvents userDataEvents)
	{
		_userDataEvents = userDataEvents;
	}

	public virtual void SetListener(IMetaWebExListener listener)
	{
		_listener = listener;
	}

	public virtual void Start()
	{
		// With no native engine this returns silently; the forwarding methods below use the same
		// zero check, each with its own fallback.
		if (m_pMetaWebEx == IntPtr.Zero)
			return;

		IMetaWebEx_Start(m_pMetaWebEx);

		// Keeps this object reachable until the native call has returned, so the garbage collector
		// cannot treat the wrapper as dead while its raw pointer is still in use.
		GC.KeepAlive(this);
	}

	public virtual void Stop()
	{
		if (m_pMetaWebEx == IntPtr.Zero)
			return;

		IMetaWebEx_Stop(m_pMetaWebEx);

		GC.KeepAlive(this);
	}

	public virtual void ClearCache()
	{
		if (m_pMetaWebEx == IntPtr.Zero)
			return;

		IMetaWebEx_ClearCache(m_pMetaWebEx);

		GC.KeepAlive(this);
	}

	public void RecordOneVideoMode([MarshalAs(UnmanagedType.U1)] bool val)
	{
		if (m_pMetaWebEx == IntPtr.Zero)
			return;

		IMetaWebEx_RecordOneVideoMode(m_pMetaWebEx, val);

		GC.KeepAlive(this);
	}

	/// <summary>
	/// Returns an object built in the constructor, not a value from the native engine, so it is
	/// available even when the pointer is zero.
	/// </summary>
	public virtual SiteMetadata SiteMetadata
	{
		get
		{
			return _siteMetadataManaged;
		}
	}

	public virtual IDomainRecognizer DomainRecognizer
	{
		get
		{
			return _domainRecognizerManaged;
		}
	}

	public virtual IInternetAudioFeature InternetAudioFeature
	{
		get
		{
			return _internetAudioFeature;
		}
	}

	public virtual IInternetVideoFeature InternetVideoFeature
	{
		get
		{
			return _internetVideoFeature;
		}
	}

	public virtual IStreamRecorderWithTaggingFeature StreamRecorderWithTaggingFeature
	{
		get
		{
			return _streamRecorderWithTaggingFeature;
		}
	}

	public virtual StreamRecorderContinuousFeature StreamRecorderContinuousFeature
	{
		get
		{
			return _streamRecorderContinuousFeature;
		}
	}

	public virtual IFingerprintService FingerprintService
	{
		get
		{
			return _fingerprintService;
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool FinalizeItem(Int32 id)
	{
		// Reports false when no engine exists; otherwise the native call's result is returned
		// unchanged.
		if (m_pMetaWebEx == IntPtr.Zero)
			return false;

		bool bResult = IMetaWebEx_FinalizeItem(m_pMetaWebEx, id);

		GC.KeepAlive(this);

		return bResult;
	}

	public virtual void RemoveItem(Int32 id)
	{
		if (m_pMetaWebEx == IntPtr.Zero)
			return;

		IMetaWebEx_RemoveItem(m_pMetaWebEx, id);
	}

    public virtual void DownloadVideoLink(VideoLinkParams param)
    {
        if (m_pMetaWebEx == IntPtr.Zero)
            return;

        IMetaWebEx_DownloadVideoLink(m_pMetaWebEx, param);

        GC.KeepAlive(this);
    }

    public virtual void DownloadAudioLink(AudioLinkParams param)
    {
        if (m_pMetaWebEx == IntPtr.Zero)
            return;

        IMetaWebEx_DownloadAudioLink(m_pMetaWebEx, param);

        GC.KeepAlive(this);
    }

	public void SetPlaybackDeviceProvider(IPlaybackDeviceProvider playbackDeviceProvider)
	{
		_playbackDeviceProvider = playbackDeviceProvider;
	}

	public void SetEqualizersManager(IEqualizersManager equalizersManager)
	{
		_equalizersManager = equalizersManager;
	}

	public void SetSystemDefaultPlaybackDeviceResetter(ISystemDefaultPlaybackDeviceResetter defaultPlaybackDeviceResetter)
	{
		_defaultPlaybackDeviceResetter = defaultPlaybackDeviceResetter;
	}

	public void SetAudioVideoMultiplexerFactory(IAudioVideoMultiplexerFactory audioVideoMultiplexerFactory)
	{
		_audioVideoMultiplexerFactory = audioVideoMultiplexerFactory;
	}

	public void SetVideoResizerFactory(IVideoResizerFactory videoResizerFactory)
	{
		_videoResizerFactory = videoResizerFactory;
	}

	public void SetMediaJoinerFactory(IMediaJoinerFactory mediaJoinerFactory)
	{
		_mediaJoinerFactory = mediaJoinerFactory;
	}

	public void SetHookingVideoRecorder(IHookingVideoRecorder hookingVideoRecorder)
	{
		_hookingVideoRecorder = hookingVideoRecorder;
	}

	//-- IFeature -------------------------------------------------

	[return: MarshalAs(UnmanagedType.U1)]
	public bool StartFeature(Feature feature, string siteHintSourceKey)
	{
		// The site hint source key is passed to native as is; a zero pointer yields false without
		// starting anything.
		if (m_pMetaWebEx == IntPtr.Zero)
			return false;

		bool bResult = IMetaWebEx_StartFeature(m_pMetaWebEx, feature, siteHintSourceKey);

		GC.KeepAlive(this);

		return bResult;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool StopFeature(Feature feature)
	{
		if (m_pMetaWebEx == IntPtr.Zero)
			return false;

		bool bResult = IMetaWebEx_StopFeature(m_pMetaWebEx, feature);

		GC.KeepAlive(this);

		return bResult;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsFeatureStarted(Feature feature)
	{
		if (m_pMetaWebEx == IntPtr.Zero)
			return false;

		bool bResult = IMetaWebEx_IsFeatureStarted(m_pMetaWebEx, feature);

		GC.KeepAlive(this);

		return bResult;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool MuteFeature(Feature feature, [MarshalAs(UnmanagedType.U1)] bool isMuted)
	{
		if (m_pMetaWebEx == IntPtr.Zero)
			return false;

		bool bResult = IMetaWebEx_MuteFeature(m_pMetaWebEx, feature, isMuted);

		GC.KeepAlive(this);

		return bResult;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsFeatureMuted(Feature feature)
	{
		if (m_pMetaWebEx == IntPtr.Zero)
			return false;

		bool bResult = IMetaWebEx_IsFeatureMuted(m_pMetaWebEx, feature);

		GC.KeepAlive(this);

		return bResult;
	}

	public void SetFeatureVolumeLevel(Feature feature, int value)
	{
		if (m_pMetaWebEx == IntPtr.Zero)
			return;

		IMetaWebEx_SetFeatureVolumeLevel(m_pMetaWebEx, feature, value);

		GC.KeepAlive(this);
	}

	public int GetFeatureVolumeLevel(Feature feature)
	{
		// With no engine this returns 50 instead of asking native.
		if (m_pMetaWebEx == IntPtr.Zero)
			return 50;

		int iResult = IMetaWebEx_GetFeatureVolumeLevel(m_pMetaWebEx, feature);

		GC.KeepAlive(this);

		return iResult;
	}

	//-- IInternetFeature -----------------------------------------

	[return: MarshalAs(UnmanagedType.U1)]
	public bool CheckRadioRip()
	{
		if (m_pMetaWebEx == IntPtr.Zero)
			return false;

		bool bResult = IMetaWebEx_CheckRadioRip(m_pMetaWebEx);

		GC.KeepAlive(this);

		return bResult;
	}

	public IUrlIgnoreList GetUrlIgnoreList()
	{
		// This wrapper serves as the ignore list itself, but only while the native engine exists;
		// otherwise callers get null.
		if (m_pMetaWebEx != IntPtr.Zero)
		{
            return this;
		}
		else
		{
            return null;
		}
	}

	//-- IStreamRecorderWithTaggingFeature -------------------------

	public double GetStreamRecorderAvgVolumeLevel(int streamingProcessId)
	{
		// Overloads taking a streaming process id call the numbered "1" native functions; the
		// parameterless ones below call the "2" variants.
		if (m_pMetaWebEx == IntPtr.Zero)
			return 0.0;

		double result = IMetaWebEx_StreamRecorderGetAvgVolumeLevel1(m_pMetaWebEx, streamingProcessId);

		GC.KeepAlive(this);

		return result;
	}

	//-- StreamRecorderContinuousFeature -------------------------

	public double GetStreamRecorderAvgVolumeLevel()
	{
		if (m_pMetaWebEx == IntPtr.Zero)
			return 0.0;

		double result = IMetaWebEx_StreamRecorderGetAvgVolumeLevel2(m_pMetaWebEx);

		GC.KeepAlive(this);

		return result;
	}

	public double GetStreamRecorderVolumeLevel(int streamingProcessId, ref double left, ref double right)
	{
		// When no engine exists, left and right are left as the caller passed them and 0.0 is
		// returned.
		if (m_pMetaWebEx == IntPtr.Zero)
			return 0.0;

		double result = IMetaWebEx_StreamRecorderGetVolumeLevel1(m_pMetaWebEx, streamingProcessId, ref left, ref right);

		GC.KeepAlive(this);

		return result;
	}

	public double GetStreamRecorderVolumeLevel(ref double left, ref double right)
	{
		if (m_pMetaWebEx == IntPtr.Zero)
			return 0.0;

		double result = IMetaWebEx_StreamRecorderGetVolumeLevel2(m_pMetaWebEx, ref left, ref right);

		GC.KeepAlive(this);

		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsStreamRecorderRecording(int streamingProcessId)
	{
		if (m_pMetaWebEx == IntPtr.Zero)
			return false;

		bool bResult = IMetaWebEx_StreamRecorderIsRecording1(m_pMetaWebEx, streamingProcessId);

		GC.KeepAlive(this);

		return bResult;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsStreamRecorderRecording()
	{
		if (m_pMetaWebEx == IntPtr.Zero)
			return false;

		bool bResult = IMetaWebEx_StreamRecorderIsRecording2(m_pMetaWebEx);

		GC.KeepAlive(this);

		return bResult;
	}

	public void StartStreamRecorderJoin(List<Int32> itemIds, [MarshalAs(UnmanagedType.U1)] bool isAuto)
	{
		if (m_pMetaWebEx == IntPtr.Zero)
			return;

		// The item id list and the auto flag go to native in one call; nothing is joined when the
		// pointer is zero.
		IMetaWebEx_StreamRecorderStartJoin(m_pMetaWebEx, itemIds, isAuto);

		GC.KeepAlive(this);
	}

	public void SetSessionTags(SessionTags sessionTags)
	{
		if (m_pMetaWebEx == IntPtr.Zero)
			return;

		IMetaWebEx_StreamRecorderSetSessionTags(m_pMetaWebEx, sessionTags);

		GC.KeepAlive(this);
	}

	public void SetSessionTagsActive([MarshalAs(UnmanagedType.U1)] bool value)
	{
		if (m_pMetaWebEx == IntPtr.Zero)
			return;

		IMetaWebEx_StreamRecorderSetSessionTagsActive(m_pMetaWebEx, value);

		GC.KeepAlive(this);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsStreamRecorderHooking()
	{
		if (m_pMetaWebEx == IntPtr.Zero)
			return false;

		bool bResult = IMetaWebEx_IsStreamRecorderHooking(m_pMetaWebEx);

		GC.KeepAlive(this);

		return bResult;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool GetStreamRecorderHighSpeedHooking()
	{
		if (m_pMetaWebEx == IntPtr.Zero)
			return false;

		bool bResult = IMetaWebEx_GetStreamRecorderHighSpeedHooking(m_pMetaWebEx);

		GC.KeepAlive(this);

		return bResult;
	}

	public void SetStreamRecorderHighSpeedHooking([MarshalAs(UnmanagedType.U1)] bool value)
	{
		if (m_pMetaWebEx == IntPtr.Zero)
			return;

		IMetaWebEx_SetStreamRecorderHighSpeedHooking(m_pMetaWebEx, value);

		GC.KeepAlive(this);
	}

	public RecordingSpeed GetStreamRecorderCurrentRecordingSpeed()
	{
		// Null here means no engine, not a speed from native.
		if (m_pMetaWebEx == IntPtr.Zero)
			return null;

		RecordingSpeed recordingSpeed = IMetaWebEx_GetCurrentStreamRecorderRecordingSpeed(m_pMetaWebEx);

		GC.KeepAlive(this);

		return recordingSpeed;
	}

	public void SetStreamRecorderCurrentRecordingSpeed(RecordingSpeed value)
	{
		if (m_pMetaWebEx == IntPtr.Zero)
			return;

		IMetaWebEx_SetCurrentStreamRecorderRecordingSpeed(m_pMetaWebEx, value);

		GC.KeepAlive(this);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool GetStreamRecorderAudiobookFlag()
	{
		if (m_pMetaWebEx == IntPtr.Zero)
			return false;

		bool bResult = IMetaWebEx_GetStreamRecorderAudiobookFlag(m_pMetaWebEx);

		GC.KeepAlive(this);

		return bResult;
	}

	public void SetStreamRecorderAudiobookFlag([MarshalAs(UnmanagedType.U1)] bool value)
	{
		if (m_pMetaWebEx == IntPtr.Zero)
			return;
		
		IMetaWebEx_SetStreamRecorderAudiobookFlag(m_pMetaWebEx, value);

		GC.KeepAlive(this);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool GetStreamRecorderAllowedToGetTagsFromStreamingServiceFlag()
	{
		if (m_pMetaWebEx == IntPtr.Zero)
			return false;
		
		bool bResult = IMetaWebEx_GetStreamRecorderAllowedToGetTagsFromStreamingServiceFlag(m_pMetaWebEx);

		GC.KeepAlive(this);
		
		return bResult;
	}

	public void SetStreamRecorderAllowedToGetTagsFromStreamingServiceFlag([MarshalAs(UnmanagedType.U1)] bool value)
	{
		if (m_pMetaWebEx == IntPtr.Zero)
			return;
		
		 IMetaWebEx_SetStreamRecorderAllowedToGetTagsFromStreamingServiceFlag(m_pMetaWebEx, value);

		GC.KeepAlive(this);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool GetStudioQualityRecording()
	{
		if (m_pMetaWebEx == IntPtr.Zero)
			return false;

		bool bResult = IMetaWebEx_GetStudioQualityRecording(m_pMetaWebEx);

		GC.KeepAlive(this);
		
		return bResult;
	}

	public void SetStudioQualityRecording([MarshalAs(UnmanagedType.U1)] bool value)
	{
		if (m_pMetaWebEx == IntPtr.Zero)
			return;
		
		IMetaWebEx_SetStudioQualityRecording(m_pMetaWebEx, value);

		GC.KeepAlive(this);
	}

	public UInt32 GetStudioQualitySampleRate()
	{
		// With no engine this returns 96000 instead of asking native.
		if (m_pMetaWebEx == IntPtr.Zero)
			return 96000;

		UInt32 iResult = IMetaWebEx_GetStudioQualitySampleRate(m_pMetaWebEx);
		
		GC.KeepAlive(this);
		
		return iResult;
	}

	public void SetStudioQualitySampleRate(UInt32 value)
	{
		// Written as a conditional call instead of an early return, so KeepAlive runs whether or
		// not native is called.
		if (m_pMetaWebEx != IntPtr.Zero)
			IMetaWebEx_SetStudioQualitySampleRate(m_pMetaWebEx, value);
		
		GC.KeepAlive(this);
	}

	public void SetAdvancedSplitting([MarshalAs(UnmanagedType.U1)] bool bEnable)
	{
		if (m_pMetaWebEx == IntPtr.Zero)
			return;

		IMetaWebEx_SetAdvancedSplitting(m_pMetaWebEx, bEnable);

		GC.KeepAlive(this);
	}

	//-- IInternetVideoRecordingFeature ------------------------------------

	public virtual IHookEngine GetHookEngine()
	{
		if (m_pMetaWebEx != IntPtr.Zero)
		{
			IHookEngine ihookEngine = IMetaWebEx_GetHookEngine(m_pMetaWebEx);

			GC.KeepAlive(this);

			return ihookEngine;
		}
		else
		{
			return null;
		}
	}

	public virtual IAdaptiveStreamingJoinerFactory GetAdaptiveStreamingJoinerFactory()
	{
		// Always returns this wrapper, even with no engine; CreateAdaptiveStreamingJoiner then
		// returns null in that case.
		return this;
	}

	public RecordingSpeed GetCurrentVideoRecordingSpeed()
	{
		if (m_pMetaWebEx != IntPtr.Zero)
		{
			RecordingSpeed result = IMetaWebEx_GetCurrentVideoRecordingSpeed(m_pMetaWebEx);

			GC.KeepAlive(this);

			return result;
		}
		else
		{
			return null;
		}
	}

	public void SetCurrentVideoRecordingSpeed(RecordingSpeed value)
	{
		if (m_pMetaWebEx == IntPtr.Zero)
			return;

		IMetaWebEx_SetCurrentVideoRecordingSpeed(m_pMetaWebEx, value);

		GC.KeepAlive(this);
	}

	public string GetBrowserIdForVideoRecording()
	{
		if (m_pMetaWebEx != IntPtr.Zero)
		{
			string result = IMetaWebEx_GetBrowserIdForInternetVideoRecordingFeature(m_pMetaWebEx);

			GC.KeepAlive(this);

			return result;
		}
		else
		{
			return null;
		}
	}

	public void SetBrowserIdForVideoRecording(string value)
	{
		if (m_pMetaWebEx == IntPtr.Zero)
			return;

		IMetaWebEx_SetBrowserIdForInternetVideoRecordingFeature(m_pMetaWebEx, value);

		GC.KeepAlive(this);
	}

	//-- IDownloaderListener ------------------------------------------

	public virtual void OnDownloadStarted(Int32 itemId)
	{
		// SetDownloader registers this wrapper as the downloader's listener, so these callbacks
		// pass each item's progress straight to native by item id.
		if (m_pMetaWebEx == IntPtr.Zero)
			return;
		
		IMetaWebEx_DownloadStarted(m_pMetaWebEx, itemId);

		GC.KeepAlive(this);
	}

	public virtual void OnDownloadUrlResolved(Int32 itemId, ResolvingResult result, [MarshalAs(UnmanagedType.U1)] bool failed)
	{
		if (m_pMetaWebEx == IntPtr.Zero)
			return;

		IMetaWebEx_DownloadUrlResolved(m_pMetaWebEx, itemId, result, failed);

		GC.KeepAlive(this);
	}

	public virtual void OnDownloadProgress(Int32 itemId, Int64 totalBytesTransfered)
	{
		if (m_pMetaWebEx == IntPtr.Zero)
			return;

		IMetaWebEx_DownloadProgress(m_pMetaWebEx, itemId, totalBytesTransfered);

		GC.KeepAlive(this);
	}

	public virtual void OnDownloadFinished(Int32 itemId, string mimeContentSubtype, OperationResult result)
	{
		if (m_pMetaWebEx == IntPtr.Zero)
			return;

		// The downloader supplies no value for the last native argument, so null is passed.
		IMetaWebEx_DownloadFinished(m_pMetaWebEx, itemId, mimeContentSubtype, result, null);

		GC.KeepAlive(this);
	}

	// IAdaptiveStreamingJoinerFactory
	public virtual IAdaptiveStreamingJoiner CreateAdaptiveStreamingJoiner(int itemId)
	{
		if (m_pMetaWebEx == IntPtr.Zero)
			return null;

		IAdaptiveStreamingJoiner result = IMetaWebEx_CreateAdaptiveStreamingJoiner(m_pMetaWebEx, itemId);

		GC.KeepAlive(this);

		return result;
	}

	// ILicenseCheckerListener
	public virtual void OnLicenseChanged()
	{
		// SetLicenseChecker registers this wrapper, so license changes are forwarded to native
		// here.
		if (m_pMetaWebEx == IntPtr.Zero)
			return;

		IMetaWebEx_LicenseChanged(m_pMetaWebEx);

		GC.KeepAlive(this);
	}

	// IConfigListener
	public virtual void OnConfigChanged(string keyName)
	{
		if (m_pMetaWebEx == IntPtr.Zero)
			return;

		// The changed key name is passed to native unchanged.
		IMetaWebEx_ConfigChanged(m_pMetaWebEx, keyName);

		GC.KeepAlive(this);
	}

	//- Private -----------------------------------------------------

	private string GetSourcesInfoContent()
	{
		Assembly executingAssembly = Assembly.GetExecutingAssembly();
		// The ResourceManager base name is looked up in the executing assembly; GetObject returns
		// the SourcesInfo entry, which the cast below requires to be a string.
		string resourceName = "MetaWebEx.MetaWebEx";
		var resourceManager = new System.Resources.ResourceManager(resourceName, executingAssembly);
		// A resource that is not a string makes this cast throw InvalidCastException.
		return (string)resourceManager.GetObject("SourcesInfo");
	}

	// Reads the site hints shipped in SourcesInfo, hands them on, then creates the native engine.
	private void CreateNative()
	{
		// The SourcesInfo text is parsed as JSON into SiteHints, and the same object goes to the
		// site metadata and the PlayerApps singleton before IMetaWebEx_Create is called.
		SiteHints siteHints = new JavaScriptSerializer().Deserialize<SiteHints>(GetSourcesInfoContent());
		_siteMetadataManaged.SetSiteHints(siteHints);
		PlayerApps.Instance.LoadQualityProfilesFromSitehints(siteHints);

		m_pMetaWebEx = IMetaWebEx_Create();
	}

	// Releases the native engine once; every later call takes its zero-pointer fallback.
	private void FinalizeNative()
	{
		if (m_pMetaWebEx == IntPtr.Zero)
			return;

		// Release comes before zeroing, and the zero check above makes a second call do nothing,
		// so the engine is released at most once.
		IMetaWebEx_Release(m_pMetaWebEx);
		m_pMetaWebEx = IntPtr.Zero;

		GC.KeepAlive(this);
	}

	private void Destroy()
	{
		// Destroy adds no work of its own beyond FinalizeNative.
		FinalizeNative();
	}

	// IDisposable
	[HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		// Both branches end in FinalizeNative, so disposing and finalizer paths release the native
		// engine the same way.
		if (disposing)
		{
			Destroy();
		}
		else
		{
			FinalizeNative();
		}
	}

	public void Dispose()
	{
		Dispose(true);
		// Suppressing finalization after the release means the runtime will not finalize this
		// object again.
		GC.SuppressFinalize(this);
	}

	//- Data ----------------------------------------------------------

	private string _basePath;

	private IMetaWebExListener _listener;
	private IIdGenerator _idGenerator;
	private IConfig _config;
	private IPlaybackDeviceProvider _playbackDeviceProvider;
	private IProxyRetriever _proxyRetriever;
	private ITextProvider _textProvider;
	private ITagsReaderFactory _tagsReaderFactory;
	private IMediaFileFactory _mediaFileFactory;
	private IAudioVideoMultiplexerFactory _audioVideoMultiplexerFactory;
	private IVideoResizerFactory _videoResizerFactory;
	private IMediaJoinerFactory _mediaJoinerFactory;
	private IntPtr _appMainWnd;
	private string _appName;
	private IEqualizersManager _equalizersManager;
	private ISystemDefaultPlaybackDeviceResetter _defaultPlaybackDeviceResetter;
	private ILicenseChecker _licenseChecker;
	private IUrlResolver _urlResolver;
	private IDownloader _downloader;
	private IHookingVideoRecorder _hookingVideoRecorder;
    private IDriverChecker _driverChecker;
	private IUserDataEvents _userDataEvents;

	/// <summary>
	/// Raw handle of the native engine; zero means none exists, either because creation returned
	/// zero or because FinalizeNative already released it.
	/// </summary>
	private IntPtr m_pMetaWebEx;

	//- Data -----------------------------------------------------------

	// Aggregable interfaces
	private SiteMetadataManaged			 _siteMetadataManaged;
	private DomainRecognizerManaged		 _domainRecognizerManaged;
	private InternetAudioFeature		 _internetAudioFeature;
	private InternetVideoFeature		 _internetVideoFeature;
	private StreamRecorderFeature		 _streamRecorderWithTaggingFeature;
	private StreamRecorderFeature		 _streamRecorderContinuousFeature;
	private FingerprintServiceManaged	 _fingerprintService;
}

namespace MetaWebEx
{
	/// <summary>
	/// Feature object that forwards its internet-feature calls to the MetaWebExManaged wrapper it
	/// was built with.
	/// </summary>
	internal class InternetFeature : FeatureBase, IInternetFeature
	{
		public InternetFeature(Feature feature, MetaWebExManaged metaWebExManaged) : base(feature, metaWebExManaged)
		{
			// If the body does not reach the line that sets bInitialized, the finally block
			// disposes the base part before the exception leaves the constructor.
			bool bInitialized = false;

			try
			{
				// Keeps private copies of the same values already passed to the base constructor.
				_feature			= feature;
				_metaWebExManaged	= metaWebExManaged;
				bInitialized = true;
			}
			finally
			{
				if (bInitialized == false)
					base.Dispose(true);
			}
		}

		//- IInternetFeature interface --------------------------------

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool CheckRadioRip()
		{
			// Each of these methods delegates to the wrapper, so the wrapper's zero-pointer
			// fallbacks apply here too.
			return _metaWebExManaged.CheckRadioRip();
		}

		public virtual IUrlIgnoreList GetUrlIgnoreList()
		{
			return _metaWebExManaged.GetUrlIgnoreList();
		}

		public virtual void SetUrlResolver(IUrlResolver urlResolver)
		{
			_metaWebExManaged.SetUrlResolver(urlResolver);
		}
		
		//- IDisposable -----------------------------------------
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Both branches have nothing of their own to release and hand the same disposing flag
			// to the base class inside a finally block.
			if (disposing)
			{
				try
				{
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				try
				{
				}
				finally
				{
					base.Dispose(false);
				}
			}
		}

		//- Data -------------------------------------------------------

		private Feature _feature;
		private MetaWebExManaged _metaWebExManaged;
	}

	/// <summary>
	/// Audio variant of InternetFeature that keeps the same constructor guard and dispose
	/// forwarding.
	/// </summary>
	internal class InternetAudioFeature : InternetFeature, IInternetAudioFeature
	{
		public InternetAudioFeature(Feature feature, MetaWebExManaged metaWebExManaged) : base (feature, metaWebExManaged)
		{
			bool bInitialized = false;

			try
			{
				// These private fields belong to this class and are separate from
				// InternetFeature's private fields of the same names.
				_feature			= feature;
				_metaWebExManaged	= metaWebExManaged;
				bInitialized = true;
			}
			finally
			{
				if (bInitialized == false)
					base.Dispose(true);
			}
		}

		//- Data -------------------------------------------------------

		private Feature _feature;
		private MetaWebExManaged _metaWebExManaged;

		//- IDisposable ------------------------------------------
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// As in InternetFeature, both branches only pass the disposing flag on to the base
			// class.
			if (disposing)
			{
				try
				{
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				try
				{
				}
				finally
				{
					base.Dispose(false);
				}
			}
		}
	}
}
