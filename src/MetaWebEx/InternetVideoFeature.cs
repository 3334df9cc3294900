/*
 * A video-recording feature object that keeps the Feature and the shared MetaWebExManaged instance
 * and forwards every setter, getter and property to that manager, holding no recording state of
 * its own. Its constructor also passes both references on to the InternetFeature base. Disposal
 * runs the empty Destroy before handing off to base disposal.
 */
using System.Runtime.ExceptionServices;

namespace MetaWebEx
{
    internal class InternetVideoFeature : InternetFeature, IInternetVideoFeature
    {
        private Feature _feature;
        private global::MetaWebExManaged _metaWebExManaged;

        public InternetVideoFeature(Feature feature, global::MetaWebExManaged metaWebExManaged) : base(feature, metaWebExManaged)
        {
            // If the body doesn't complete, bInitialized stays false and the finally disposes the
            // base part, so a failed construction doesn't leave the base's resources behind.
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
        /// The factory is handed to the manager; this object keeps no copy of it.
        /// </summary>
        public virtual void SetAudioVideoMultiplexerFactory(IAudioVideoMultiplexerFactory audioVideoMultiplexerFactory)
        {
            _metaWebExManaged.SetAudioVideoMultiplexerFactory(audioVideoMultiplexerFactory);
        }

        public virtual void SetVideoResizerFactory(IVideoResizerFactory videoResizerFactory)
        {
            _metaWebExManaged.SetVideoResizerFactory(videoResizerFactory);
        }

        public virtual void SetMediaJoinerFactory(IMediaJoinerFactory mediaJoinerFactory)
        {
            _metaWebExManaged.SetMediaJoinerFactory(mediaJoinerFactory);
        }

        public virtual void SetHookingVideoRecorder(IHookingVideoRecorder hookingVideoRecorder)
        {
            _metaWebExManaged.SetHookingVideoRecorder(hookingVideoRecorder);
        }

        public virtual IHookEngine GetHookEngine()
        {
            return _metaWebExManaged.GetHookEngine();
        }

        public virtual IAdaptiveStreamingJoinerFactory GetAdaptiveStreamingJoinerFactory()
        {
            return _metaWebExManaged.GetAdaptiveStreamingJoinerFactory();
        }

        /// <summary>
        /// Reads and writes go straight to the manager each time, so the value reflects the
        /// manager's current state rather than anything cached here.
        /// </summary>
        public virtual RecordingSpeed CurrentRecordingSpeed
        {
            get
            {
                return _metaWebExManaged.GetCurrentVideoRecordingSpeed();
            }
            set
            {
                _metaWebExManaged.SetCurrentVideoRecordingSpeed(value);
            }
        }

        /// <summary>
        /// Like CurrentRecordingSpeed, the browser id lives in the manager and is not cached here.
        /// </summary>
        public virtual string BrowserId
        {
            get
            {
                return _metaWebExManaged.GetBrowserIdForVideoRecording();
            }
            set
            {
                _metaWebExManaged.SetBrowserIdForVideoRecording(value);
            }
        }

        public virtual void SetAdvancedSplitting(bool bEnable)
        {
            _metaWebExManaged.SetAdvancedSplitting(bEnable);
        }

        public virtual void RecordOneVideoMode(bool bEnable)
        {
            _metaWebExManaged.RecordOneVideoMode(bEnable);
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // Both branches run Destroy and then base disposal with the same flag. The finally
            // makes sure base disposal still happens if Destroy throws.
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
