// STAND-IN for the native recording engine, which is not in this tree and is not rebuilt here.
// The real engine hooks browsers and players and captures their audio and video. This one only
// keeps what MetaWebExManaged tells it through the IMetaWebEx_* entry points and answers from
// that: it hooks, captures and records nothing, so volume levels read 0 and CheckRadioRip false.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MetaWebEx;

internal partial class MetaWebExManaged
{
	/// <summary>
	/// What the stand-in engine has been told.
	/// </summary>
	internal sealed class NativeMetaWebEx
	{
		public bool Running;
		public readonly HashSet<Feature> StartedFeatures = new HashSet<Feature>();
		public readonly HashSet<Feature> MutedFeatures = new HashSet<Feature>();
		public readonly Dictionary<Feature, int> VolumeLevels = new Dictionary<Feature, int>();

		public bool HighSpeedHooking, AudiobookFlag, AllowedToGetTags, StudioQualityRecording;
		public uint StudioQualitySampleRate = 96000;
		public RecordingSpeed StreamRecorderSpeed, VideoSpeed;
		public SessionTags SessionTags;
		public bool SessionTagsActive;
		public List<int> JoinItemIds;
		public bool JoinIsAuto;

		public string BrowserId;
		public bool AdvancedSplitting, RecordOneVideoMode;

		public readonly Dictionary<int, NativeItem> Items = new Dictionary<int, NativeItem>();
		public readonly List<object> LinkRequests = new List<object>();
		public int LicenseChanges;
		public readonly List<string> ChangedConfigKeys = new List<string>();
		public HookEngineManaged HookEngine;

		public NativeItem Item(int itemId)
		{
			NativeItem item;
			if (!Items.TryGetValue(itemId, out item))
				Items[itemId] = item = new NativeItem();
			return item;
		}
	}

	/// <summary>
	/// One item as the downloader reported it.
	/// </summary>
	internal sealed class NativeItem
	{
		public bool Started, Finished, ResolvingFailed;
		public ResolvingResult Resolved;
		public long BytesTransfered;
		public string MimeContentSubtype;
		public OperationResult Result;
	}

	internal sealed class NativeAdaptiveStreamingJoiner : IAdaptiveStreamingJoiner
	{
		public NativeAdaptiveStreamingJoiner(int itemId) { ItemId = itemId; }
		public readonly int ItemId;
	}

	/// <summary>
	/// The stand-in engine behind m_pMetaWebEx, or null once it is released.
	/// </summary>
	internal NativeMetaWebEx Native
	{
		get { return m_pMetaWebEx == IntPtr.Zero ? null : Engine(m_pMetaWebEx); }
	}

	private static NativeMetaWebEx Engine(IntPtr p) { return (NativeMetaWebEx)GCHandle.FromIntPtr(p).Target; }

	//- Create and release ---------------------------------------------

	private static IntPtr IMetaWebEx_Create() { return GCHandle.ToIntPtr(GCHandle.Alloc(new NativeMetaWebEx())); }

	private static void IMetaWebEx_Release(IntPtr p)
	{
		if (Engine(p).HookEngine != null)
			Engine(p).HookEngine.Dispose();
		GCHandle.FromIntPtr(p).Free();
	}

	//- Engine ------------------------------------------------------------

	private static void IMetaWebEx_Start(IntPtr p) { Engine(p).Running = true; }

	private static void IMetaWebEx_Stop(IntPtr p)
	{
		Engine(p).Running = false;
		Engine(p).StartedFeatures.Clear();
	}

	private static void IMetaWebEx_ClearCache(IntPtr p)
	{
		Dictionary<int, NativeItem> items = Engine(p).Items;
		foreach (int id in new List<int>(items.Keys))
			if (items[id].Finished)
				items.Remove(id);
	}

	private static void IMetaWebEx_RecordOneVideoMode(IntPtr p, bool val) { Engine(p).RecordOneVideoMode = val; }
	private static bool IMetaWebEx_FinalizeItem(IntPtr p, int id) { NativeItem item; return Engine(p).Items.TryGetValue(id, out item) && item.Finished; }
	private static void IMetaWebEx_RemoveItem(IntPtr p, int id) { Engine(p).Items.Remove(id); }
	private static void IMetaWebEx_DownloadVideoLink(IntPtr p, VideoLinkParams param) { Engine(p).LinkRequests.Add(param); }
	private static void IMetaWebEx_DownloadAudioLink(IntPtr p, AudioLinkParams param) { Engine(p).LinkRequests.Add(param); }
	private static void IMetaWebEx_LicenseChanged(IntPtr p) { Engine(p).LicenseChanges++; }
	private static void IMetaWebEx_ConfigChanged(IntPtr p, string keyName) { Engine(p).ChangedConfigKeys.Add(keyName); }

