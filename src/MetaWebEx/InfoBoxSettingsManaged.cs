using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace MetaWebEx
{


    /// <summary>
    /// Builds info-box warnings from a country code and site metadata fixed at construction.
    /// </summary>
    public class InfoBoxSettingsManaged : IInfoBoxSettings, IDisposable
    {
        /// <summary>
        /// Both values are stored as given. A null country code simply matches no EU entry.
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
            WarningSection warningSection = null;
            WarningSection warningSection3 = null;
            WarningSection warningSection4 = null;
            WarningSection warningSection5 = null;
            WarningSection warningSection6 = null;
            VideoInfoBoxSettings result;
            checked
            {
                // A null key is treated as empty, so the Contains checks below give false instead
                // of throwing.
                if (siteHintSourceKey == null)
                {
                    siteHintSourceKey = "";
                }
                VideoInfoBoxSettings videoInfoBoxSettings = new VideoInfoBoxSettings();
                videoInfoBoxSettings.WarningSections = new List<WarningSection>();
                videoInfoBoxSettings.ShowWarningPanel = true;
                bool flag2 = this.AreWeInEU();
                // Any one of high speed, forced Full HD or 6-channel audio counts as a feature
                // that can be detected. It changes the terms-of-use text and the data-protection
                // logo and text.
                bool flag3 = recordingSettings.HighSpeed || recordingSettings.ForceFullHD || recordingSettings.Enable6chAudio;
                bool flag5 = this.IsDownloadableSiteHint(siteHintSourceKey);
                warningSection5 = new WarningSection();
                warningSection5.Id = "ExternalDownloader";
                // Contains is case-sensitive ordinal matching, so "YouTube" does not show this
                // section.
                warningSection5.Show = siteHintSourceKey.Contains("youtube");
                warningSection5.ShowMoreInfoLink = true;
                warningSection5.Logo = "LOGO_YOUTUBEDL";
                warningSection5.Text = "TEXT_YOUTUBEDL";
                warningSection5.Link = "LINK_YOUTUBEDL";
                warningSection5.Importance = WarningImportance.WarningImportanceMedium;
                videoInfoBoxSettings.WarningSections.Add(warningSection5);
                warningSection4 = new WarningSection();
                warningSection4.Id = "Copyright";
                // Outside the EU the section stays hidden and keeps its default text, link and
                // logo.
                warningSection4.Show = flag2;
                if (flag2)
                {
                    warningSection4.ShowMoreInfoLink = true;
                    warningSection4.Text = "TEXT_COPYRIGHTEU_OK";
                    warningSection4.Link = "LINK_COPYRIGHTEU_OK";
                    warningSection4.Logo = "LOGO_COPYRIGHT_OK";
                    warningSection4.Importance = WarningImportance.WarningImportanceMedium;
                }
                videoInfoBoxSettings.WarningSections.Add(warningSection4);
                warningSection3 = new WarningSection();
                warningSection3.Id = "CopyProtection";
                // Shown only for sites that are not downloadable. For example, a key containing
                // "vimeo" hides it.
                warningSection3.Show = !flag5;
                warningSection3.ShowMoreInfoLink = true;
                warningSection3.Text = "TEXT_PROTECTION_VIDEO_OK";
                warningSection3.Link = "LINK_COPYPROTECTION_VIDEO_OK";
                warningSection3.Logo = "LOGO_PROTECTION_OK";
                warningSection3.Importance = WarningImportance.WarningImportanceMedium;
                videoInfoBoxSettings.WarningSections.Add(warningSection3);
                warningSection6 = new WarningSection();
                warningSection6.Id = "TermsOfUsage";
                warningSection6.Show = true;
                warningSection6.ShowMoreInfoLink = false;
                warningSection6.Logo = "LOGO_TOS_TOCHECK";
                string text;
                if (flag3)
                {
                    text = "TEXT_TOS_TOCHECK_FEATURE";
                }
                else
                {
                    text = "TEXT_TOS_TOCHECK";
                }
                warningSection6.Text = text;
                warningSection6.Importance = WarningImportance.WarningImportanceMedium;
                videoInfoBoxSettings.WarningSections.Add(warningSection6);
                warningSection = new WarningSection();
                warningSection.Id = "DataProtection";
                warningSection.Show = true;
                warningSection.ShowMoreInfoLink = true;
                warningSection.Importance = WarningImportance.WarningImportanceMedium;
                // Downloadable sites always get the detectable logo, whatever the recording
                // settings are.
                if (flag5)
                {
                    warningSection.Text = "TEXT_DP_YOUTUBE";
                    warningSection.Link = "LINK_DP_YOUTUBE";
                    warningSection.Logo = "LOGO_DP_DETECTABLE";
                }
                else
                {
                    string logo;
                    if (flag3)
                    {
                        logo = "LOGO_DP_DETECTABLE";
                    }
                    else
                    {
                        logo = "LOGO_DP_OK";
                    }
                    warningSection.Logo = logo;
                    string text2;
                    if (flag3)
                    {
                        text2 = "TEXT_DP_DETECTABLE_FEATURES";
                    }
                    else
                    {
                        text2 = "TEXT_DP_UNDETECTABLE";
                    }
                    warningSection.Text = text2;
                    warningSection.Link = "LINK_DP_VIDEO";
                }
                videoInfoBoxSettings.WarningSections.Add(warningSection);
                result = videoInfoBoxSettings;
            }

            return result;
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "de" or "DE " returns false. The list has 27
        /// codes.
        /// </summary>
        protected bool AreWeInEU()
        {
            string[] array = new string[]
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
            return Array.IndexOf(array, this.m_countryCode) != -1;
        }

        protected bool AreWeInUS()
        {
            return this.m_countryCode == "US";
        }

        /// <summary>
        /// Reports true only when the first player app offers at least two recording speeds.
        /// Missing metadata, an unknown site or an empty list all give false.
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
        /// Substring match on the key. The caller passes a non-null key, because Contains on null
        /// would throw.
        /// </summary>
        protected bool IsDownloadableSiteHint(string siteHintSourceKey)
        {
            return siteHintSourceKey.Contains("youtube") || siteHintSourceKey.Contains("veoh") || siteHintSourceKey.Contains("dailymotion") || siteHintSourceKey.Contains("vimeo") || siteHintSourceKey.Contains("soundcloud");
        }

        protected string m_countryCode;

        protected SiteMetadata m_siteMetaData;
    }
}
