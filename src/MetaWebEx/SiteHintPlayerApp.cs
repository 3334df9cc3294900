using System;
using System.Collections.Generic;

namespace MetaWebEx
{
	/// <summary>
	/// A player app as a site hint lists it.
	/// </summary>
	public abstract class SiteHintPlayerApp
	{
		public abstract List<RecordingSpeed> GetRecordingSpeeds();
	}

	/// <summary>
	/// Forwards to the registry's player app.
	/// </summary>
	public class SiteHintPlayerAppManaged : SiteHintPlayerApp
	{
		public SiteHintPlayerAppManaged(PlayerApp playerApp)
		{
			_playerApp = playerApp;
		}

		public override List<RecordingSpeed> GetRecordingSpeeds()
		{
			return _playerApp.GetRecordingSpeeds();
		}

		private PlayerApp _playerApp;
	}
}