	//- Features ------------------------------------------------------------

	// A feature starts only while the engine runs.
	private static bool IMetaWebEx_StartFeature(IntPtr p, Feature feature, string siteHintSourceKey)
	{
		if (!Engine(p).Running)
			return false;
		Engine(p).StartedFeatures.Add(feature);
		return true;
	}

	private static bool IMetaWebEx_StopFeature(IntPtr p, Feature feature) { return Engine(p).StartedFeatures.Remove(feature); }
	private static bool IMetaWebEx_IsFeatureStarted(IntPtr p, Feature feature) { return Engine(p).StartedFeatures.Contains(feature); }

	private static bool IMetaWebEx_MuteFeature(IntPtr p, Feature feature, bool isMuted)
	{
		if (isMuted)
			Engine(p).MutedFeatures.Add(feature);
		else
			Engine(p).MutedFeatures.Remove(feature);
		return true;
	}

	private static bool IMetaWebEx_IsFeatureMuted(IntPtr p, Feature feature) { return Engine(p).MutedFeatures.Contains(feature); }
	private static void IMetaWebEx_SetFeatureVolumeLevel(IntPtr p, Feature feature, int value) { Engine(p).VolumeLevels[feature] = value; }

	private static int IMetaWebEx_GetFeatureVolumeLevel(IntPtr p, Feature feature)
	{
		int value;
		return Engine(p).VolumeLevels.TryGetValue(feature, out value) ? value : 50;
	}

	private static bool IMetaWebEx_CheckRadioRip(IntPtr p) { return false; }

	//- Stream recorder -----------------------------------------------------

	private static double IMetaWebEx_StreamRecorderGetAvgVolumeLevel1(IntPtr p, int streamingProcessId) { return 0.0; }
	private static double IMetaWebEx_StreamRecorderGetAvgVolumeLevel2(IntPtr p) { return 0.0; }

	private static double IMetaWebEx_StreamRecorderGetVolumeLevel1(IntPtr p, int streamingProcessId, ref double left, ref double right)
	{
		return IMetaWebEx_StreamRecorderGetVolumeLevel2(p, ref left, ref right);
	}

	private static double IMetaWebEx_StreamRecorderGetVolumeLevel2(IntPtr p, ref double left, ref double right)
	{
		left = right = 0.0;
		return 0.0;
	}

	// Recording and hooking follow the stream-recorder features' started flags.
	private static bool IMetaWebEx_StreamRecorderIsRecording1(IntPtr p, int streamingProcessId) { return Engine(p).StartedFeatures.Contains(Feature.FT_STREAM_RECORDER_WITH_TAGGING); }
	private static bool IMetaWebEx_StreamRecorderIsRecording2(IntPtr p) { return Engine(p).StartedFeatures.Contains(Feature.FT_STREAM_RECORDER_CONTINIOUS); }

	private static bool IMetaWebEx_IsStreamRecorderHooking(IntPtr p)
	{
		return IMetaWebEx_StreamRecorderIsRecording1(p, 0) || IMetaWebEx_StreamRecorderIsRecording2(p);
	}

	private static void IMetaWebEx_StreamRecorderStartJoin(IntPtr p, List<int> itemIds, bool isAuto)
	{
		Engine(p).JoinItemIds = itemIds;
		Engine(p).JoinIsAuto = isAuto;
	}

