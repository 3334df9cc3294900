/*
 * HookEngineManaged creates these two stateless hooking modules in its constructor. Dispose runs
 * the usual pattern into an empty Destroy, so it frees nothing and repeat calls do nothing.
 */
using System;
using System.Runtime.ExceptionServices;
using MetaWebEx;

internal class AudioHookManaged : IAudioHook, IDisposable
{
    public AudioHookManaged()
    {
    }

    public void Dispose()
    {
        Dispose(true);
        // No finalizer is declared here, so this matters only to a subclass that adds one.
        GC.SuppressFinalize(this);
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

internal class VideoHookManaged : IVideoHook, IDisposable
{
    public VideoHookManaged()
    {
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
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
