using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace MetaWebEx
{
	/// <summary>
	/// The IFeature calls of every feature: each one is forwarded to the owning MetaWebExManaged
	/// with this feature's own Feature value.
	/// </summary>
	internal class FeatureBase : IFeature, IDisposable
	{
		public FeatureBase(Feature feature, MetaWebExManaged metaWebExManaged)
		{
			_feature			= feature;
			_metaWebExManaged	= metaWebExManaged;
		}

		//- IFeature interface ----------------------------------------

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool Start(string siteHintSourceKey)
		{
			return _metaWebExManaged.StartFeature(_feature, siteHintSourceKey);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool Stop()
		{
			return _metaWebExManaged.StopFeature(_feature);
		}

		public virtual bool IsStarted
		{
			get { return _metaWebExManaged.IsFeatureStarted(_feature); }
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool Mute([MarshalAs(UnmanagedType.U1)] bool isMuted)
		{
			return _metaWebExManaged.MuteFeature(_feature, isMuted);
		}

		public virtual bool IsMuted
		{
			get { return _metaWebExManaged.IsFeatureMuted(_feature); }
		}

		public virtual int VolumeLevel
		{
			get { return _metaWebExManaged.GetFeatureVolumeLevel(_feature); }
			set { _metaWebExManaged.SetFeatureVolumeLevel(_feature, value); }
		}

		//- IDisposable -----------------------------------------------

		/// <summary>
		/// Holds only the feature value and the back reference, so there is nothing to release.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		//- Data -------------------------------------------------------

		private Feature _feature;
		private MetaWebExManaged _metaWebExManaged;
	}
}