	private static void IMetaWebEx_StreamRecorderSetSessionTags(IntPtr p, SessionTags sessionTags) { Engine(p).SessionTags = sessionTags; }
	private static void IMetaWebEx_StreamRecorderSetSessionTagsActive(IntPtr p, bool value) { Engine(p).SessionTagsActive = value; }
	private static bool IMetaWebEx_GetStreamRecorderHighSpeedHooking(IntPtr p) { return Engine(p).HighSpeedHooking; }
	private static void IMetaWebEx_SetStreamRecorderHighSpeedHooking(IntPtr p, bool value) { Engine(p).HighSpeedHooking = value; }
	private static RecordingSpeed IMetaWebEx_GetCurrentStreamRecorderRecordingSpeed(IntPtr p) { return Engine(p).StreamRecorderSpeed; }
	private static void IMetaWebEx_SetCurrentStreamRecorderRecordingSpeed(IntPtr p, RecordingSpeed value) { Engine(p).StreamRecorderSpeed = value; }
	private static bool IMetaWebEx_GetStreamRecorderAudiobookFlag(IntPtr p) { return Engine(p).AudiobookFlag; }
	private static void IMetaWebEx_SetStreamRecorderAudiobookFlag(IntPtr p, bool value) { Engine(p).AudiobookFlag = value; }
	private static bool IMetaWebEx_GetStreamRecorderAllowedToGetTagsFromStreamingServiceFlag(IntPtr p) { return Engine(p).AllowedToGetTags; }
	private static void IMetaWebEx_SetStreamRecorderAllowedToGetTagsFromStreamingServiceFlag(IntPtr p, bool value) { Engine(p).AllowedToGetTags = value; }
	private static bool IMetaWebEx_GetStudioQualityRecording(IntPtr p) { return Engine(p).StudioQualityRecording; }
	private static void IMetaWebEx_SetStudioQualityRecording(IntPtr p, bool value) { Engine(p).StudioQualityRecording = value; }
	private static uint IMetaWebEx_GetStudioQualitySampleRate(IntPtr p) { return Engine(p).StudioQualitySampleRate; }
	private static void IMetaWebEx_SetStudioQualitySampleRate(IntPtr p, uint value) { Engine(p).StudioQualitySampleRate = value; }

	//- Internet video ------------------------------------------------------

	private static void IMetaWebEx_SetAdvancedSplitting(IntPtr p, bool bEnable) { Engine(p).AdvancedSplitting = bEnable; }
	private static RecordingSpeed IMetaWebEx_GetCurrentVideoRecordingSpeed(IntPtr p) { return Engine(p).VideoSpeed; }
	private static void IMetaWebEx_SetCurrentVideoRecordingSpeed(IntPtr p, RecordingSpeed value) { Engine(p).VideoSpeed = value; }
	private static string IMetaWebEx_GetBrowserIdForInternetVideoRecordingFeature(IntPtr p) { return Engine(p).BrowserId; }
	private static void IMetaWebEx_SetBrowserIdForInternetVideoRecordingFeature(IntPtr p, string value) { Engine(p).BrowserId = value; }

	// One hook engine per engine, over a native CHookEngine allocated on first request; the hook
	// engine frees it when it is disposed.
	private static unsafe IHookEngine IMetaWebEx_GetHookEngine(IntPtr p)
	{
		if (Engine(p).HookEngine == null)
		{
			CHookEngine* pHookEngine = (CHookEngine*)Marshal.AllocHGlobal(sizeof(CHookEngine));
			*pHookEngine = new CHookEngine();
			Engine(p).HookEngine = new HookEngineManaged(pHookEngine);
		}
		return Engine(p).HookEngine;
	}

	private static IAdaptiveStreamingJoiner IMetaWebEx_CreateAdaptiveStreamingJoiner(IntPtr p, int itemId) { return new NativeAdaptiveStreamingJoiner(itemId); }

	//- Downloader callbacks ------------------------------------------------

	private static void IMetaWebEx_DownloadStarted(IntPtr p, int itemId) { Engine(p).Item(itemId).Started = true; }

	private static void IMetaWebEx_DownloadUrlResolved(IntPtr p, int itemId, ResolvingResult result, bool failed)
	{
		Engine(p).Item(itemId).Resolved = result;
		Engine(p).Item(itemId).ResolvingFailed = failed;
	}

	private static void IMetaWebEx_DownloadProgress(IntPtr p, int itemId, long totalBytesTransfered) { Engine(p).Item(itemId).BytesTransfered = totalBytesTransfered; }

	private static void IMetaWebEx_DownloadFinished(IntPtr p, int itemId, string mimeContentSubtype, OperationResult result, string outputPath)
	{
		NativeItem item = Engine(p).Item(itemId);
		item.Finished = true;
		item.MimeContentSubtype = mimeContentSubtype;
		item.Result = result;
	}
}
