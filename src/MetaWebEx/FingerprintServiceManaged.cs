/*
 * Holds a raw pointer to a native fingerprint wrapper, which Init stores and disposal clears.
 * Destroy only sets the pointer to null and frees nothing, so whoever created the wrapper keeps
 * ownership of it.
 */
using System;
using System.Runtime.ExceptionServices;

namespace MetaWebEx
{
    public class FingerprintServiceManaged : IFingerprintService, IDisposable
    {
        public unsafe FingerprintServiceManaged()
        {
            m_pFingerprintWrapper = null;
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            this.Destroy();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private unsafe void Destroy()
        {
            m_pFingerprintWrapper = null;
        }

        public unsafe void Init(global::IFingerprintWrapper* pFingerprintWrapper)
        {
            // A later call replaces the earlier pointer without releasing it.
            m_pFingerprintWrapper = pFingerprintWrapper;
        }

        // pointer
        private unsafe global::IFingerprintWrapper* m_pFingerprintWrapper;
    }
}
