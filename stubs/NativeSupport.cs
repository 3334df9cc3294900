// STAND-IN for the native side that the managed wrappers point into: the native hook engine,
// the fingerprint wrapper, the signal-factory holder and the native allocator's delete. The real
// ones live in the native engine, which is not in this tree; these only let the managed code run.
using System;
using System.Runtime.InteropServices;

/// <summary>
/// The native hook engine; it only records that Init reached it.
/// </summary>
internal struct CHookEngine
{
    public bool Initialized;
}

/// <summary>
/// The native fingerprint wrapper, handed in to FingerprintServiceManaged.Init by pointer.
/// </summary>
public struct IFingerprintWrapper
{
}

internal static class NativeModule
{
    public static unsafe void Init(CHookEngine* pHookEngine)
    {
        pHookEngine->Initialized = true;
    }

    /// <summary>
    /// Releases a native signal handle; the stand-in hands out none, so there is nothing to do.
    /// </summary>
    public static void ReleaseSignal(long signal)
    {
    }

    /// <summary>
    /// Frees native memory of the given size, allocated with Marshal.AllocHGlobal.
    /// </summary>
    public static unsafe void Delete(void* p, uint size)
    {
        Marshal.FreeHGlobal((IntPtr)p);
    }
}

namespace std
{
    /// <summary>
    /// Holder of a native signal handle.
    /// </summary>
    internal struct cw
    {
        public long m_ptr;
    }
}
