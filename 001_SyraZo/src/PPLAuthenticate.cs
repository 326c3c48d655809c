/*
 * Wraps the platform product-authentication service behind a singleton that answers serial,
 * serial-status and warranty queries. It also starts asynchronous authentication, whose outcome
 * arrives through OnAuthenticateFinished. In AutoTest running mode, values seeded per identifier
 * through the AutoTest_Set methods take priority over the platform, and a seeded authentication
 * request completes by itself about one second later on the main thread. Warranty info from the
 * platform, whether returned directly or delivered with the completion event, passes through
 * ConvertProductWarrantyInfoForApp to reformat its start date. Seeded warranty info is used as
 * given.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Globalization;
using Xamarin.Forms;

namespace SyraZo
{
    public class PPLAuthenticate
    {
        /// <summary>
        /// A fixed culture keeps the formatted warranty date the same whatever the device culture
        /// is.
        /// </summary>
        private static readonly CultureInfo CULTUREINFO_US = new CultureInfo("en-US");

        public static PPLAuthenticate Instance { get; } = new PPLAuthenticate();

        private readonly Native.IPPLAuthenticate mPPLAuthenticate;

        public event EventHandler<Native.OnAuthenticateFinishedEventArgs> OnAuthenticateFinished = delegate { };

        private readonly Dictionary<string, string> mAutoTest_SerialMap = new Dictionary<string, string>();
        private readonly Dictionary<string, Native.PPLSerialStatus> mAutoTest_SerialStatusMap = new Dictionary<string, Native.PPLSerialStatus>();
        private readonly Dictionary<string, Native.ProductWarrantyInfo> mAutoTest_ProductWarrantyInfoMap = new Dictionary<string, Native.ProductWarrantyInfo>();

        private PPLAuthenticate()
        {
            mPPLAuthenticate = DependencyService.Get<Native.IPPLAuthenticate>();
            mPPLAuthenticate.OnAuthenticateFinished += delegate(object sender, Native.OnAuthenticateFinishedEventArgs args)
            {
                // Reformatted before re-raising, so subscribers of this class never see the
                // platform's raw date text.
                args.ProductWarrantyInfo = ConvertProductWarrantyInfoForApp(args.ProductWarrantyInfo);
                OnAuthenticateFinished.Invoke(this, args);
            };
        }

        /// <summary>
        /// Reads the second-to-last character of the global model name: for "AB1JA" it is 'J' and
        /// the result is Japan, for "AB1EA" it is Other, and a null or one-character name gives
        /// Unknown. It goes through GetProductWarrantyInfo, so seeded test data applies here too.
        /// </summary>
        public CountryOfSpec GetCountryOfSpec(string identifier)
        {
            string modelNameGlobal = GetProductWarrantyInfo(identifier).ModelNameGlobal;
            if (modelNameGlobal == null || modelNameGlobal.Length < 2)
            {
                return CountryOfSpec.Unknown;
            }
            else if (modelNameGlobal[modelNameGlobal.Length - 2] == 'J')
            {
                return CountryOfSpec.Japan;
            }
            else
            {
                return CountryOfSpec.Other;
            }
        }

        public string GetSerial(string identifier)
        {
            // An identifier without a seeded serial falls through to the platform, even in
            // AutoTest mode.
            if (Library.Instance.RunningMode == RunningMode.AutoTest && mAutoTest_SerialMap.ContainsKey(identifier))
            {
                return mAutoTest_SerialMap[identifier];
            }
            else
            {
                return mPPLAuthenticate.GetSerial(identifier);
            }
        }

        public Native.ProductWarrantyInfo GetProductWarrantyInfo(string identifier)
        {
            if (Library.Instance.RunningMode == RunningMode.AutoTest
                && mAutoTest_ProductWarrantyInfoMap.ContainsKey(identifier))
            {
                return mAutoTest_ProductWarrantyInfoMap[identifier];
            }
            else
            {
                return ConvertProductWarrantyInfoForApp(mPPLAuthenticate.GetProductWarrantyInfo(identifier));
            }
        }

        public Native.PPLSerialStatus GetSerialStatus(string identifier)
        {
            if (Library.Instance.RunningMode == RunningMode.AutoTest
                && mAutoTest_SerialStatusMap.ContainsKey(identifier))
            {
                return mAutoTest_SerialStatusMap[identifier];
            }
            else
            {
                return mPPLAuthenticate.GetSerialStatus(identifier);
            }
        }

        public void RequestAuthenticate(string identifier)
        {
            // The simulated path needs both a serial and a status seeded; if either is missing,
            // the real platform request is made instead.
            if (Library.Instance.RunningMode == RunningMode.AutoTest
                && mAutoTest_SerialMap.ContainsKey(identifier)
                && mAutoTest_SerialStatusMap.ContainsKey(identifier))
            {
                Native.PPLSerialStatus resultStatus = mAutoTest_SerialStatusMap[identifier];
                string serial = mAutoTest_SerialMap[identifier];
                // Serial and status are captured now, but warranty info is looked up when the
                // delayed callback runs, so a warranty seed added within that second is still
                // included.
                Task.Delay(1000).ContinueWith(delegate (Task t)
                {
                    // Raises the event on the main thread, so handlers can touch UI without doing
                    // their own dispatch.
                    Device.BeginInvokeOnMainThread(delegate ()
                    {
                        Native.OnAuthenticateFinishedEventArgs e = new Native.OnAuthenticateFinishedEventArgs
                        {
                            Identifier = identifier,
                            ResultStatus = resultStatus,
                            Serial = serial
                        };
                        if (mAutoTest_ProductWarrantyInfoMap.ContainsKey(identifier))
                        {
                            e.ProductWarrantyInfo = mAutoTest_ProductWarrantyInfoMap[identifier];
                        }
                        OnAuthenticateFinished.Invoke(this, e);
                    });
                });
            }
            else
            {
                mPPLAuthenticate.RequestAuthenticate(identifier);
            }
        }

        /// <summary>
        /// Turns an eight-digit number n into year n/10000, month (n/100)%100 and day n%100,
        /// printed as "yyyy.M.d" without leading zeros, so month 04 prints as 4. Any failure, such
        /// as non-numeric text or 12345678 (month 56), lands in the empty catch, and the value
        /// comes back with its date text untouched.
        /// </summary>
        private Native.ProductWarrantyInfo ConvertProductWarrantyInfoForApp(Native.ProductWarrantyInfo aInfo)
        {
            Native.ProductWarrantyInfo lProductWarrantyInfo = aInfo;
            
            try
            {
                string lWarrantyStartDate = aInfo.WarrantyStartDate;
                if (lWarrantyStartDate != null && lWarrantyStartDate.Length > 0)
                {
                    int dateIntV = Int32.Parse(aInfo.WarrantyStartDate);
                    DateTime date = new DateTime(dateIntV / 10000, (dateIntV / 100) % 100, dateIntV % 100);
                    lProductWarrantyInfo.WarrantyStartDate = date.ToString("yyyy.M.d", CULTUREINFO_US);
                }
            }
            catch (Exception)
            {
            }

            return lProductWarrantyInfo;
        }

        /// <summary>
        /// Upserts both maps; they can be filled in any mode but are consulted only while running
        /// in AutoTest mode.
        /// </summary>
        public void AutoTest_SetSerialAndStatus(string identifier, string serial, Native.PPLSerialStatus status)
        {
            if (mAutoTest_SerialMap.ContainsKey(identifier)) mAutoTest_SerialMap[identifier] = serial;
            else mAutoTest_SerialMap.Add(identifier, serial);

            if (mAutoTest_SerialStatusMap.ContainsKey(identifier)) mAutoTest_SerialStatusMap[identifier] = status;
            else mAutoTest_SerialStatusMap.Add(identifier, status);
        }
        /// <summary>
        /// The same upsert for warranty info, which is optional for a simulated authentication.
        /// </summary>
        public void AutoTest_SetProductWarrantyInfo(string identifier, Native.ProductWarrantyInfo info)
        {
            if (mAutoTest_ProductWarrantyInfoMap.ContainsKey(identifier)) mAutoTest_ProductWarrantyInfoMap[identifier] = info;
            else mAutoTest_ProductWarrantyInfoMap.Add(identifier, info);
        }
    }
}
