/*
 * Holds one registry of player app instances, built together as a lazily created singleton. Init
 * parses a generation number and falls back to 2020 on bad input, but it only takes effect before
 * the instance exists; otherwise the Instance getter creates the registry with 2020. Lookups scan
 * the list by Id. LoadQualityProfilesFromSitehints hands each site hint's quality profiles to the
 * app whose Id matches its source key.
 */
using System;
using System.Collections.Generic;

namespace MetaWebEx
{
	public class PlayerApps:IDisposable
	{
		
		private List<PlayerApp> _allPlayerApps = new List<PlayerApp>();		

		private static PlayerApps _instance = null;

		public PlayerApps(int appGeneration)
		{
			// Set first, so the static value is already in place when the app constructors below
			// run.
			PlayerApp.AppGeneration = appGeneration;
			
			// List order decides lookups, because GetPlayerApp returns the first app whose Id
			// matches.
			_allPlayerApps.Add(new SpotifyPlayerApp());
			_allPlayerApps.Add(new TidalPlayerApp());
			_allPlayerApps.Add(new AmazonPlayerApp());
			_allPlayerApps.Add(new ItunesPlayerApp());
			_allPlayerApps.Add(new DeezerPlayerApp());
			_allPlayerApps.Add(new NapsterPlayerApp(true));
			_allPlayerApps.Add(new NapsterPlayerApp(false));
			_allPlayerApps.Add(new PandoraPlayerApp());
			_allPlayerApps.Add(new BBCiPlayerApp());
			_allPlayerApps.Add(new AwaPlayerApp());
			_allPlayerApps.Add(new QobuzPlayerApp());
		}

		protected virtual void Dispose(bool disposing)
		{
			_allPlayerApps = null;
		}

		public static void Init(string appGeneration)
		{
			if (_instance == null)
			{
				int generation = 2020;
				try
				{
					// Null, non-numeric or overflowing text throws, and the exception is
					// swallowed, so for example "abc" leaves generation at 2020.
					generation = int.Parse(appGeneration);
				}
				catch (Exception)
				{
				}
				_instance = new PlayerApps(generation);
			}
		}
		
		public static PlayerApps Instance
		{
			get 
			{
				if (_instance == null)
				{
					_instance = new PlayerApps(2020);
				}
				return _instance;
			}
		}

		public PlayerApp GetPlayerApp(string siteHintPlayerAppId)
		{
			foreach (PlayerApp playerApp in _allPlayerApps)
			{
				// Ignores case, so a hint key "ABC" finds an app with Id "abc".
				if (String.Equals(playerApp.Id, siteHintPlayerAppId, StringComparison.OrdinalIgnoreCase))
				{
					return playerApp;
				}
			}
			return null;
		}
		
		public List<SiteHintPlayerApp> GetSiteHintPlayerApps(string sourceKey)
		{
			List<SiteHintPlayerApp> retVal = new List<SiteHintPlayerApp>();
			foreach (PlayerApp playerApp in _allPlayerApps)
			{
				// Unlike GetPlayerApp, this uses case-sensitive == and collects every match rather
				// than only the first.
				if (playerApp.Id == sourceKey)
				{
					retVal.Add(new SiteHintPlayerAppManaged(playerApp));
				}
			}
			return retVal;
		}

		public void LoadQualityProfilesFromSitehints(SiteHints sitehints)
		{
			foreach (SiteHint sitehint in sitehints.Sites)
			{
				// Hints whose source key matches no app are skipped.
				PlayerApp playerApp = GetPlayerApp(sitehint.SourceKey);
				if (playerApp != null)
				{
					playerApp.InitRecordingQualityProfiles(sitehint.RecordingQualityProfiles);
				}
			}
		}
		
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
