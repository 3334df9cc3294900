/*
 * Classifies how long ago a start time was against an age window. checkReadiness subtracts
 * startTime from the given time and reports TooYoung, Ready or TooOld, and Dispose follows the
 * standard pattern.
 */
using System;

partial class MappingWindow : IDisposable
{

    public enum Readiness
    {
        TooYoung,
        Ready,
        TooOld
    };


    double startTime;

    double minAge;
    double maxAge;

    #region Constructors, destructor

    public MappingWindow(double minAge, double maxAge)
    {
        revive(minAge, maxAge);
    }

    private void ReleaseManaged()
    {
    }
    #endregion



    /// <summary>
    /// Both bounds are inclusive. With startTime 10, minAge 2 and maxAge 5, currTime 12 gives age 2
    /// and Ready, 15 is still Ready, and 16 gives TooOld.
    /// </summary>
    public Readiness checkReadiness(double currTime)
    {
        Readiness res = Readiness.TooYoung;
        double age = currTime - startTime;

        if (age < minAge)
        {
            res = Readiness.TooYoung;
        }
        else if (age > maxAge)
        {
            res = Readiness.TooOld;
        }
        else
        {
            res = Readiness.Ready;
        }

        return res;
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            this.ReleaseManaged();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
