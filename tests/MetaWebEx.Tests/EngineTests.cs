/*
 * Engine-level tests, each on an engine made by MetaWebExFactory and disposed after the test.
 * ListenerKeeper stands in for the license checker and the downloader and keeps the listeners the
 * engine registers, so a test can fire notifications back into the engine. Native casts the engine
 * to MetaWebExManaged to read what reached the native side. The tests cover the start, stop and
 * dispose lifecycle, per-feature state, stream recorder settings that both recorder features
 * share, downloader item tracking, license and config notices, the hook engine and the fingerprint
 * service.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using MetaWebEx;
using Xunit;

namespace MetaWebEx.Tests
{
	public class EngineTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new EngineTests instance for every test, so each test gets its own engine
		/// and ListenerKeeper.
		/// </summary>
		readonly IMetaWebEx engine = new MetaWebExFactory().CreateMetaWebEx();
		readonly ListenerKeeper keeper = new ListenerKeeper();

		/// <summary>
		/// Assumes the factory returns a MetaWebExManaged.
		/// </summary>
		MetaWebExManaged.NativeMetaWebEx Native { get { return ((MetaWebExManaged)engine).Native; } }

		/// <summary>
		/// The lifecycle test disposes the engine itself, so this second Dispose must not throw.
		/// </summary>
		public void Dispose() { ((IDisposable)engine).Dispose(); }

		IFeature[] AllFeatures()
		{
			// A new array on each call. The nested loop compares its entries by reference only.
			return new IFeature[] { engine.InternetAudioFeature, engine.InternetVideoFeature,
				engine.StreamRecorderWithTaggingFeature, engine.StreamRecorderContinuousFeature };
		}

		[Fact]
		public void LifecycleHandsOutListenersAndEndsInFallbacks()
		{
			engine.SetLicenseChecker(keeper);
			engine.SetDownloader(keeper);
			// The engine registers itself as the listener for both services.
			Assert.Same(engine, keeper.LicenseListener);
			Assert.Same(engine, keeper.DownloaderListener);

			engine.Start();
			Assert.True(engine.InternetAudioFeature.Start("spotify"));
			engine.Stop();
			Assert.False(engine.InternetAudioFeature.IsStarted);

			// Set before disposal but read back as 50 afterwards: once disposed, the features give
			// fallback answers whatever their earlier state was.
			engine.InternetAudioFeature.VolumeLevel = 70;
			((IDisposable)engine).Dispose();
			engine.Start();
			Assert.False(engine.InternetAudioFeature.Start("spotify"));
			Assert.Equal(50, engine.InternetAudioFeature.VolumeLevel);
			Assert.Null(engine.InternetAudioFeature.GetUrlIgnoreList());
			Assert.Null(engine.InternetVideoFeature.GetHookEngine());
			// The factory is still returned after disposal, but the joiner it creates is null.
			Assert.Null(engine.InternetVideoFeature.GetAdaptiveStreamingJoinerFactory().CreateAdaptiveStreamingJoiner(1));
			Assert.Equal(96000u, engine.StreamRecorderWithTaggingFeature.StudioQualitySampleRate);
			Assert.False(engine.FinalizeItem(1));
		}

		[Fact]
		public void EachFeatureStartsOnlyWhileRunningAndKeepsItsOwnState()
		{
			// A feature refuses to start before engine.Start.
			Assert.False(engine.InternetAudioFeature.Start("spotify"));
			engine.Start();

			foreach (IFeature feature in AllFeatures())
			{
				Assert.True(feature.Start("spotify"));
				Assert.True(feature.Mute(true));
				feature.VolumeLevel = 70;
				// Checks isolation: while one feature is started, muted and at 70, every other
				// feature is still stopped, unmuted and at 50.
				foreach (IFeature other in AllFeatures())
				{
					if (other == feature)
						continue;
					Assert.False(other.IsStarted);
					Assert.False(other.IsMuted);
					Assert.Equal(50, other.VolumeLevel);
				}
				Assert.True(feature.IsStarted);
				Assert.True(feature.IsMuted);
				Assert.Equal(70, feature.VolumeLevel);

				Assert.True(feature.Stop());
				Assert.False(feature.IsStarted);
				// Restores this feature's defaults so the inner loop for the next feature finds it
				// unmuted and at 50.
				feature.Mute(false);
				feature.VolumeLevel = 50;
			}
		}

		[Fact]
		public void InternetFeaturesServeTheEngineItself()
		{
			IInternetFeature audio = engine.InternetAudioFeature;
			audio.SetUrlResolver(null);

			Assert.False(audio.CheckRadioRip());
			// For both internet features, the ignore list is the engine object itself.
			Assert.Same(engine, audio.GetUrlIgnoreList());
			Assert.Same(engine, engine.InternetVideoFeature.GetUrlIgnoreList());
		}

		[Fact]
		public void VideoFeatureSettingsReachTheEngine()
		{
			IInternetVideoFeature video = engine.InternetVideoFeature;
			video.SetAudioVideoMultiplexerFactory(null);
			video.SetVideoResizerFactory(null);
			video.SetMediaJoinerFactory(null);
			video.SetHookingVideoRecorder(null);
			var speed = new RecordingSpeed();

			video.CurrentRecordingSpeed = speed;
			video.BrowserId = "chrome";
			video.SetAdvancedSplitting(true);
			video.RecordOneVideoMode(true);

			Assert.Same(speed, video.CurrentRecordingSpeed);
			// The video feature's speed is not shared with the continuous stream recorder, which
			// still reports null.
			Assert.Null(engine.StreamRecorderContinuousFeature.CurrentRecordingSpeed);
			Assert.Equal("chrome", video.BrowserId);
			Assert.True(Native.AdvancedSplitting);
			Assert.True(Native.RecordOneVideoMode);
			var joiner = video.GetAdaptiveStreamingJoinerFactory().CreateAdaptiveStreamingJoiner(7);
			// The joiner keeps the item id it was created with, here 7.
			Assert.Equal(7, ((MetaWebExManaged.NativeAdaptiveStreamingJoiner)joiner).ItemId);
		}

		[Fact]
		public unsafe void HookEngineInitReachesTheNativeOneUntilDisposed()
		{
			IHookEngine hookEngine = engine.InternetVideoFeature.GetHookEngine();
			var managed = (HookEngineManaged)hookEngine;
			Assert.NotNull(hookEngine.GetAudioHook());
			Assert.NotNull(hookEngine.GetVideoHook());
			Assert.NotNull(hookEngine.GetVideoFrameConverter());
			// The hook engine is created once and cached; a second request returns the same
			// object.
			Assert.Same(hookEngine, engine.InternetVideoFeature.GetHookEngine());

			hookEngine.Init();
			Assert.True(managed.GetNative()->Initialized);

			managed.Dispose();
			// Dispose clears the native pointer. The Init and Dispose calls after it check that
			// using a disposed hook engine does not throw.
			Assert.True(managed.GetNative() == null);
			hookEngine.Init();
			managed.Dispose();
		}

		[Fact]
		public void StreamRecorderSettingsAreSharedByBothFeatures()
		{
			IStreamRecorderWithTaggingFeature tagging = engine.StreamRecorderWithTaggingFeature;
			StreamRecorderContinuousFeature continuous = engine.StreamRecorderContinuousFeature;
			// The default before any setting, the same 96000 that a disposed engine reports.
			Assert.Equal(96000u, continuous.StudioQualitySampleRate);

			// Each value is written through one feature and read through the other below, so the
			// two features share one store of settings.
			tagging.StudioQualitySampleRate = 48000;
			tagging.IsStudioQualityRecording = true;
			continuous.IsHighSpeedHooking = true;
			continuous.IsOptimizedForAudiobooks = true;
			tagging.IsAllowedToGetTagsFromStreamingService = true;
			var speed = new RecordingSpeed();
			tagging.CurrentRecordingSpeed = speed;
			var tags = new SessionTags();
			tagging.SetSessionTags(tags);
			tagging.SetSessionTagsActive(true);
			continuous.StartJoin(new List<int> { 3, 4 }, true);
			tagging.SetPlaybackDeviceProvider(null);
			tagging.SetEqualizersManager(null);
			continuous.SetSystemDefaultPlaybackDeviceResetter(null);

			Assert.Equal(48000u, continuous.StudioQualitySampleRate);
			Assert.True(continuous.IsStudioQualityRecording);
			Assert.True(tagging.IsHighSpeedHooking);
			Assert.True(tagging.IsOptimizedForAudiobooks);
			Assert.True(tagging.IsAllowedToGetTagsFromStreamingService);
			Assert.Same(speed, continuous.CurrentRecordingSpeed);
			Assert.Same(tags, Native.SessionTags);
			Assert.True(Native.SessionTagsActive);
			Assert.Equal(new[] { 3, 4 }, Native.JoinItemIds);
			Assert.True(Native.JoinIsAuto);
		}

		[Fact]
		public void StreamRecorderLevelsAndRecordingFollowTheEngine()
		{
			// Both outputs start at 1, so a 0 afterwards proves the call wrote them. right is set
			// back to 1 before the second call so its zero is fresh.
			double left = 1, right = 1;
			Assert.Equal(0.0, engine.StreamRecorderWithTaggingFeature.GetVolumeLevel(5, ref left, ref right));
			Assert.Equal(0.0, left);
			right = 1;
			Assert.Equal(0.0, engine.StreamRecorderContinuousFeature.GetVolumeLevel(ref left, ref right));
			Assert.Equal(0.0, right);
			Assert.Equal(0.0, engine.StreamRecorderWithTaggingFeature.GetAvgVolumeLevel(5));
			Assert.Equal(0.0, engine.StreamRecorderContinuousFeature.GetAvgVolumeLevel());

			engine.Start();
			engine.StreamRecorderContinuousFeature.Start("spotify");

			// Starting the continuous recorder makes it report recording. The tagging feature
			// reports no recording for item 5 but does report hooking, so the hooking state is
			// shared.
			Assert.True(engine.StreamRecorderContinuousFeature.IsRecording());
			Assert.False(engine.StreamRecorderWithTaggingFeature.IsRecording(5));
			Assert.True(engine.StreamRecorderWithTaggingFeature.IsHooking);
		}

		[Fact]
		public void DownloaderReportsDecideWhichItemsFinalize()
		{
			engine.SetDownloader(keeper);
			IDownloaderListener listener = keeper.DownloaderListener;
			var resolved = new ResolvingResult();

			listener.OnDownloadStarted(1);
			listener.OnDownloadUrlResolved(1, resolved, false);
			listener.OnDownloadProgress(1, 2048);
			// Item 1 is not finished yet, so it cannot be finalized. After OnDownloadFinished it
			// can.
			Assert.False(engine.FinalizeItem(1));
			listener.OnDownloadFinished(1, "mp4", default(OperationResult));
			listener.OnDownloadStarted(2);
			engine.DownloadVideoLink(new VideoLinkParams());
			engine.DownloadAudioLink(new AudioLinkParams());

			Assert.Same(resolved, Native.Items[1].Resolved);
			Assert.Equal(2048, Native.Items[1].BytesTransfered);
			Assert.Equal("mp4", Native.Items[1].MimeContentSubtype);
			Assert.True(engine.FinalizeItem(1));
			// One request each from DownloadVideoLink and DownloadAudioLink.
			Assert.Equal(2, Native.LinkRequests.Count);

			engine.RemoveItem(1);
			Assert.False(engine.FinalizeItem(1));
			// Item 3 finishes without ever starting. ClearCache then drops it, while item 2,
			// started but unfinished, stays.
			listener.OnDownloadFinished(3, "mp3", default(OperationResult));
			engine.ClearCache();
			Assert.False(Native.Items.ContainsKey(3));
			Assert.True(Native.Items.ContainsKey(2));
		}

		[Fact]
		public void LicenceAndConfigNotificationsReachTheEngine()
		{
			engine.SetLicenseChecker(keeper);

			keeper.LicenseListener.OnLicenseChanged();
			((IConfigListener)engine).OnConfigChanged("RecordingPath");

			Assert.Equal(1, Native.LicenseChanges);
			Assert.Equal(new[] { "RecordingPath" }, Native.ChangedConfigKeys);
		}

		// Reads the private wrapper pointer through IL: reflection on pointer fields is unreliable under Mono.
		static IntPtr WrapperOf(FingerprintServiceManaged service)
		{
			// The dynamic method is owned by FingerprintServiceManaged and skips visibility
			// checks, so its IL can load the private pointer field. The field is returned as an
			// IntPtr.
			var read = new DynamicMethod("read", typeof(IntPtr), new[] { typeof(FingerprintServiceManaged) }, typeof(FingerprintServiceManaged), true);
			ILGenerator il = read.GetILGenerator();
			il.Emit(OpCodes.Ldarg_0);
			il.Emit(OpCodes.Ldfld, typeof(FingerprintServiceManaged).GetField("m_pFingerprintWrapper", BindingFlags.NonPublic | BindingFlags.Instance));
			il.Emit(OpCodes.Ret);
			return ((Func<FingerprintServiceManaged, IntPtr>)read.CreateDelegate(typeof(Func<FingerprintServiceManaged, IntPtr>)))(service);
		}

		[Fact]
		public unsafe void FingerprintServiceKeepsTheWrapperUntilDisposed()
		{
			var service = (FingerprintServiceManaged)engine.FingerprintService;
			// A stack local: the service keeps its address, not a copy, which the address
			// comparison checks. The address is only valid while this test runs.
			IFingerprintWrapper wrapper = new IFingerprintWrapper();

			service.Init(&wrapper);
			Assert.Equal((IntPtr)(&wrapper), WrapperOf(service));

			service.Dispose();
			// Dispose resets the stored pointer to zero.
			Assert.Equal(IntPtr.Zero, WrapperOf(service));
		}
	}
}
