/*
 * Describes one player app: subclasses fill the protected fields (id, name, install state, polling
 * support, instance limit, quality profiles, speeds), and callers read them through properties and
 * virtual queries. Disposing frees a native signal reached through a pointer by releasing its
 * inner handle and then deleting the holder. A static generation value is shared by every
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace MetaWebEx
{
	public class PlayerApp:IDisposable
	{


		protected string _id = null;

		protected string _name = null;
		
		protected string _mainModuleName = null;

		protected bool _isInstalled = false;

		protected string _installPath = null;
		
		protected bool _isTagPollingSupported = false;

		protected string _windowClassName = null;

		/// <summary>
		/// Defaults to UInt32.MaxValue, so an app that sets no limit reports the largest possible
		/// instance count.
		/// </summary>
		protected UInt32 _maxAllowedInstances = UInt32.MaxValue;

		protected List<RecordingQualityProfile> _recordingQualityProfiles = null;

		protected List<RecordingSpeed> _recordingSpeeds = null;

		unsafe private std.cw* _signalFactory = null;

		 /// <summary>
		 /// When disposing is true, the full native release runs, and it also ends in
		 /// ReleaseUnmanaged; when false, only the unmanaged cleanup runs.
		 /// </summary>
		 protected unsafe virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				ReleaseSignalFactory();
			}
			else
			{
				ReleaseUnmanaged();
			}
		}

		private unsafe void ReleaseSignalFactory()
		{
			// The pointer is read once. If it is null, nothing native is freed. If its inner
			// handle is zero, only the holder is deleted.
			std.cw* ptr = this._signalFactory;
			if (ptr != null)
			{
				if (ptr->m_ptr != 0)
				{
					NativeModule.ReleaseSignal(ptr->m_ptr);
				}
				NativeModule.Delete(ptr, 8u);
			}
			ReleaseUnmanaged();
			// Keeps this object reachable until the native release has finished, so the collector
			// cannot treat it as dead partway through.
			GC.KeepAlive(this);
		}

		private void ReleaseUnmanaged()
		{
		}

		public virtual void Initialize()
		{
		}

		/// <summary>
		/// Static, so one value is shared across all apps; PlayerApps sets it in its constructor
		/// before creating any app.
		/// </summary>
		public static int AppGeneration
		{
			get {return _appGeneration;}
			set {_appGeneration = value;}
		}

		private static int _appGeneration;

		public string Id
		{
			get {return _id;}
		}

		public string Name
		{
			get {return _name;}
		}

		public virtual bool IsInstalled
		{
			// MarshalAs U1 makes the bool marshal as a single byte when it crosses into native
			// code.
			[return: MarshalAs(UnmanagedType.U1)]
			get {return _isInstalled;}
		}

		public string InstallPath
		{
			get {return _installPath;}
		}

		public bool IsTagPollingSupported
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get {return _isTagPollingSupported;}
		}

		public UInt32 MaxAllowedInstances
		{
			get {return _maxAllowedInstances;}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool Launch()
		{
			if (!IsInstalled)
			{
				return false;
			}
			else
			{
				return false;
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool IsRestartNeededForRecordingQuality(RecordingQuality quality)
		{
			return false;
		}

		public virtual void InitRecordingQualityProfiles(List<RecordingQualityProfile> qualityProfiles)
		{
			// Stores the caller's list reference as is; passing null makes
			// GetRecordingQualityProfiles return null.
			_recordingQualityProfiles = qualityProfiles;
		}

		public virtual List<RecordingQualityProfile> GetRecordingQualityProfiles()
		{
			return _recordingQualityProfiles;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool IsRestartNeededForRecordingQualityProfile(RecordingQualityProfile oldQualityProfile, RecordingQualityProfile newQualityProfile)
		{
			return false;
		}
				
		public virtual List<RecordingSpeed> GetRecordingSpeeds()
		{
			return _recordingSpeeds;
		}
		
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
