using System;
using System.Collections.Generic;

namespace MetaWebEx
{
	/// <summary>
	/// Answers site lookups from the site hints the engine read out of SourcesInfo.
	/// </summary>
	internal class SiteMetadataManaged : SiteMetadata
	{
		/// <summary>
		/// Keeps the hints and fills each one's player apps from the registry.
		/// </summary>
		public void SetSiteHints(SiteHints siteHints)
		{
			foreach (SiteHint siteHint in siteHints.Sites)
			{
				siteHint.PlayerApps = PlayerApps.Instance.GetSiteHintPlayerApps(siteHint.SourceKey);
			}
			_siteHints = siteHints;
		}

		/// <summary>
		/// Exact match on the source key; null when no hint has it.
		/// </summary>
		public virtual SiteHint FindSite(string sourceKey)
		{
			if (_siteHints == null)
			{
				return null;
			}
			foreach (SiteHint siteHint in _siteHints.Sites)
			{
				if (siteHint.SourceKey == sourceKey)
				{
					return siteHint;
				}
			}
			return null;
		}

		private SiteHints _siteHints;
	}

	internal class DomainRecognizerManaged : IDomainRecognizer
	{
	}
}
