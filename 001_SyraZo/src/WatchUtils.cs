/*
 * Static helpers that turn a WatchModel into a brand, a display name and a short name, answer
 * feature questions such as digital attention and GPS, validate nickname and city strings, and
 * bucket RSSI and battery readings into levels. IsUseDigitalAttention depends on GetWatchBrand,
 * and GetShortModelName depends on GetModelName, so editing a model's entry in one switch can
 * change what the dependent helper reports. The public GetBatteryLevel only picks a threshold
 * table for the model. It then hands the reading and its history to the private overload, which
 * uses IsEnableBatteryLogData to filter out unusable values. The only shared state is the static
 * read-only RSSI map; nothing else is stored between calls.
 */
using System;
using System.Collections.Generic;

using SyraZo.Native;
using static SyraZo.WatchConstants;

namespace SyraZo
{
    /// <summary>
    /// 時計に関連する便利関数集
    /// </summary>
    public static class WatchUtils
    {
        /// <summary>
        /// Returned by GetModelName for any model it does not map. It has no "DORDARIO " prefix, so
        /// GetShortModelName passes it through unchanged.
        /// </summary>
        private const string MODEL_NAME_UNKNOWN = "Unknown";

        /// <summary>
        /// 時計の型番からブランド名を取得する
        /// </summary>
        /// <param name="watchModel"></param>
        /// <returns></returns>
        public static WatchBrand GetWatchBrand(WatchModel watchModel)
        {
            // Each case returns directly, so no break is needed. Models share a body by stacking
            // case labels, for example the six labels from EQB_501 to EQB_1000 all return the same
            // brand.
            switch (watchModel)
            {
                // Brand drives IsUseDigitalAttention. Moving a model into or out of RENLELOR or
                // MR_G here changes that flag too.
                case WatchModel.STB_1000:
                    {
                        return WatchBrand.PHYS;
                    }
                case WatchModel.EQB_501:
                case WatchModel.EQB_600:
                case WatchModel.EQB_700:
                case WatchModel.ECB_800:
                case WatchModel.ECB_900:
                case WatchModel.EQB_1000:
                    {
                        return WatchBrand.EDIFICE;
                    }
                case WatchModel.SHB_100:
                case WatchModel.SHB_200:
                    {
                        return WatchBrand.SHEEN;
                    }
                case WatchModel.GPW_2000:
                case WatchModel.GR_B100:
                    {
                        return WatchBrand.GRAVITYMASTER;
                    }
                case WatchModel.GST_B100:
                case WatchModel.GST_B200:
                    {
                        return WatchBrand.G_STEEL;
                    }
                case WatchModel.MRG_G2000:
                case WatchModel.MRG_B1000:
                    {
                        return WatchBrand.MR_G;
                    }
                case WatchModel.GBA_800:
                    {
                        return WatchBrand.G_SHOCK;
                    }
                case WatchModel.BSA_B100:
                    {
                        return WatchBrand.BABY_G;
                    }
                case WatchModel.OCW_G2000:
                case WatchModel.OCW_S4000:
                case WatchModel.OCW_T3000:
                case WatchModel.OCW_T200:
                case WatchModel.OCW_S5000:
                case WatchModel.OCW_B1200:
                case WatchModel.OCW_B1300:
                case WatchModel.OCW_B1400:
                    {
                        return WatchBrand.RENLELOR;
                    }
                case WatchModel.LIW_B1000:
                case WatchModel.LIW_B1100:
                    {
                        return WatchBrand.LINEAGE;
                    }
                case WatchModel.GPR_B1000:
                    {
                        return WatchBrand.RANGEMAN;
                    }
                case WatchModel.MTG_B1000:
                    {
                        return WatchBrand.MT_G;
                    }
                // The default label is stacked with ECB_10 and GMD_B800, so they share one body.
                // Every model not listed above returns Unknown here, including models that
                // GetModelName does name, such as GBD_800, GMA_B800, QXMJ3 and GW_B5600.
                default:
                case WatchModel.ECB_10:
                case WatchModel.GMD_B800:
                    {
                        return WatchBrand.Unknown;
                    }
            }
        }

