/*
 * Evaluates a registered watch's recent daily records to decide whether the app should show a
 * charge warning, a support-center prompt or a magnetic-field notice. Each public Check method
 * creates a DigitalAttentionResult and runs one decision tree over the lazily loaded DataList.
 * Where a screen is to be shown, it attaches callbacks that, once the user acts, persist per-watch
 * flags and judge dates through SyraZoProperties. The battery and solar checks share an A/B flag
 * scheme with a 30-day re-judge window, while the magnetic check compares recent automatic
 * hand-set records with the last acknowledged one. All date logic uses the single instant captured
 * in the constructor, and stored values are written only when the instance was built with
 * canUpdate.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using SyraZo.Internal;
using SyraZo.Native;
using static SyraZo.WatchConstants;

namespace SyraZo
{
    public class DigitalAttention
    {
        /// <summary>
        /// Platform implementation resolved when the instance is created; it supplies the daily
        /// records and the update-enable state.
        /// </summary>
        private readonly IDigitalAttention mDigitalAttention = DependencyService.Get<IDigitalAttention>();
        private readonly string mIdentifier;
        private readonly WatchModel mWatchModel;
        private readonly KindOfConnection mKindOfConnection;
        private readonly bool mCanUpdate;
        private readonly bool mCheckHas30DaysData;
        /// <summary>
        /// Captured once, so every comparison and every stored judge date within one instance uses
        /// the same UTC instant, even when a callback runs much later.
        /// </summary>
        private readonly DateTime mCurrent;
        private readonly BatteryLevel mBatteryLevel;
        /// <summary>
        /// Static and shared by every instance: in AutoTest mode a non-null value set here is
        /// returned from the matching Check method without running any algorithm; volatile so a
        /// value set on another thread is seen by readers.
        /// </summary>
        private volatile static DigitalAttentionResult sAutoTest_CheckBatteryResult;
        private volatile static DigitalAttentionResult sAutoTest_CheckSolarCellResult;
        private volatile static DigitalAttentionResult sAutoTest_CheckMagneticFieldResult;

        /// <summary>
        /// Stays null until the first read of DataList; ReplaceTestData sets it back to null so the
        /// next read fetches from the platform again.
        /// </summary>
        private List<DigitalAttentionData> mDataList;
        private List<DigitalAttentionData> DataList
        {
            get
            {
                if (mDataList == null)
                {
                    mDataList = mDigitalAttention.GetDigitalAttention30DaysData(mIdentifier);
                }
                return mDataList;
            }
        }

        /// <summary>
        /// True only when there are at least 30 entries and no entry in the whole list has a
        /// negative SelfCharge, which the other checks treat as a missing value; for example, 30
        /// entries with one SelfCharge of -1 give false.
        /// </summary>
        private bool Has30DaysData
        {
            get
            {
                var list = DataList;
                if (list.Count < 30)
                {
                    return false;
                }
                foreach (var data in DataList)
                {
                    if (data.SelfCharge < 0)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// The threshold is 17 for the listed models and 4 for all others; the property is true as
        /// soon as any entry's BatteryPeak is strictly above it, so a peak of exactly 17 on an
        /// MRG_B1000 does not count.
        /// </summary>
        private bool HasBatteryPeakOverChargeWarning
        {
            get
            {
                var over = (
                    mWatchModel == WatchModel.MRG_B1000 ||
                    mWatchModel == WatchModel.LIW_B1000 ||
                    mWatchModel == WatchModel.OCW_S4000 ||
                    mWatchModel == WatchModel.MTG_B1000 ||
                    mWatchModel == WatchModel.OCW_T3000 ||
                    mWatchModel == WatchModel.GWR_B1000 ||
                    mWatchModel == WatchModel.OCW_T200 ||
                    mWatchModel == WatchModel.OCW_S5000 ||
                    mWatchModel == WatchModel.OCW_B1200 ||
                    mWatchModel == WatchModel.OCW_B1300 ||
                    mWatchModel == WatchModel.OCW_B1400
                    ) ? 17 : 4;
                foreach (var data in DataList)
                {
                    if (over < data.BatteryPeak)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Sums sleep minutes while skipping negative entries, then compares the total with 400
        /// hours, that is 24000 minutes; an empty list sums to 0 and so returns true.
        /// </summary>
        private bool UnderSleepTime400Hour
        {
            get
            {
                var sum = 0;
                foreach (var data in DataList)
                {
                    if (0 <= data.SleepInMinute)
                    {
                        sum += data.SleepInMinute;
                    }
                }
                return sum < 400 * 60;
            }
        }

        /// <summary>
        /// Averages self-charge over non-negative entries using integer division, so a sum of 89
        /// over 30 entries gives 2 and returns true, while 90 gives 3 and returns false; with no
        /// usable entry it returns false instead of dividing by zero.
        /// </summary>
        private bool UnderChargePowerAve3
        {
            get
            {
                var sum = 0;
                var count = 0;
                foreach (var data in DataList)
                {
                    if (0 <= data.SelfCharge)
                    {
                        sum += data.SelfCharge;
                        count += 1;
                    }
                }
                if (count == 0)
                {
                    return false;
                }
                return sum / count < 3;
            }
        }

        /// <summary>
        /// Total of the non-negative GPS counts across all entries; true while that total is below
        /// 15.
        /// </summary>
        private bool UnderGpsTimePlaceGetCount15
        {
            get
            {
                var sum = 0;
                foreach (var data in DataList)
                {
                    if (0 <= data.GpsTimePlaceGetCount)
                    {
                        sum += data.GpsTimePlaceGetCount;
                    }
                }
                return sum < 15;
            }
        }

        /// <summary>
        /// Persisted per watch; when true, the battery and solar checks proceed as though the
        /// battery were at level 5, even when the level is Unknown or lower.
        /// </summary>
        public bool UnderBatteryLevel5Force
        {
            get
            {
                return SyraZoProperties.GetWatchDigitalAttentionForceUnderBatteryLevel5(mIdentifier);
            }
            set
            {
                SyraZoProperties.SetWatchDigitalAttentionForceUnderBatteryLevel5(mIdentifier, value);
            }
        }

        /// <summary>
        /// Stored as 1 for A and 2 for B; any stored value other than 1 reads as false.
        /// </summary>
        public bool Algorithm1FlagIsA
        {
            get
            {
                return SyraZoProperties.GetWatchDigitalAttentionAlgorithm1Flag(mIdentifier) == 1/* Algorithm1.A */;
            }
            set
            {
                if (value)
                {
                    SyraZoProperties.SetWatchDigitalAttentionAlgorithm1Flag(mIdentifier, 1/* Algorithm1.A */);
                }
                else
                {
                    SyraZoProperties.SetWatchDigitalAttentionAlgorithm1Flag(mIdentifier, 2/* Algorithm1.B */);
                }
            }
        }

        /// <summary>
        /// The getter is true when the stored judge date plus 30 days lies before mCurrent. Setting
        /// true stores mCurrent minus 31 days, so the getter reads true at once (31 &gt; 30);
        /// setting false stores mCurrent, so it reads false until 30 more days pass.
        /// </summary>
        public bool Algorithm1JudgeDateIsOver30Days
        {
            get
            {
                return SyraZoProperties.GetWatchDigitalAttentionAlgorithm1JudgeDate(mIdentifier).AddDays(30) < mCurrent;
            }
            set
            {
                if (value)
                {
                    SyraZoProperties.SetWatchDigitalAttentionAlgorithm1JudgeDate(
                        mIdentifier, mCurrent.AddDays(-31));
                }
                else
                {
                    SyraZoProperties.SetWatchDigitalAttentionAlgorithm1JudgeDate(
                        mIdentifier, mCurrent);
                }
            }
        }

        public bool Algorithm2FlagIsA
        {
            get
            {
                return SyraZoProperties.GetWatchDigitalAttentionAlgorithm2Flag(mIdentifier) == 1/* Algorithm2.A */;
            }
            set
            {
                if (value)
                {
                    SyraZoProperties.SetWatchDigitalAttentionAlgorithm2Flag(mIdentifier, 1/* Algorithm2.A */);
                }
                else
                {
                    SyraZoProperties.SetWatchDigitalAttentionAlgorithm2Flag(mIdentifier, 2/* Algorithm2.B */);
                }
            }
        }

        public bool Algorithm2JudgeDateIsOver30Days
        {
            get
            {
                return SyraZoProperties.GetWatchDigitalAttentionAlgorithm2JudgeDate(mIdentifier).AddDays(30) < mCurrent;
            }
            set
            {
                if (value)
                {
                    SyraZoProperties.SetWatchDigitalAttentionAlgorithm2JudgeDate(
                        mIdentifier, mCurrent.AddDays(-31));
                }
                else
                {
                    SyraZoProperties.SetWatchDigitalAttentionAlgorithm2JudgeDate(
                        mIdentifier, mCurrent);
                }
            }
        }

        public bool EnableUpdateData
        {
            get
            {
                return mDigitalAttention.IsEnableUpdateData(mIdentifier);
            }
            set
            {
                mDigitalAttention.SetEnableUpdateData(mIdentifier, value);
            }
        }

        /// <summary>
        /// Public entry point: unknown connection kind, persistent updates allowed, and 30 days of
        /// data required before the battery and solar checks run.
        /// </summary>
        public DigitalAttention(string identifier) : this(identifier, KindOfConnection.Unknown, true, true) { }

        internal DigitalAttention(string identifier, KindOfConnection kindOfConnection, bool canUpdate, bool checkHas30DaysData)
        {
            mIdentifier = identifier;
            // Model and battery level are read only once, here; an unregistered watch falls back
            // to the enum's default model and an Unknown battery level.
            var registeredWatch = BLEManager.Instance.GetRegisteredWatch(identifier);
            mWatchModel = registeredWatch != null ? registeredWatch.WatchModel : default(WatchModel);
            mKindOfConnection = kindOfConnection;
            mCanUpdate = canUpdate;
            mCheckHas30DaysData = checkHas30DaysData;
            mCurrent = LibraryUtils.UTCTime;
            if (registeredWatch == null)
            {
                Log.Warn(Library.TAG, $"DigitalAttention() not found watch. identifier={identifier}");
                mBatteryLevel = BatteryLevel.Unknown;
            }
            else
            {
                mBatteryLevel = WatchUtils.GetBatteryLevel(
                    registeredWatch.BatteryLogLatest,
                    registeredWatch.BatteryLogHistories,
                    registeredWatch.WatchModel);
            }
        }

        /// <summary>
        /// With an Unknown level and no force flag, the returned result carries only a log: its
        /// DisplayTypeSet is empty and AlgorithmNum stays -1.
        /// </summary>
        public DigitalAttentionResult CheckBattery()
        {
            if (Library.Instance.RunningMode == RunningMode.AutoTest && sAutoTest_CheckBatteryResult != null)
            {
                return sAutoTest_CheckBatteryResult;
            }

            var result = new DigitalAttentionResult();
            if (mBatteryLevel == BatteryLevel.Unknown && !UnderBatteryLevel5Force)
            {
                result.AlgorithmLog = $"DigitalAttention#CheckBattery() unknown battery level. identifier={mIdentifier}";
                return result;
            }
            CheckAlgorithm1(result);
            return result;
        }

        public DigitalAttentionResult CheckSolarCell()
        {
            if (Library.Instance.RunningMode == RunningMode.AutoTest && sAutoTest_CheckSolarCellResult != null)
            {
                return sAutoTest_CheckSolarCellResult;
            }

            var result = new DigitalAttentionResult();
            if (mBatteryLevel == BatteryLevel.Unknown && !UnderBatteryLevel5Force)
            {
                result.AlgorithmLog = $"DigitalAttention#CheckSolarCell() unknown battery level. identifier={mIdentifier}";
                return result;
            }
            CheckAlgorithm2(result);
            return result;
        }

        /// <summary>
        /// Unlike the other two checks, this one has no battery-level gate and no 30-day data
        /// requirement.
        /// </summary>
        public DigitalAttentionResult CheckMagneticField()
        {
            if (Library.Instance.RunningMode == RunningMode.AutoTest && sAutoTest_CheckMagneticFieldResult != null)
            {
                return sAutoTest_CheckMagneticFieldResult;
            }

            var result = new DigitalAttentionResult();
            CheckAlgorithm3(result);
            return result;
        }


        /// <summary>
        /// Order of checks: missing data shows nothing; a battery outside the level-5 states, with
        /// no force flag, resets the flag to A; flag A gives warning 1 unless peaks exceed the
        /// threshold; flag B waits 30 days from the judge date, then either returns to A or picks a
        /// warning number.
        /// </summary>
        private void CheckAlgorithm1(DigitalAttentionResult result)
        {
            if (mCheckHas30DaysData && !Has30DaysData)
            {
                result.AlgorithmLog = "No data for 30 days";
            }
            else if (mBatteryLevel != BatteryLevel.Level5 && mBatteryLevel != BatteryLevel.Level5ChargeTry && mBatteryLevel != BatteryLevel.Level5ChargeNow && !UnderBatteryLevel5Force)
            {
                if (mCanUpdate)
                {
                    // Resetting to A while the battery is not at level 5 means the next time level
                    // 5 is reached, the A branch is evaluated first.
                    Algorithm1FlagIsA = true;
                }
                result.AlgorithmLog = "[4-1,4-5] N";
            }
            else if (Algorithm1FlagIsA)
            {
                if (HasBatteryPeakOverChargeWarning)
                {
                    NotifyBatteryChargeIfNeeded();
                    result.AlgorithmLog = "[4-1,4-5] Y > A1 > [4-3,4-5] N";
                }
                else
                {
                    // Warning 1. Closing it or opening the support center switches the flag to B
                    // and starts the 30-day window from mCurrent.
                    result.SetChargeWarninEvent(1, (sender, args) =>
                    {
                        if (mCanUpdate)
                        {
                            Algorithm1FlagIsA = false;
                            SyraZoProperties.SetWatchDigitalAttentionAlgorithm1JudgeDate(mIdentifier, mCurrent);
                        }
                    });
                    result.AlgorithmLog = "[4-1,4-5] Y > A1 > [4-3,4-5] Y";
                }
            }
            else
            {
                if (!Algorithm1JudgeDateIsOver30Days)
                {
                    NotifyBatteryChargeIfNeeded();
                    result.AlgorithmLog = "[4-1,4-5] Y > B1 > [over 30 days] N";
                }
                else
                {
                    if (HasBatteryPeakOverChargeWarning)
                    {
                        if (mCanUpdate)
                        {
                            Algorithm1FlagIsA = true;
                        }
                        NotifyBatteryChargeIfNeeded();
                        result.AlgorithmLog = "[4-1,4-5] Y > B1 > [over 30 days] Y > [4-3,4-5] N";
                    }
                    else
                    {
                        // The number is picked in priority order: 2 when total sleep is at least
                        // 400 hours, otherwise 3 when average self-charge is below 3, otherwise 4
                        // on GPS models with at least 15 fixes. For example, 300 hours of sleep,
                        // an average of 5 and 20 fixes on a GPS model give 4.
                        var num = -1;
                        if (!UnderSleepTime400Hour)
                        {
                            num = 2;
                        }
                        if (num < 0 && UnderChargePowerAve3)
                        {
                            num = 3;
                        }
                        var hasGpsFeatures = WatchUtils.HasFeaturesGPS(mWatchModel);
                        if (hasGpsFeatures)
                        {
                            if (num < 0 && !UnderGpsTimePlaceGetCount15)
                            {
                                num = 4;
                            }
                        }
                        // When no cause was found (num is still -1), warning 5 is shown together
                        // with a support-center prompt; either action restarts the 30-day window
                        // while the flag stays B.
                        if (num < 0)
                        {
                            result.SetChargeWarningAndSupportCenterEvent(
                                5,
                                (sender, args) =>
                                {
                                    if (mCanUpdate)
                                    {
                                        SyraZoProperties.SetWatchDigitalAttentionAlgorithm1JudgeDate(mIdentifier, mCurrent);
                                    }
                                },
                                (sender, args) =>
                                {
                                    if (mCanUpdate)
                                    {
                                        SyraZoProperties.SetWatchDigitalAttentionAlgorithm1JudgeDate(mIdentifier, mCurrent);
                                    }
                                });
                            if (hasGpsFeatures)
                            {
                                result.AlgorithmLog = "[4-1,4-5] Y > B1 > [over 30 days] Y > [4-3,4-5] Y > [4-9] Y > [4-6] Y > [5-2] N";
                            }
                            else
                            {
                                result.AlgorithmLog = "[4-1,4-5] Y > B1 > [over 30 days] Y > [4-3,4-5] Y > [4-9] Y > [4-6] Y";
                            }
                        }
                        else
                        {
                            // Warnings 2 to 4 are not reached through flag A, so closing them only
                            // restarts the 30-day window, and the next check again goes through
                            // the B branch.
                            result.SetChargeWarninEvent(
                                num,
                                (sender, args) =>
                                {
                                    if (mCanUpdate)
                                    {
                                        SyraZoProperties.SetWatchDigitalAttentionAlgorithm1JudgeDate(mIdentifier, mCurrent);
                                    }
                                });
                            if (hasGpsFeatures)
                            {
                                result.AlgorithmLog = "[4-1,4-5] Y > B1 > [over 30 days] Y > [4-3,4-5] Y > ([4-9] N || [4-6] N || [5-2] Y)";
                            }
                            else
                            {
                                result.AlgorithmLog = "[4-1,4-5] Y > B1 > [over 30 days] Y > [4-3,4-5] Y > ([4-9] N || [4-6] N)";
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only asks the watch that is currently connecting, and only when its identifier matches;
        /// otherwise it does nothing.
        /// </summary>
        void NotifyBatteryChargeIfNeeded()
        {
            var watch = BLEManager.Instance.ConnectingWatch;
            if (watch != null && watch.Identifier == mIdentifier)
            {
                watch.NotifyBatteryChargeIfNeeded(mKindOfConnection);
            }
        }

        /// <summary>
        /// Same shape as CheckAlgorithm1 but keyed only on average self-charge. Under A, a low
        /// average gives warning 6, and closing it switches to B. Under B, after 30 days, a low
        /// average gives warning 7 plus the support center; otherwise the flag returns to A.
        /// </summary>
        private void CheckAlgorithm2(DigitalAttentionResult result)
        {
            if (mCheckHas30DaysData && !Has30DaysData)
            {
                result.AlgorithmLog = "No data for 30 days";
            }
            else if (mBatteryLevel != BatteryLevel.Level5 && mBatteryLevel != BatteryLevel.Level5ChargeTry && mBatteryLevel != BatteryLevel.Level5ChargeNow && !UnderBatteryLevel5Force)
            {
                if (mCanUpdate)
                {
                    Algorithm2FlagIsA = true;
                }
                result.AlgorithmLog = "[4-1,4-5] N";
            }
            else if (Algorithm2FlagIsA)
            {
                if (UnderChargePowerAve3)
                {
                    result.SetChargeWarninEvent(
                        6,
                        (sender, args) =>
                        {
                            if (mCanUpdate)
                            {
                                Algorithm2FlagIsA = false;
                                SyraZoProperties.SetWatchDigitalAttentionAlgorithm2JudgeDate(mIdentifier, mCurrent);
                            }
                        });
                    result.AlgorithmLog = "[4-1,4-5] Y > A2 > [4-6] Y";
                }
                else
                {
                    result.AlgorithmLog = "[4-1,4-5] Y > A2 > [4-6] N";
                }
            }
            else
            {
                if (!Algorithm2JudgeDateIsOver30Days)
                {
                    result.AlgorithmLog = "[4-1,4-5] Y > B2 > [over 30 days] N";
                }
                else
                {
                    if (UnderChargePowerAve3)
                    {
                        result.SetChargeWarningAndSupportCenterEvent(
                            7,
                            (sender, args) =>
                            {
                                if (mCanUpdate)
                                {
                                    SyraZoProperties.SetWatchDigitalAttentionAlgorithm2JudgeDate(mIdentifier, mCurrent);
                                }
                            },
                            (sender, args) =>
                            {
                                if (mCanUpdate)
                                {
                                    SyraZoProperties.SetWatchDigitalAttentionAlgorithm2JudgeDate(mIdentifier, mCurrent);
                                }
                            });
                        result.AlgorithmLog = "[4-1,4-5] Y > B2 > [over 30 days] Y > [4-6] Y";
                    }
                    else
                    {
                        if (mCanUpdate)
                        {
                            Algorithm2FlagIsA = true;
                        }
                        result.AlgorithmLog = "[4-1,4-5] Y > B2 > [over 30 days] Y > [4-6] N";
                    }
                }
            }
        }

        /// <summary>
        /// Looks at entries newer than 7 days before mCurrent and counts how many times each hand
        /// was auto-set. The magnetic-field notice is raised when any hand reaches 5, unless the
        /// loop first meets an entry matching the stored acknowledged date and hands.
        /// </summary>
        private void CheckAlgorithm3(DigitalAttentionResult result)
        {
            var checkDate = mCurrent.AddDays(-7);
            // The cutoff is encoded as year*10000 + month*100 + day, the same integer form that
            // data.Date is compared against.
            var checkDateInt = checkDate.Year * 10000 + checkDate.Month * 100 + checkDate.Day;
            var memoryEndDate = SyraZoProperties.GetWatchDigitalAttentionAlgorithm3Date(mIdentifier);
            var memoryHands = SyraZoProperties.GetWatchDigitalAttentionAlgorithm3Hands(mIdentifier);
            var handsMap = new Dictionary<HandType, int>();
            DigitalAttentionData? latestData = null;
            foreach (var data in DataList)
            {
                // The loop stops at the first entry on or before the cutoff, so no entry after
                // that position is ever counted, whatever its date.
                if (data.Date <= checkDateInt)
                {
                    break;
                }
                if (data.AutoHandSetHands == null || 0 >= data.AutoHandSetHands.Count)
                {
                    continue;
                }
                // Remembers the first entry that has hands; the dismiss callback stores this entry
                // as the acknowledged state.
                if (latestData == null)
                {
                    latestData = data;
                }
                // Only month and day are compared, because % 10000 drops the year. A match with
                // the same hand count, where every hand is in the stored set, counts as already
                // acknowledged: the loop logs "[6-1] N" and stops without a notice.
                if (data.Date % 10000 == memoryEndDate % 10000)
                {
                    if (data.AutoHandSetHands.Count == memoryHands.Count)
                    {
                        var allContains = true;
                        foreach (var hand in data.AutoHandSetHands)
                        {
                            if (!memoryHands.Contains(hand))
                            {
                                allContains = false;
                                break;
                            }
                        }
                        if (allContains)
                        {
                            result.AlgorithmLog = "[6-1] N";
                            break;
                        }
                    }
                }
                // Each occurrence of a hand adds one to its count, and the check stops on the
                // first hand to reach 5; for example, a hand present in five examined entries
                // triggers on the fifth.
                var over = false;
                foreach (var hand in data.AutoHandSetHands)
                {
                    if (!handsMap.ContainsKey(hand))
                    {
                        handsMap.Add(hand, 1);
                    }
                    else
                    {
                        handsMap[hand] = handsMap[hand] + 1;
                    }
                    if (5 <= handsMap[hand])
                    {
                        over = true;
                        break;
                    }
                }
                if (over)
                {
                    result.SetMagneticFieldEvent((sender, args) =>
                    {
                        // Writes the newest entry that has hands, which need not be the entry
                        // where the threshold was crossed.
                        if (mCanUpdate && (latestData.HasValue))
                        {
                            SyraZoProperties.SetWatchDigitalAttentionAlgorithm3Date(mIdentifier, latestData.Value.Date);
                            SyraZoProperties.SetWatchDigitalAttentionAlgorithm3Hands(mIdentifier, latestData.Value.AutoHandSetHands);
                        }
                    });
                    result.AlgorithmLog = "[6-1] Y > [6-1] Y";
                    break;
                }
            }
            // A null log means the loop ended with neither an acknowledged match nor a notice,
            // which includes an empty list.
            if (result.AlgorithmLog == null)
            {
                result.AlgorithmLog = "[6-1] Y > [6-1] N";
            }
        }

        /// <summary>
        /// The cache is cleared even when the replacement fails; on success, the stored Algorithm3
        /// date is reset to 0.
        /// </summary>
        public bool ReplaceTestData()
        {
            var result = mDigitalAttention.ReplaceTestData(mIdentifier);
            mDataList = null;
            if (result)
            {
                SyraZoProperties.SetWatchDigitalAttentionAlgorithm3Date(mIdentifier, 0);
            }
            return result;
        }

        /// <summary>
        /// Affects every instance until it is replaced; setting null makes CheckBattery evaluate
        /// normally again.
        /// </summary>
        public static void AutoTest_SetCheckBatteryResult(DigitalAttentionResult result)
        {
            sAutoTest_CheckBatteryResult = result;
        }

        public static void AutoTest_SetCheckSolarCellResult(DigitalAttentionResult result)
        {
            sAutoTest_CheckSolarCellResult = result;
        }

        public static void AutoTest_SetCheckMagneticFieldResult(DigitalAttentionResult result)
        {
            sAutoTest_CheckMagneticFieldResult = result;
        }
    }
}
