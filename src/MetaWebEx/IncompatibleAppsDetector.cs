/*
 * A factory builds incompatible-apps detectors on request, and the detector itself has only
 * disposal logic. In both classes Dispose(true) runs an empty Destroy and then suppresses
 * finalization, so disposing either one releases no resources.
 */
using System.Runtime.ExceptionServices;
using System;

namespace MetaWebEx
{
    public class IncompatibleAppsDetectorFactory : IIncompatibleAppsDetectorFactory, IDisposable
    {
        public IncompatibleAppsDetectorFactory()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            this.Destroy();
        }

        private void Destroy()
        {
        }

        public virtual IIncompatibleAppsDetector CreateIncompatibleAppsDetector()
        {
            // Each call creates a new detector and the factory keeps no reference to it, so
            // disposing the detector is up to the caller.
            return new IncompatibleAppsDetectorManaged();
        }
    }




    internal class IncompatibleAppsDetectorManaged : IIncompatibleAppsDetector, IDisposable
    {
        public IncompatibleAppsDetectorManaged()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            this.Destroy();
        }

        private void Destroy()
        {
        }
    }
}