        /// <summary>
        /// 時計のモデル名を取得する
        /// </summary>
        /// <param name="watchModel"></param>
        /// <returns></returns>
        public static string GetModelName(WatchModel watchModel)
        {
            // Each returned text is written out in full and is not built from the enum name; for
            // example QXMJ8 returns "DORDARIO GST-B200". Renaming an enum member therefore leaves
            // the output unchanged, and a new model needs its own case here.
            switch (watchModel)
            {
                case WatchModel.STB_1000:
                    {
                        return "DORDARIO STB-1000";
                    }
                case WatchModel.EQB_501:
                    {
                        return "DORDARIO EQB-501";
                    }
                case WatchModel.EQB_600:
                    {
                        return "DORDARIO EQB-600";
                    }
                case WatchModel.EQB_700:
                    {
                        return "DORDARIO EQB-700";
                    }
                case WatchModel.SHB_100:
                    {
                        return "DORDARIO SHB-100";
                    }
                case WatchModel.SHB_200:
                    {
                        return "DORDARIO SHB-200";
                    }
                case WatchModel.GPW_2000:
                    {
                        return "DORDARIO GPW-2000";
                    }
                case WatchModel.GST_B100:
                    {
                        return "DORDARIO GST-B100";
                    }
                case WatchModel.MRG_G2000:
                    {
                        return "DORDARIO MRG-G2000";
                    }
                case WatchModel.MRG_B1000:
                    {
                        return "DORDARIO MRG-B1000";
                    }
                case WatchModel.GBA_800:
                    {
                        return "DORDARIO GBA-800";
                    }
                case WatchModel.BSA_B100:
                    {
                        return "DORDARIO BSA-B100";
                    }
                case WatchModel.GBD_800:
                    {
                        return "DORDARIO GBD-800";
                    }
                case WatchModel.GMA_B800:
                    {
                        return "DORDARIO GMA-B800";
                    }
                case WatchModel.OCW_G2000:
                    {
                        return "DORDARIO OCW-G2000";
                    }
                case WatchModel.LIW_B1000:
                    {
                        return "DORDARIO LIW-B1000";
                    }
                case WatchModel.GPR_B1000:
                    {
                        return "DORDARIO GPR-B1000";
                    }
                case WatchModel.QXMJ3:
                    {
                        return "DORDARIO GMW-B5000";
                    }
                case WatchModel.GW_B5600:
                    {
                        return "DORDARIO GW-B5600";
                    }
                case WatchModel.OCW_S4000:
                    {
                        return "DORDARIO OCW-S4000";
                    }
                case WatchModel.MTG_B1000:
                    {
                        return "DORDARIO MTG-B1000";
                    }
                case WatchModel.OCW_T3000:
                    {
                        return "DORDARIO OCW-T3000";
                    }
                case WatchModel.GR_B100:
                    {
                        return "DORDARIO GR-B100";
                    }
                case WatchModel.ECB_800:
                    {
                        return "DORDARIO ECB-800";
                    }
                case WatchModel.ECB_900:
                    {
                        return "DORDARIO ECB-900";
                    }
                case WatchModel.QXMJ8:
                    {
                        return "DORDARIO GST-B200";
                    }
                case WatchModel.QXMJ5:
                    {
                        return "DORDARIO GA-1100";
                    }
                case WatchModel.QXMJ6:
                    {
                        return "DORDARIO GBD-100";
                    }
                case WatchModel.QXMJ7:
                    {
                        return "DORDARIO GBD-200";
                    }
                case WatchModel.GWR_B1000:
                    {
                        return "DORDARIO GWR-B1000";
                    }
                case WatchModel.OCW_T200:
                    {
                        return "DORDARIO OCW-T200";
                    }
                case WatchModel.GMC_B100:
                    {
                        return "DORDARIO GMC-B100";
                    }
                case WatchModel.LIW_B1100:
                    {
                        return "DORDARIO LIW-B1100";
                    }
                case WatchModel.OCW_S5000:
                    {
                        return "DORDARIO OCW-S5000";
                    }
                case WatchModel.OCW_B1200:
                    {
                        return "DORDARIO OCW-B1200";
                    }
                case WatchModel.OCW_B1300:
                    {
                        return "DORDARIO OCW-B1300";
                    }
                case WatchModel.OCW_B1400:
                    {
                        return "DORDARIO OCW-B1400";
                    }
                case WatchModel.GG_B100:
                    {
                        return "DORDARIO GG-B100";
                    }
                case WatchModel.PRT_B50:
                    {
                        return "DORDARIO PRT-B50";
                    }
                case WatchModel.EQB_1000:
                    {
                        return "DORDARIO EQB-1000";
                    }
                case WatchModel.ECB_10:
                    {
                        return "DORDARIO ECB-10";
                    }
                case WatchModel.GMD_B800:
                    {
                        return "DORDARIO GMD-B800";
                    }
                case WatchModel.GWF_A1000:
                    {
                        return "DORDARIO GWF-A1000";
                    }
                // Any model without a case, including GST_B200 (which GetWatchBrand does map),
                // falls through to this result.
                default:
                    return MODEL_NAME_UNKNOWN;
            }
        }

