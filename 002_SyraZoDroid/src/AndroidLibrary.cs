/*
 * Android implementation of ILibrary, registered with the Xamarin.Forms dependency service by the
 * assembly attribute above. Init loads the configuration, initializes the SyraZo singleton, sets
 * the application API and binds GattClientService. The connection callback stores the bound
 * service in the ServiceWrapper singleton, unbinds, and raises OnInitCompleted. Privacy settings
 * are read and written through that stored service, so they depend on Init having completed. A
 * write reports its outcome later through OnPrivacySettingCompleted.
 */
using System;
using Android.Content;
using Android.OS;
using Com.Dordario.Syrazo.Application;
using Com.Dordario.Syrazo.Ble.Client;
using SyraZo.Native;
using Com.Dordario.Syrazo.Util;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(SyraZo.Droid.AndroidLibrary))]
namespace SyraZo.Droid
{
    public class AndroidLibrary : ILibrary
    {
        public string AppVersionName => SyraZoUtil.GetApplicationVersionName(Xamarin.Forms.Forms.Context);

        /// <summary>
        /// Each event starts with an empty handler, so Invoke can be called with no null check even
        /// when nothing has subscribed.
        /// </summary>
        public event EventHandler OnInitCompleted = (e, @as) => { };
        public event EventHandler OnServiceDestroyed = (e, @as) => { };
        public event EventHandler<OnPrivacySettingCompletedEventArgs> OnPrivacySettingCompleted = (e, @as) => { };

        private readonly AndroidLog mLog = new AndroidLog();

        public AndroidLibrary()
        {
            // Each instance subscribes in its constructor and re-raises the wrapper's destroy
            // notification with itself as sender.
            ServiceWrapper.Instance.OnServiceDestroyEvent += (sender, e) => OnServiceDestroyed.Invoke(this, new EventArgs());
        }

        public void Init()
        {
            Init(Xamarin.Forms.Forms.Context);
        }

        public void Init(Context context)
        {
            mLog.Debug("SyraZo", "Library Init() start BindService.");

            // The configuration is loaded and the SyraZo singleton initialized before the API is
            // set and the service bound, so both are ready when the connection callback runs.
            SyraZoConfig syraZoSyraZoConfig = SyraZoConfig.Load(context);
            Com.Dordario.Syrazo.Application.SyraZo.Instance.Init(context, syraZoSyraZoConfig);

            SyraZoApplicationApi.SetApplicationApi(SyraZoApplicationApiImpl.Instance);

            // Bind service.
            GattClientService.BindService(context, new ServiceConnection(this, context));
        }

        public void SetPrivacySetting(PrivacySetting privacySetting)
        {
            var setting = new PrivacySettings.Settings
            {
                MIsAnswered = privacySetting.IsAnswered,
                MMandatory = privacySetting.Mandatory,
                MOptionGoogleAnalytics = privacySetting.OptionGoogleAnalytics,
                MOptionAdobeAnalytics = privacySetting.OptionAdobeAnalytics
            };

            // The result arrives asynchronously through the callback. The call uses the service
            // stored by OnServiceConnected.
            PrivacySettings.SetSettings(ServiceWrapper.Instance.Service, setting, new OnPrivacySettingResultCallback(this, privacySetting));
        }

        public PrivacySetting PrivacySetting
        {
            get
            {
                // Reads synchronously from the stored service and copies each M-prefixed field
                // back into a PrivacySetting.
                var setting = PrivacySettings.GetSettings(ServiceWrapper.Instance.Service);
                return new PrivacySetting
                {
                    IsAnswered = setting.MIsAnswered,
                    Mandatory = setting.MMandatory,
                    OptionGoogleAnalytics = setting.MOptionGoogleAnalytics,
                    OptionAdobeAnalytics = setting.MOptionAdobeAnalytics
                };
            }
        }

        /// <summary>
        /// Service connection class.
        /// </summary>
        private class ServiceConnection : Java.Lang.Object, IServiceConnection
        {
            private readonly AndroidLibrary mLibrary;
            private readonly Context mContext;

            public ServiceConnection(AndroidLibrary library, Context context)
            {
                mLibrary = library;
                mContext = context;
            }

            public void OnServiceConnected(ComponentName name, IBinder binder)
            {
                mLibrary.mLog.Debug("SyraZo", "Library OnServiceConnected() service=" + binder);

                // Set GattClientService.
                if (binder is GattClientService.LocalBinder localBinder)
                    ServiceWrapper.Instance.Service = localBinder.Service;

                // Unbind.
                mContext.UnbindService(this);

                // Raised after unbinding, whether or not the binder was a LocalBinder. If it was
                // not, ServiceWrapper.Instance.Service keeps its previous value.
                mLibrary.OnInitCompleted.Invoke(mLibrary, new EventArgs());
            }

            /// <summary>
            /// Disconnection is ignored; the stored service reference is not cleared here.
            /// </summary>
            public void OnServiceDisconnected(ComponentName name)
            {
            }
        }

        private class OnPrivacySettingResultCallback : Java.Lang.Object, IOnResultCallback
        {
            private readonly AndroidLibrary mOuterClass;
            /// <summary>
            /// The requested setting is kept so it can be echoed back in the completion event.
            /// </summary>
            private readonly PrivacySetting mSetting;

            public OnPrivacySettingResultCallback(AndroidLibrary outerClass, PrivacySetting setting)
            {
                mOuterClass = outerClass;
                mSetting = setting;
            }

            public void OnResult(bool success)
            {
                Log.Debug("SyraZo", "OnPrivacySettingResultCallback success=" + success);
                // The sender is this callback object, not the AndroidLibrary. The event args pair
                // the original request with the success flag.
                mOuterClass.OnPrivacySettingCompleted.Invoke(this,
                    new OnPrivacySettingCompletedEventArgs
                    {
                        PrivacySetting = mSetting,
                        Success = success
                    });
            }
        }
    }
}
