/*
 * A frame converter with no members beyond disposal: construction does nothing, and Dispose runs
 * the empty Destroy and suppresses finalization.
 */
using System;
using System.Runtime.ExceptionServices;
using MetaWebEx;

internal class VideoFrameConverterManaged : IVideoFrameConverter, IDisposable
{
    public VideoFrameConverterManaged()
    {
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The disposing flag is ignored; Destroy runs either way.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose(bool disposing)
    {
        this.Destroy();
    }

    private void Destroy()
    {
    }
}
