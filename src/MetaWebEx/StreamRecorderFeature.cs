/*
 * A stream-recorder feature object that forwards audio device setup, volume and recording queries,
 * join requests, session tags and recorder settings to the shared MetaWebExManaged instance. It
 * keeps only references to that manager and to the Feature. Several queries come in pairs, one
 * taking a streaming process id and one without, and each calls its own manager method. Both
 * implemented recorder interfaces are served through the same members, and disposal runs the empty
 * Destroy before base disposal.
 */
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace MetaWebEx
{
    internal class StreamRecorderFeature : FeatureBase, IStreamRecorderWithTaggingFeature, StreamRecorderContinuousFeature
    {
        private Feature _feature;
        private global::MetaWebExManaged _metaWebExManaged;

        public StreamRecorderFeature(Feature feature, global::MetaWebExManaged metaWebExManaged) : base(feature, metaWebExManaged)
        {
            // If the body doesn't complete, bInitialized stays false and the finally disposes the
            // base part, so a failed construction releases what the base set up.
            bool bInitialized = false;
            try
            {
                _feature = feature;
                _metaWebExManaged = metaWebExManaged;
                bInitialized = true;
            }
            finally
            {
                if (!bInitialized)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// These three setters hand their providers to the manager; this object keeps no copy.
        /// </summary>
        public virtual void SetPlaybackDeviceProvider(IPlaybackDeviceProvider playbackDeviceProvider)
        {
            _metaWebExManaged.SetPlaybackDeviceProvider(playbackDeviceProvider);
        }

        public virtual void SetEqualizersManager(IEqualizersManager equalizersManager)
        {
            _metaWebExManaged.SetEqualizersManager(equalizersManager);
        }

        public virtual void SetSystemDefaultPlaybackDeviceResetter(ISystemDefaultPlaybackDeviceResetter defaultPlaybackDeviceResetter)
        {
            _metaWebExManaged.SetSystemDefaultPlaybackDeviceResetter(defaultPlaybackDeviceResetter);
        }

        /// <summary>
        /// Forwards the streaming process id unchanged; the parameterless overload below calls a
        /// separate manager method.
        /// </summary>
        public virtual double GetAvgVolumeLevel(int streamingProcessId)
        {
            return _metaWebExManaged.GetStreamRecorderAvgVolumeLevel(streamingProcessId);
        }

        public virtual double GetAvgVolumeLevel()
        {
            return _metaWebExManaged.GetStreamRecorderAvgVolumeLevel();
        }

        /// <summary>
        /// left and right are passed by reference to the manager, so any values it writes reach the
        /// caller. ref also requires the caller to initialise both variables first.
        /// </summary>
        public virtual double GetVolumeLevel(int streamingProcessId, ref double left, ref double right)
        {
            return _metaWebExManaged.GetStreamRecorderVolumeLevel(streamingProcessId, ref left, ref right);
        }

        public virtual double GetVolumeLevel(ref double left, ref double right)
        {
            return _metaWebExManaged.GetStreamRecorderVolumeLevel(ref left, ref right);
        }

        public virtual bool IsRecording(int streamingProcessId)
        {
            return _metaWebExManaged.IsStreamRecorderRecording(streamingProcessId);
        }

        public virtual bool IsRecording()
        {
            return _metaWebExManaged.IsStreamRecorderRecording();
        }

        /// <summary>
        /// The list and the isAuto flag go to the manager as given; this method doesn't copy or
        /// check the ids.
        /// </summary>
        public virtual void StartJoin(List<int> itemIds, bool isAuto)
        {
            _metaWebExManaged.StartStreamRecorderJoin(itemIds, isAuto);
        }

        public virtual void SetSessionTags(SessionTags sessionTags)
        {
            _metaWebExManaged.SetSessionTags(sessionTags);
        }

        public virtual void SetSessionTagsActive(bool value)
        {
            _metaWebExManaged.SetSessionTagsActive(value);
        }

        /// <summary>
        /// Read-only here: the hooking state comes from the manager and can't be set through this
        /// property.
        /// </summary>
        public virtual bool IsHooking
        {
            get
            {
                return _metaWebExManaged.IsStreamRecorderHooking();
            }
        }

        /// <summary>
        /// This and the settings below are read from and written to the manager on every access;
        /// nothing is cached in this object.
        /// </summary>
        public virtual bool IsHighSpeedHooking
        {
            get
            {
                return _metaWebExManaged.GetStreamRecorderHighSpeedHooking();
            }
            set
            {
                _metaWebExManaged.SetStreamRecorderHighSpeedHooking(value);
            }
        }

        public virtual bool IsOptimizedForAudiobooks
        {
            get
            {
                return _metaWebExManaged.GetStreamRecorderAudiobookFlag();
            }
            set
            {
                _metaWebExManaged.SetStreamRecorderAudiobookFlag(value);
            }
        }

        public virtual bool IsAllowedToGetTagsFromStreamingService
        {
            get
            {
                return _metaWebExManaged.GetStreamRecorderAllowedToGetTagsFromStreamingServiceFlag();
            }
            set
            {
                _metaWebExManaged.SetStreamRecorderAllowedToGetTagsFromStreamingServiceFlag(value);
            }
        }

        public virtual bool IsStudioQualityRecording
        {
            get
            {
                return _metaWebExManaged.GetStudioQualityRecording();
            }
            set
            {
                _metaWebExManaged.SetStudioQualityRecording(value);
            }
        }

        /// <summary>
        /// The sample rate is passed through as a uint with no range check here.
        /// </summary>
        public virtual uint StudioQualitySampleRate
        {
            get
            {
                return _metaWebExManaged.GetStudioQualitySampleRate();
            }
            set
            {
                _metaWebExManaged.SetStudioQualitySampleRate(value);
            }
        }

        public virtual RecordingSpeed CurrentRecordingSpeed
        {
            get
            {
                return _metaWebExManaged.GetStreamRecorderCurrentRecordingSpeed();
            }
            set
            {
                _metaWebExManaged.SetStreamRecorderCurrentRecordingSpeed(value);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // Both branches run Destroy and then base disposal with the same disposing flag. The
            // finally keeps base disposal running even if Destroy throws.
            if (disposing)
            {
                try
                {
                    this.Destroy();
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
                    this.Destroy();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }

        private void Destroy()
        {
        }
    }
}
