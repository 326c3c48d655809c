/*
 * Wraps a platform implementation of IGTSManager, fetched once from the Xamarin.Forms
 * DependencyService as its global instance, and exposes it through the single Instance object. The
 * flags, DumpLogs and StartUpdate pass straight through to that implementation. Its two events are
 * re-raised from this wrapper, so callers subscribe here and never touch the platform object.
 */
using System;
using System.Runtime.CompilerServices;
using SyraZo.Native;
using Xamarin.Forms;
namespace SyraZo
{
	public class GTSManager
	{
		public bool Enabled
		{
			get
			{
				return this.mGTSManager.Enabled;
			}
			set
			{
				this.mGTSManager.Enabled = value;
			}
		}

		public bool EnabledTestMode
		{
			get
			{
				return this.mGTSManager.EnabledTestMode;
			}
			set
			{
				this.mGTSManager.EnabledTestMode = value;
			}
		}

		public bool EnabledLocationNotification
		{
			get
			{
				return this.mGTSManager.EnabledLocationNotification;
			}
			set
			{
				this.mGTSManager.EnabledLocationNotification = value;
			}
		}

		public string DumpLogs
		{
			get
			{
				return this.mGTSManager.DumpLogs;
			}
		}

		/// <summary>
		/// Starting each event with an empty delegate means raising it needs no null check, even
		/// with no subscribers.
		/// </summary>
		public event EventHandler OnTimeUpdated = delegate(object e, EventArgs t)
		{
		};

		public event EventHandler<OnTimeZoneChangedEventArgs> OnTimeZoneChanged = delegate(object e, OnTimeZoneChangedEventArgs t)
		{
		};

		private GTSManager()
		{
			this.mGTSManager = DependencyService.Get<IGTSManager>(DependencyFetchTarget.GlobalInstance);
			// Re-raises with this wrapper as sender, so subscribers never receive the platform
			// object.
			this.mGTSManager.OnTimeUpdated += new EventHandler(delegate(object sender, EventArgs args)
			{
				this.OnTimeUpdated(this, args);
			});
			this.mGTSManager.OnTimeZoneChanged += new EventHandler<OnTimeZoneChangedEventArgs>(delegate(object sender, OnTimeZoneChangedEventArgs args)
			{
				this.OnTimeZoneChanged(this, args);
			});
		}

		public void StartUpdate()
		{
			this.mGTSManager.StartUpdate();
		}

		/// <summary>
		/// Built once when the type initialises; the constructor is private, so this is the only
		/// instance.
		/// </summary>
		public static GTSManager Instance { get; } = new GTSManager();

		private readonly IGTSManager mGTSManager;
	}
}
