/*
 * Wraps a native CHookEngine pointer together with managed audio, video and frame-converter hook
 * objects, which the getters hand out unchanged. Init passes the pointer to NativeModule.Init only
 * when it is set, and every Dispose path reaches ReleaseNative through Destroy.
 */
using System;
using System.Runtime.ExceptionServices;
using MetaWebEx;

internal partial class HookEngineManaged : IHookEngine, IDisposable
{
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
        this.ReleaseNative();
    }

    public unsafe void Init()
    {
        if (m_pHookEngine != null)
        {
            NativeModule.Init(m_pHookEngine);
        }
        // Keeps this instance reachable until the native call has returned, so the collector can't
        // treat it as dead while m_pHookEngine is in use.
        GC.KeepAlive(this);
    }

    public virtual IAudioHook GetAudioHook()
    {
        return this._audioHook;
    }

    public virtual IVideoHook GetVideoHook()
    {
        return this._videoHook;
    }

    public virtual IVideoFrameConverter GetVideoFrameConverter()
    {
        return this._videoFrameConverter;
    }

    public unsafe CHookEngine* GetNative()
    {
        return this.m_pHookEngine;
    }

    // Pointer to native instance
    private unsafe CHookEngine* m_pHookEngine;

    // Hooking modules interfaces
    private AudioHookManaged _audioHook;
    private VideoHookManaged _videoHook;
    private VideoFrameConverterManaged _videoFrameConverter;
}