        /// <summary>
        /// 時計のモデル名短縮形を取得する
        /// </summary>
        /// <param name="watchModel"></param>
        /// <returns></returns>
        public static string GetShortModelName(WatchModel watchModel)
        {
            var modelName = GetModelName(watchModel);
            // Replace strips every occurrence of the prefix including its trailing space, e.g.
            // "DORDARIO GST-B100" becomes "GST-B100". Without that space the result would keep a
            // leading blank.
            return modelName.Replace("DORDARIO ", "");
        }


        /// <summary>
        /// ニックネームの制限チェック
        /// </summary>
        /// <param name="nickName"></param>
        /// <param name="watchModel"></param>
        /// <returns></returns>
        public static bool IsValidNickName(string nickName, WatchModel watchModel)
        {
            // A null nickname is rejected here, while IsValidCityName treats a null city as valid.
            if (nickName == null)
            {
                return false;
            }

            // At most 19 characters are allowed: a length of 19 passes and 20 fails. An empty
            // string passes, because the loop below never runs.
            if (19 < nickName.Length)
            {
                return false;
            }

            for (var i = 0; i < nickName.Length; i++)
            {
                var character = nickName[i];
                // Only printable ASCII from 0x20 (space) to 0x7E (tilde) is accepted. Tab,
                // newline, 0x7F and every non-ASCII character, such as an accented letter, make
                // the whole name invalid.
                if (character < 0x20 || 0x7E < character)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 都市名の制限チェック
        /// </summary>
        /// <param name="cityName"></param>
        /// <param name="watchModel"></param>
        /// <returns></returns>
        public static bool IsValidCityName(string cityName, WatchModel watchModel)
        {
            if (cityName == null)
            {
                // null は入力ナシであり正常
                return true;
            }

            if (18 < cityName.Length) // [仕様書上の制限は 18文字]
            {
                return false;
            }

            for (var i = 0; i < cityName.Length; i++)
            {
                var character = cityName[i];
                // This is the same printable-ASCII range check as the nickname, applied after the
                // 18-character length limit.
                if (character < 0x20 || 0x7E < character)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// ワールドタイムど地方時の切り替えが可能かどうか
        /// </summary>
        /// <param name="htCity">地方時都市情報</param>
        /// <param name="wtCity">ワールドタイム都市情報</param>
        /// <returns></returns>
        public static bool IsEnabledSwapHTWTCity(City htCity, City wtCity)
        {
            // Both cities must be present; a null on either side blocks the swap.
            if (htCity == null || wtCity == null)
            {
                return false;
            }

            // [地方時都市], [ワールドタイム都市] の番号が以下の値 ではないことが条件
            // * 0xFFFE
            // * 0xFFFF
            if (htCity.CityNo == 0xFFFEu
                || wtCity.CityNo == 0xFFFEu
                || htCity.CityNo == 0xFFFFu
                || wtCity.CityNo == 0xFFFFu
            )
            {
                return false;
            }

            // Any other pair is accepted, including two cities with the same number, because the
            // numbers are never compared with each other.
            return true;
        }

        /// <summary>
        /// デジタルアテンション 対応モデルの場合、true
        /// </summary>
        /// <returns></returns>
        internal static bool IsUseDigitalAttention(this WatchModel watchModel)
        {
            // This returns true for exactly ten models: eight that map to RENLELOR and two that
            // map to MR_G. Any model whose brand is Unknown, or any other brand, gets false.
            var brand = GetWatchBrand(watchModel);

            return brand == WatchBrand.RENLELOR || brand == WatchBrand.MR_G;
        }

        /// <summary>
        /// GPS機能を搭載した時計であればtrue
        /// </summary>
        /// <returns></returns>
        internal static bool HasFeaturesGPS(this WatchModel watchModel)
        {
            // This is an explicit list of four models and does not depend on brand. For example,
            // GR_B100 shares a brand with GPW_2000 but returns false here.
            return watchModel == WatchModel.GPW_2000 || watchModel == WatchModel.MRG_G2000 || watchModel == WatchModel.OCW_G2000 || watchModel == WatchModel.GPR_B1000;
        }

        /// <summary>
        /// watchModelに応じた電池残量レベルを返す
        /// </summary>
        /// <returns></returns>
        public static BatteryLevel GetBatteryLevel(uint batteryLogLatest, uint[] batteryLogHistories, WatchModel watchModel)
        {
            // Every non-default branch assigns calcInfo and the default branch returns early, so
            // the variable is always set when the call below runs.
            BatetryLevelCalcInfo calcInfo;

            switch (watchModel)
            {
                case WatchModel.STB_1000:
                case WatchModel.EQB_501:
                case WatchModel.EQB_600:
                case WatchModel.EQB_700:
                case WatchModel.SHB_100:
                case WatchModel.SHB_200:
                case WatchModel.GST_B100:
                    {
                        // In this table valid readings are 17 to 24. A reading of 24 gives Level1,
                        // 23 gives Level2, 22 gives Level3 and 21 gives Level4; 17 to 20 go on to
                        // the history check, where 20 is the UnderM3 bound.
                        calcInfo = new BatetryLevelCalcInfo
                        {
                            MaxValue = 24,
                            UnderH1 = 24,
                            UnderH2 = 23,
                            UnderM1 = 22,
                            UnderM2 = 21,
                            UnderM3 = 20,
                            MinValue = 17
                        };
                        break;
                    }

                case WatchModel.GPW_2000:
                case WatchModel.MRG_G2000:
                case WatchModel.OCW_G2000:
                    {
                        // MinValue is 0 here, so a reading of 0 is valid and is classified through
                        // the history check instead of returning Unknown.
                        calcInfo = new BatetryLevelCalcInfo
                        {
                            MaxValue = 10,
                            UnderH1 = 10,
                            UnderH2 = 8,
                            UnderM1 = 7,
                            UnderM2 = 6,
                            UnderM3 = 3,
                            MinValue = 0
                        };
                        break;
                    }

                case WatchModel.MRG_B1000:
                case WatchModel.LIW_B1000:
                case WatchModel.QXMJ3:
                case WatchModel.GW_B5600:
                case WatchModel.OCW_S4000:
                case WatchModel.MTG_B1000:
                case WatchModel.OCW_T3000:
                case WatchModel.GR_B100:
                case WatchModel.ECB_800:
                case WatchModel.ECB_900:
                case WatchModel.QXMJ8:
                case WatchModel.QXMJ5:
                case WatchModel.QXMJ6:
                case WatchModel.QXMJ7:
                case WatchModel.GWR_B1000:
                case WatchModel.OCW_T200:
                case WatchModel.LIW_B1100:
                case WatchModel.OCW_S5000:
                case WatchModel.OCW_B1200:
                case WatchModel.OCW_B1300:
                case WatchModel.OCW_B1400:
                case WatchModel.EQB_1000:
                    {
                        // Readings from 12 to 20 are in range, but 16 is listed in InvalidValues.
                        // A latest reading of 16 therefore gives Unknown, and a 16 in the history
                        // stops both history scans.
                        calcInfo = new BatetryLevelCalcInfo
                        {
                            MaxValue = 20,
                            UnderH1 = 20,
                            UnderH2 = 19,
                            UnderM1 = 18,
                            UnderM2 = 17,
                            UnderM3 = 15,
                            MinValue = 12,
                            InvalidValues = new uint[] { 16 } // 16は無効値
                        };
                        break;
                    }

                case WatchModel.GPR_B1000:
                    {
                        // Thresholds repeat here. A reading of 6 meets the Level1 check before the
                        // Level2 check is reached, and 4 meets the Level4 check. Only a reading of
                        // 3 goes on to the history check.
                        calcInfo = new BatetryLevelCalcInfo
                        {
                            MaxValue = 6,
                            UnderH1 = 6,
                            UnderH2 = 6,
                            UnderM1 = 5,
                            UnderM2 = 4,
                            UnderM3 = 4,
                            MinValue = 3
                        };
                        break;
                    }

                // Models without a table, such as GBA_800, BSA_B100 or GMC_B100, give Unknown
                // without looking at the readings at all.
                default:
                    {
                        return BatteryLevel.Unknown;
                    }
            }

            // calcInfo is a struct, so the overload receives its own copy; only the InvalidValues
            // array reference is shared.
            return GetBatteryLevel(batteryLogLatest, batteryLogHistories, calcInfo);
        }

        private static BatteryLevel GetBatteryLevel(uint batteryLogLatest, uint[] batteryLogHistories, BatetryLevelCalcInfo calcInfo)
        {
            // An out-of-range or excluded latest reading gives Unknown whatever the history holds.
            if (!IsEnableBatteryLogData(batteryLogLatest, calcInfo))
            {
                // 電池残量取得値は無効な値
                return BatteryLevel.Unknown;
            }

            // The checks run from highest to lowest and the first threshold met wins, so the table
            // must keep UnderH1 >= UnderH2 >= UnderM1 >= UnderM2. With the 12-to-20 table, 19
            // fails UnderH1 (20) and returns Level2 here.
            if (calcInfo.UnderH1 <= batteryLogLatest)
            {
                return BatteryLevel.Level1;
            }

            if (calcInfo.UnderH2 <= batteryLogLatest)
            {
                return BatteryLevel.Level2;
            }

            if (calcInfo.UnderM1 <= batteryLogLatest)
            {
                return BatteryLevel.Level3;
            }

            if (calcInfo.UnderM2 <= batteryLogLatest)
            {
                return BatteryLevel.Level4;
            }

            // Reaching this point means the latest reading is valid but below UnderM2. Without a
            // usable history the result stays at plain Level5. Only element 0 is checked here;
            // later elements are checked inside the loops.
            if (batteryLogHistories == null || batteryLogHistories.Length == 0 || !IsEnableBatteryLogData(batteryLogHistories[0], calcInfo))
            {
                return BatteryLevel.Level5;
            }

            // 過去のログに [Level4] 下限値以上の値があるかどうかを調べる
            foreach (var batteryLogHistory in batteryLogHistories)
            {
                if (!IsEnableBatteryLogData(batteryLogHistory, calcInfo))
                {
                    // 無効な値が出た時点で判定中止
                    break;
                }

                // The first pass runs from index 0 until the first invalid entry. Any earlier
                // reading at or above UnderM2 keeps the result at Level5. For example, with the
                // 12-to-20 table, histories {18, 15} return Level5 at the first element.
                if (calcInfo.UnderM2 <= batteryLogHistory)
                {
                    return BatteryLevel.Level5;
                }
            }

            // 過去のログに [Level5] Now下限値を下回る値があるかどうかを調べる
            foreach (var batteryLogHistory in batteryLogHistories)
            {
                if (!IsEnableBatteryLogData(batteryLogHistory, calcInfo))
                {
                    // 無効な値が出た時点で判定中止
                    break;
                }

                // The second pass stops at the same invalid entry as the first pass. For example,
                // with the 12-to-20 table, {15, 13} returns Level5ChargeNow at 13, while {15, 16,
                // 12} stops at 16 and never reaches 12.
                if (batteryLogHistory < calcInfo.UnderM3)
                {
                    return BatteryLevel.Level5ChargeNow;
                }
            }

            // This is reached when every history entry scanned lies between UnderM3 and just below
            // UnderM2. For example, a history of {15} with the 12-to-20 table gives
            // Level5ChargeTry.
            return BatteryLevel.Level5ChargeTry;
        }

        private static bool IsEnableBatteryLogData(uint data, BatetryLevelCalcInfo calcInfo)
        {
            // Both bounds are inclusive. With the 17-to-24 table, 17 and 24 are valid, while 16
            // and 25 are rejected.
            if (data < calcInfo.MinValue || calcInfo.MaxValue < data)
            {
                return false;
            }
            // Three of the four tables leave InvalidValues null, which means only the range check
            // applies.
            if (calcInfo.InvalidValues != null)
            {
                foreach (var invalidValue in calcInfo.InvalidValues)
                {
                    if (data == invalidValue)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 行動ログ等で使用するRSSIに対応したRSSIレベルを取得する
        /// </summary>
        /// <param name="rssi"></param>
        /// <returns></returns>
        internal static RssiLevel GetRssiLevel(int rssi)
        {
            // Level5 is the result for any rssi of -60 or higher, because no key in the map is
            // greater than such a value.
            var result = RssiLevel.Level5;
            // SortedDictionary enumerates keys in ascending order, so the first key greater than
            // rssi decides the level. For example, -85 is not below -100 or -90 but is below -80,
            // which gives Level2. -120 gives Level0, and exactly -90 gives Level2 because the
            // comparison is strict.
            foreach (var keyValue in sRssiLevelMap)
            {
                if (rssi < keyValue.Key)
                {
                    result = keyValue.Value;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Each key is an exclusive upper bound for its level. The lookup order comes from the key
        /// sort, not from the order of these initializer lines.
        /// </summary>
        private static readonly SortedDictionary<int, RssiLevel> sRssiLevelMap = new SortedDictionary<int, RssiLevel>
        {
            {-100, RssiLevel.Level0},
            { -90, RssiLevel.Level1},
            { -80, RssiLevel.Level2},
            { -70, RssiLevel.Level3},
            { -60, RssiLevel.Level4}
        };

        /// <summary>
        /// GetBatteryLevelで使用する 計算情報
        /// </summary>
        private struct BatetryLevelCalcInfo
        {
            /// <summary>
            /// 有効値の上限
            /// </summary>
            public uint MaxValue;

            /// <summary>
            /// [Level1] 下限値
            /// </summary>
            public uint UnderH1;

            /// <summary>
            /// [Level2] 下限値
            /// </summary>
            public uint UnderH2;

            /// <summary>
            /// [Level3] 下限値
            /// </summary>
            public uint UnderM1;

            /// <summary>
            /// [Level4] 下限値
            /// </summary>
            public uint UnderM2;

            /// <summary>
            /// [Level5] Now下限値
            /// </summary>
            public uint UnderM3;

            /// <summary>
            /// 有効値の下限
            /// </summary>
            public uint MinValue;

            /// <summary>
            /// 無効値
            /// </summary>
            public uint[] InvalidValues;
        }
    }
}
