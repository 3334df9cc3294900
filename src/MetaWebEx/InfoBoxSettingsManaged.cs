/*
 * Builds the warning panel content for a video recording from the country code and site metadata
 * given at construction. GetSettingsForVideo derives three flags and uses them to pick visibility,
 * text, link and logo keys for five warning sections: whether the country code is an EU member,
 * whether any detectable recording feature is on, and whether the site key names a downloadable
 * site. The other protected helpers answer narrower questions about the same stored state: a US
 * check, and whether the site's first player app offers more than one recording speed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace MetaWebEx
{


    public class InfoBoxSettingsManaged : IInfoBoxSettings, IDisposable
    {
        /// <summary>
        /// Both values are stored as given, without checks. A null country code makes the EU and US
        /// checks false, and null metadata makes the high-speed check false.
        /// </summary>
        public InfoBoxSettingsManaged(string countryCode, SiteMetadata siteMetaData)
        {
            this.m_countryCode = countryCode;
            this.m_siteMetaData = siteMetaData;
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            this.Destroy();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Destroy()
        {
            checked
            {
            }
        }

        public virtual VideoInfoBoxSettings GetSettingsForVideo(string siteHintSourceKey, VideoRecordingSettings recordingSettings)
        {
            // A null key becomes empty so the Contains calls below can't throw. An empty key
            // matches no site name, so it counts as not downloadable and the CopyProtection
            // section is shown.
            if (siteHintSourceKey == null)
            {
                siteHintSourceKey = "";
            }
            VideoInfoBoxSettings videoInfoBoxSettings = new VideoInfoBoxSettings();
            videoInfoBoxSettings.WarningSections = new List<WarningSection>();
            videoInfoBoxSettings.ShowWarningPanel = true;
            bool isInEU = this.AreWeInEU();
            // recordingSettings must not be null, since its flags are read directly.
            bool hasDetectableFeatures = recordingSettings.HighSpeed || recordingSettings.ForceFullHD || recordingSettings.Enable6chAudio;
            bool isDownloadable = this.IsDownloadableSiteHint(siteHintSourceKey);
            WarningSection externalDownloaderSection = new WarningSection();
            externalDownloaderSection.Id = "ExternalDownloader";
            externalDownloaderSection.Show = siteHintSourceKey.Contains("youtube");
            externalDownloaderSection.ShowMoreInfoLink = true;
            externalDownloaderSection.Logo = "LOGO_YOUTUBEDL";
            externalDownloaderSection.Text = "TEXT_YOUTUBEDL";
            externalDownloaderSection.Link = "LINK_YOUTUBEDL";
            externalDownloaderSection.Importance = WarningImportance.WarningImportanceMedium;
            videoInfoBoxSettings.WarningSections.Add(externalDownloaderSection);
            WarningSection copyrightSection = new WarningSection();
            copyrightSection.Id = "Copyright";
            // Outside the EU the section stays hidden, and its text, link, logo and importance
            // keep their default values.
            copyrightSection.Show = isInEU;
            if (isInEU)
            {
                copyrightSection.ShowMoreInfoLink = true;
                copyrightSection.Text = "TEXT_COPYRIGHTEU_OK";
                copyrightSection.Link = "LINK_COPYRIGHTEU_OK";
                copyrightSection.Logo = "LOGO_COPYRIGHT_OK";
                copyrightSection.Importance = WarningImportance.WarningImportanceMedium;
            }
            videoInfoBoxSettings.WarningSections.Add(copyrightSection);
            WarningSection copyProtectionSection = new WarningSection();
            copyProtectionSection.Id = "CopyProtection";
            copyProtectionSection.Show = !isDownloadable;
            copyProtectionSection.ShowMoreInfoLink = true;
            copyProtectionSection.Text = "TEXT_PROTECTION_VIDEO_OK";
            copyProtectionSection.Link = "LINK_COPYPROTECTION_VIDEO_OK";
            copyProtectionSection.Logo = "LOGO_PROTECTION_OK";
            copyProtectionSection.Importance = WarningImportance.WarningImportanceMedium;
            videoInfoBoxSettings.WarningSections.Add(copyProtectionSection);
            WarningSection termsOfUsageSection = new WarningSection();
            termsOfUsageSection.Id = "TermsOfUsage";
            termsOfUsageSection.Show = true;
            termsOfUsageSection.ShowMoreInfoLink = false;
            termsOfUsageSection.Logo = "LOGO_TOS_TOCHECK";
            // Only the text key depends on detectable features; the section is always shown and
            // has no more-info link.
            termsOfUsageSection.Text = hasDetectableFeatures ? "TEXT_TOS_TOCHECK_FEATURE" : "TEXT_TOS_TOCHECK";
            termsOfUsageSection.Importance = WarningImportance.WarningImportanceMedium;
            videoInfoBoxSettings.WarningSections.Add(termsOfUsageSection);
            WarningSection dataProtectionSection = new WarningSection();
            dataProtectionSection.Id = "DataProtection";
            dataProtectionSection.Show = true;
            dataProtectionSection.ShowMoreInfoLink = true;
            dataProtectionSection.Importance = WarningImportance.WarningImportanceMedium;
            // Downloadable sites get fixed keys with the detectable logo, whatever the recording
            // settings. For other sites, both the logo and the text follow hasDetectableFeatures.
            if (isDownloadable)
            {
                dataProtectionSection.Text = "TEXT_DP_YOUTUBE";
                dataProtectionSection.Link = "LINK_DP_YOUTUBE";
                dataProtectionSection.Logo = "LOGO_DP_DETECTABLE";
            }
            else
            {
                dataProtectionSection.Logo = hasDetectableFeatures ? "LOGO_DP_DETECTABLE" : "LOGO_DP_OK";
                dataProtectionSection.Text = hasDetectableFeatures ? "TEXT_DP_DETECTABLE_FEATURES" : "TEXT_DP_UNDETECTABLE";
                dataProtectionSection.Link = "LINK_DP_VIDEO";
            }
            videoInfoBoxSettings.WarningSections.Add(dataProtectionSection);

            return videoInfoBoxSettings;
        }

        protected bool AreWeInEU()
        {
            string[] euCountryCodes = new string[]
            {
                "AT",
                "BE",
                "BG",
                "HR",
                "CY",
                "CZ",
                "DK",
                "EE",
                "FI",
                "FR",
                "DE",
                "GR",
                "HU",
                "IE",
                "IT",
                "LV",
                "LT",
                "LU",
                "MT",
                "NL",
                "PL",
                "PT",
                "RO",
                "SK",
                "SI",
                "ES",
                "SE"
            };
            // Array.IndexOf compares with string equality, so matching is exact and
            // case-sensitive: "DE" is found, but "de" and a null code are not.
            return Array.IndexOf(euCountryCodes, this.m_countryCode) != -1;
        }

        protected bool AreWeInUS()
        {
            return this.m_countryCode == "US";
        }

        /// <summary>
        /// Returns true only when the site is found, its first player app exists and that app
        /// reports at least two recording speeds. For example, a list with one speed gives false
        /// and a list with two gives true. A missing site, an empty or null app list, or a null
        /// first app all give false.
        /// </summary>
        protected bool IsHighspeedAvailableForThisSiteHint(string siteHintSourceKey)
        {
            bool result;
            if (this.m_siteMetaData == null)
            {
                result = false;
            }
            else
            {
                SiteHint siteHint = this.m_siteMetaData.FindSite(siteHintSourceKey);
                if (siteHint == null)
                {
                    result = false;
                }
                else if (siteHint.PlayerApps == null || siteHint.PlayerApps.Count == 0 || siteHint.PlayerApps[0] == null)
                {
                    result = false;
                }
                else
                {
                    List<RecordingSpeed> recordingSpeeds = siteHint.PlayerApps[0].GetRecordingSpeeds();
                    if (recordingSpeeds == null || recordingSpeeds.Count <= 1)
                    {
                        result = false;
                    }
                    else
                    {
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Matching is by case-sensitive substring anywhere in the key, so any key containing one
        /// of the five names counts and a differently cased name does not.
        /// </summary>
        protected bool IsDownloadableSiteHint(string siteHintSourceKey)
        {
            return siteHintSourceKey.Contains("youtube") || siteHintSourceKey.Contains("veoh") || siteHintSourceKey.Contains("dailymotion") || siteHintSourceKey.Contains("vimeo") || siteHintSourceKey.Contains("soundcloud");
        }

        protected string m_countryCode;

        protected SiteMetadata m_siteMetaData;
    }
}
