using System;
using System.Diagnostics;

partial class MappingWindow
{
    /// <summary>
    /// Sets both bounds and restarts the window. startTime is in seconds on the monotonic
    /// Stopwatch clock, Stopwatch.GetTimestamp() / (double)Stopwatch.Frequency; checkReadiness
    /// wants its currTime on that same clock.
    /// </summary>
    public void revive(double minAge, double maxAge)
    {
        this.minAge = minAge;
        this.maxAge = maxAge;
        startTime = Stopwatch.GetTimestamp() / (double)Stopwatch.Frequency;
    }
}
