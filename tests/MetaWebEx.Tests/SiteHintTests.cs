/*
 * Tests for the PlayerApps registry and the engine's site metadata. They cover app lookup by id,
 * forwarding of recording speeds, loading quality profiles from site hints, default answers from
 * an app, and how Init fixes the app generation. PlayerApps.Instance is shared across the process.
 * The Init test swaps its private _instance field through reflection and restores it in a finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MetaWebEx;
using Xunit;

namespace MetaWebEx.Tests
{
	public class SiteHintTests
	{
		class SpeedyPlayerApp : PlayerApp
		{
			/// <summary>
			/// Sets the base class's _id and _recordingSpeeds fields directly.
			/// </summary>
			public SpeedyPlayerApp(List<RecordingSpeed> speeds) { _id = "speedy"; _recordingSpeeds = speeds; }
		}

		[Fact]
		public void RegistryFindsAppsByIdAndListsEveryMatch()
		{
			PlayerApps apps = PlayerApps.Instance;

			// "SPOTIFY" finds the "spotify" app, so id lookup ignores case. An unregistered id
			// gives null.
			Assert.Equal("spotify", apps.GetPlayerApp("SPOTIFY").Id);
			Assert.Null(apps.GetPlayerApp("winamp"));
			Assert.Equal(2, apps.GetSiteHintPlayerApps("napster").Count);
			Assert.Single(apps.GetSiteHintPlayerApps("tidal"));
			// Unlike GetPlayerApp, this lookup is case-sensitive: "Tidal" finds nothing where
			// "tidal" finds one app.
			Assert.Empty(apps.GetSiteHintPlayerApps("Tidal"));
		}

		[Fact]
		public void SiteHintPlayerAppForwardsTheSpeeds()
		{
			var speeds = new List<RecordingSpeed> { new RecordingSpeed(), new RecordingSpeed() };

			Assert.Same(speeds, new SiteHintPlayerAppManaged(new SpeedyPlayerApp(speeds)).GetRecordingSpeeds());
		}

		[Fact]
		public void QualityProfilesGoToTheMatchingAppOnly()
		{
			var profiles = new List<RecordingQualityProfile> { new RecordingQualityProfile { Name = "Lossless" } };
			// A private registry for generation 2020, so loading profiles does not touch the
			// shared instance.
			var apps = new PlayerApps(2020);

			apps.LoadQualityProfilesFromSitehints(new SiteHints { Sites = new List<SiteHint> {
				new SiteHint { SourceKey = "Deezer", RecordingQualityProfiles = profiles },
				new SiteHint { SourceKey = "youtube" } } });

			// The hint key "Deezer" reaches the app "deezer", so matching ignores case here. The
			// list is attached by reference.
			Assert.Same(profiles, apps.GetPlayerApp("deezer").GetRecordingQualityProfiles());
			// Tidal has no hint, so it keeps null profiles.
			Assert.Null(apps.GetPlayerApp("tidal").GetRecordingQualityProfiles());
		}

		[Fact]
		public void PlayerAppsOwnCallsKeepTheirDefaults()
		{
			PlayerApp app = new PlayerApps(2020).GetPlayerApp("pandora");

			Assert.False(app.Launch());
			Assert.False(app.IsRestartNeededForRecordingQuality(default(RecordingQuality)));
			Assert.False(app.IsRestartNeededForRecordingQualityProfile(null, new RecordingQualityProfile()));
			app.Dispose();
		}

		[Fact]
		public void InitKeepsTheFirstGenerationAndFallsBackTo2020()
		{
			FieldInfo instance = typeof(PlayerApps).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static);
			object saved = instance.GetValue(null);
			try
			{
				// Clearing the singleton makes the next Init behave as the first call.
				instance.SetValue(null, null);
				PlayerApps.Init("next year");
				PlayerApps.Init("2031");
				// "next year" does not parse, so the generation falls back to 2020, and the later
				// "2031" is ignored because an instance already exists.
				Assert.Equal(2020, PlayerApp.AppGeneration);

				instance.SetValue(null, null);
				PlayerApps.Init("2031");
				PlayerApps.Init("2040");
				// "2031" parses and wins; "2040" comes after the instance exists and is ignored.
				Assert.Equal(2031, PlayerApp.AppGeneration);
			}
			finally
			{
				instance.SetValue(null, saved);
			}
		}

		[Fact]
		public void EngineAnswersSitesFromTheShippedSourcesInfo()
		{
			IMetaWebEx engine = new MetaWebExFactory().CreateMetaWebEx();

			SiteHint spotify = engine.SiteMetadata.FindSite("spotify");
			Assert.Single(spotify.PlayerApps);
			Assert.Equal(2, engine.SiteMetadata.FindSite("napster").PlayerApps.Count);
			// youtube has no player apps: the list is empty, not null.
			Assert.Empty(engine.SiteMetadata.FindSite("youtube").PlayerApps);
			Assert.Null(engine.SiteMetadata.FindSite("nowhere"));
			// The site's profile list and the shared PlayerApps entry are the same object.
			Assert.Same(spotify.RecordingQualityProfiles, PlayerApps.Instance.GetPlayerApp("spotify").GetRecordingQualityProfiles());
			Assert.Equal(new[] { "Normal", "High" }, spotify.RecordingQualityProfiles.Select(p => p.Name));
			((IDisposable)engine).Dispose();
		}
	}
}
