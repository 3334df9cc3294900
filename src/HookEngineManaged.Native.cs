using System;
using MetaWebEx;

internal partial class HookEngineManaged
{
    /// <summary>
    /// Takes ownership of the native hook engine, which ReleaseNative frees, and creates the
    /// hooking modules handed out by the getters.
    /// </summary>
    public unsafe HookEngineManaged(CHookEngine* pHookEngine)
    {
        m_pHookEngine = pHookEngine;
        _audioHook = new AudioHookManaged();
        _videoHook = new VideoHookManaged();
        _videoFrameConverter = new VideoFrameConverterManaged();
    }

    /// <summary>
    /// Frees the native engine once; afterwards the pointer is null, so GetNative gives null and
    /// Init does nothing.
    /// </summary>
    private unsafe void ReleaseNative()
    {
        if (m_pHookEngine != null)
        {
            NativeModule.Delete(m_pHookEngine, (uint)sizeof(CHookEngine));
            m_pHookEngine = null;
        }
    }
}
