/*
 * Tests for MappingWindow readiness and for the incompatible-apps detector factory. The window is
 * checked by passing a chosen current time in seconds from the Stopwatch clock. Adding an offset
 * to that time simulates an age without waiting.
 */
using System.Diagnostics;
using System.Threading;
using MetaWebEx;
using Xunit;

namespace MetaWebEx.Tests
{
	public class SmallPartsTests
	{
		static double Now()
		{
			// Seconds on the Stopwatch's monotonic clock, the clock these tests compare the
			// window's start against.
			return Stopwatch.GetTimestamp() / (double)Stopwatch.Frequency;
		}

		[Fact]
		public void MappingWindowReadinessFollowsItsAgeOnTheMonotonicClock()
		{
			// With bounds 0.5 and 5 seconds: age 0 is TooYoung, age 1 is Ready and age 10 is
			// TooOld.
			var window = new MappingWindow(0.5, 5);
			double now = Now();

			Assert.Equal(MappingWindow.Readiness.TooYoung, window.checkReadiness(now));
			Assert.Equal(MappingWindow.Readiness.Ready, window.checkReadiness(now + 1));
			Assert.Equal(MappingWindow.Readiness.TooOld, window.checkReadiness(now + 10));
		}

		[Fact]
		public void MappingWindowReviveRestartsWithNewBounds()
		{
			var window = new MappingWindow(0, 5);
			// The window is now about 0.3 s old. If revive did not restart it, the check below
			// would see an age of at least 0.3, past the 0.2 lower bound, and report Ready instead
			// of TooYoung.
			Thread.Sleep(300);

			window.revive(0.2, 2);
			Assert.Equal(MappingWindow.Readiness.TooYoung, window.checkReadiness(Now()));
			Assert.Equal(MappingWindow.Readiness.TooOld, window.checkReadiness(Now() + 3));

			// The lower bound 3 exceeds the upper bound 1, so none of the ages 0, 2 or 4 counts as
			// Ready.
			window.revive(3, 1);
			foreach (double age in new[] { 0.0, 2.0, 4.0 })
				Assert.NotEqual(MappingWindow.Readiness.Ready, window.checkReadiness(Now() + age));
		}

		[Fact]
		public void DetectorFactoryGivesANewDetectorEachCall()
		{
			IIncompatibleAppsDetectorFactory factory = new IncompatibleAppsDetectorFactory();

			IIncompatibleAppsDetector first = factory.CreateIncompatibleAppsDetector();
			IIncompatibleAppsDetector second = factory.CreateIncompatibleAppsDetector();

			Assert.NotNull(first);
			// Each call builds a new detector.
			Assert.NotSame(first, second);
		}
	}
}
