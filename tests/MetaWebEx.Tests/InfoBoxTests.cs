using System.Linq;
using MetaWebEx;
using Xunit;

namespace MetaWebEx.Tests
{
	public class InfoBoxTests
	{
		static WarningSection Section(VideoInfoBoxSettings settings, string id)
		{
			// Single throws if no section or more than one section has the id.
			return settings.WarningSections.Single(s => s.Id == id);
		}

		[Fact]
		public void YoutubeInEuWithHighSpeedGivesTheFiveSections()
		{
			var settings = new InfoBoxSettingsManaged("DE", null)
				.GetSettingsForVideo("www.youtube.com", new VideoRecordingSettings { HighSpeed = true });

			Assert.True(settings.ShowWarningPanel);
			// Assert.Equal compares sequences in order, so the five sections must come in exactly
			// this order.
			Assert.Equal(new[] { "ExternalDownloader", "Copyright", "CopyProtection", "TermsOfUsage", "DataProtection" },
				settings.WarningSections.Select(s => s.Id));
			Assert.True(Section(settings, "ExternalDownloader").Show);
			Assert.True(Section(settings, "Copyright").Show);
			Assert.Equal("TEXT_COPYRIGHTEU_OK", Section(settings, "Copyright").Text);
			// CopyProtection stays hidden for youtube, while a null key shows it.
			Assert.False(Section(settings, "CopyProtection").Show);
			// With HighSpeed on, the FEATURE variant of the terms text is chosen. The null-key
			// case without HighSpeed gets the plain one.
			Assert.Equal("TEXT_TOS_TOCHECK_FEATURE", Section(settings, "TermsOfUsage").Text);
			Assert.Equal("TEXT_DP_YOUTUBE", Section(settings, "DataProtection").Text);
			Assert.Equal("LOGO_DP_DETECTABLE", Section(settings, "DataProtection").Logo);
		}

		[Fact]
		public void OutsideTheEuCopyrightIsHidden()
		{
			var copyright = Section(new InfoBoxSettingsManaged("US", null)
				.GetSettingsForVideo("youtube", new VideoRecordingSettings()), "Copyright");

			Assert.False(copyright.Show);
			Assert.Null(copyright.Text);
		}

		[Fact]
		public void NullKeyCountsAsAnEmptyProtectedSite()
		{
			// A null site key still yields a full set of sections rather than an error.
			var settings = new InfoBoxSettingsManaged("FR", null).GetSettingsForVideo(null, new VideoRecordingSettings());

			Assert.False(Section(settings, "ExternalDownloader").Show);
			Assert.True(Section(settings, "CopyProtection").Show);
			Assert.Equal("TEXT_TOS_TOCHECK", Section(settings, "TermsOfUsage").Text);
			Assert.Equal("TEXT_DP_UNDETECTABLE", Section(settings, "DataProtection").Text);
			Assert.Equal("LOGO_DP_OK", Section(settings, "DataProtection").Logo);
		}

		[Fact]
		public void DetectableFeatureOnAProtectedSiteChangesDataProtection()
		{
			var dataProtection = Section(new InfoBoxSettingsManaged("DE", null)
				.GetSettingsForVideo("netflix", new VideoRecordingSettings { Enable6chAudio = true }), "DataProtection");

			Assert.Equal("TEXT_DP_DETECTABLE_FEATURES", dataProtection.Text);
			Assert.Equal("LOGO_DP_DETECTABLE", dataProtection.Logo);
			Assert.Equal("LINK_DP_VIDEO", dataProtection.Link);
		}
	}
}
