using System;

namespace MetaWebEx
{
	// The player apps that PlayerApps registers. Each sets the site-hint source key of its
	// service as its id, and its name; the rest keeps PlayerApp's defaults.

	public class SpotifyPlayerApp : PlayerApp
	{
		public SpotifyPlayerApp()
		{
			_id = "spotify";
			_name = "Spotify";
		}
	}

	public class TidalPlayerApp : PlayerApp
	{
		public TidalPlayerApp()
		{
			_id = "tidal";
			_name = "TIDAL";
		}
	}

	public class AmazonPlayerApp : PlayerApp
	{
		public AmazonPlayerApp()
		{
			_id = "amazonmusic";
			_name = "Amazon Music";
		}
	}

	public class ItunesPlayerApp : PlayerApp
	{
		public ItunesPlayerApp()
		{
			_id = "itunes";
			_name = "iTunes";
		}
	}

	public class DeezerPlayerApp : PlayerApp
	{
		public DeezerPlayerApp()
		{
			_id = "deezer";
			_name = "Deezer";
		}
	}

	/// <summary>
	/// Registered twice under one id: the flag picks the Store app or the desktop app.
	/// </summary>
	public class NapsterPlayerApp : PlayerApp
	{
		public NapsterPlayerApp(bool isStoreApp)
		{
			_id = "napster";
			_name = isStoreApp ? "Napster (Store app)" : "Napster";
		}
	}

	public class PandoraPlayerApp : PlayerApp
	{
		public PandoraPlayerApp()
		{
			_id = "pandora";
			_name = "Pandora";
		}
	}

	public class BBCiPlayerApp : PlayerApp
	{
		public BBCiPlayerApp()
		{
			_id = "bbciplayer";
			_name = "BBC iPlayer";
		}
	}

	public class AwaPlayerApp : PlayerApp
	{
		public AwaPlayerApp()
		{
			_id = "awa";
			_name = "AWA";
		}
	}

	public class QobuzPlayerApp : PlayerApp
	{
		public QobuzPlayerApp()
		{
			_id = "qobuz";
			_name = "Qobuz";
		}
	}
}
