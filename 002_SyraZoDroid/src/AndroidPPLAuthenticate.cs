/*
 * Reads a watch's stored serial and warranty details, and asks the watch for serial
 * authentication, reporting the outcome through OnAuthenticateFinished. Watches are found by
 * identifier through ServiceWrapper. One rule turns a serial into a status, and both
 * GetSerialStatus and the callback path use it.
 */
using System;
using Com.Dordario.Syrazo.Application;
using Com.Dordario.Syrazo.Util;
using SyraZo.Native;

[assembly: Xamarin.Forms.Dependency(typeof(SyraZo.Droid.AndroidPPLAuthenticate))]
namespace SyraZo.Droid
{
    public class AndroidPPLAuthenticate : IPPLAuthenticate
    {
        private readonly ServiceWrapper mServiceWrapper = ServiceWrapper.Instance;

        public event EventHandler<OnAuthenticateFinishedEventArgs> OnAuthenticateFinished;

        /// <summary>
        /// Returns null when no watch matches the identifier, and GetSerialStatus reports that as
        /// Incomplete.
        /// </summary>
        public string GetSerial(string identifier)
        {
            var watchInfo = mServiceWrapper.GetWatchInfo(identifier);
            return watchInfo?.Serial;
        }

        /// <summary>
        /// Never returns null: an unknown watch gives a ProductWarrantyInfo whose fields keep their
        /// defaults.
        /// </summary>
        public ProductWarrantyInfo GetProductWarrantyInfo(string identifier)
        {
            var result = new ProductWarrantyInfo();
            var watchInfo = mServiceWrapper.GetWatchInfo(identifier);
            if (watchInfo != null)
            {
                result.ModelNameGlobal = watchInfo.ModelNameGlobal;
                result.WarrantyStartDate = watchInfo.WarrantyStartDate;
                result.WarrantyPeriod = watchInfo.WarrantyPeriod;
            }
            return result;
        }

        public PPLSerialStatus GetSerialStatus(string identifier)
        {
            string serial = GetSerial(identifier);
            return GetSerialStatusFromSerial(serial);
        }

        /// <summary>
        /// Null gives Incomplete, the literal "NG" gives Failed, and every other string counts as
        /// Success.
        /// </summary>
        private PPLSerialStatus GetSerialStatusFromSerial(string serial)
        {
            if (serial == null)
            {
                return PPLSerialStatus.Incomplete;
            }
            
            return serial == "NG"
                ? PPLSerialStatus.Failed
                : PPLSerialStatus.Success;
        }

        /// <summary>
        /// An unknown watch reports Incomplete at once on the caller's thread; otherwise the
        /// request goes to the service's serial getter, and the result arrives through
        /// GetSerialCallback.
        /// </summary>
        public void RequestAuthenticate(string identifier)
        {
            var watchInfo = mServiceWrapper.GetWatchInfo(identifier);
            if (watchInfo == null)
            {
                OnAuthenticateFinished(this, new OnAuthenticateFinishedEventArgs
                {
                    Identifier = identifier,
                    ResultStatus = PPLSerialStatus.Incomplete
                });
            }
            else
            {
                mServiceWrapper.Service.WatchSerialGetter.Request(watchInfo.Device, new GetSerialCallback(this, identifier));
            }
        }

        /// <summary>
        /// Keeps the identifier with the request so the finished event can say which watch it
        /// belongs to; it inherits Java.Lang.Object so native code can call it.
        /// </summary>
        private class GetSerialCallback : Java.Lang.Object, WatchSerialGetter.IOnGetSerialCallback
        {
            private readonly AndroidPPLAuthenticate mPPLAuthenticate;
            private readonly string mIdentifier;

            public GetSerialCallback(AndroidPPLAuthenticate pplAuthenticate, string identifier)
            {
                mPPLAuthenticate = pplAuthenticate;
                mIdentifier = identifier;
            }
            
            /// <summary>
            /// Raises the event on the main thread through BeginInvokeOnMainThread. The status is
            /// derived from MGetSerial, while the reported Serial is MSavedSerial, so the two come
            /// from different response fields.
            /// </summary>
            public void OnFinish(WatchSerialGetter.GetSerialResponse response)
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    mPPLAuthenticate.OnAuthenticateFinished(mPPLAuthenticate, new OnAuthenticateFinishedEventArgs
                    {
                        Identifier = mIdentifier,
                        ResultStatus = mPPLAuthenticate.GetSerialStatusFromSerial(response.MGetSerial),
                        Serial = response.MSavedSerial,
                        ProductWarrantyInfo = new ProductWarrantyInfo
                        {
                            ModelNameGlobal = response.MModelNameGlobal,
                            WarrantyStartDate = response.MWarrantyStartDate,
                            WarrantyPeriod = response.MWarrantyPeriod
                        }
                    });
                });
            }
        }
    }
}
