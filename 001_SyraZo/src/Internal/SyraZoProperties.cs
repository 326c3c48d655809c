/*
 * Per-watch settings are kept in a local Realm database, one WatchRealmObject per identifier. Each
 * public setter turns its argument into a storable form where needed (comma-joined text, DateTime
 * binary longs, bit flags) and hands a lambda to UpdateWatchObject. UpdateWatchObject opens a
 * fresh Realm, fetches or creates the record through GetWatchObject and applies the lambda inside
 * a write transaction. Getters open their own Realm, fetch or create the record the same way, and
 * map unset zero or null fields to defaults before the instance is disposed.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Realms;

namespace SyraZo.Internal
{
    internal static class SyraZoProperties
    {
        /// <summary>
        /// Both RealmInstance and DeleteAllData build their configuration from this file name, so
        /// they address the same database.
        /// </summary>
        private const string DBName = "SyraZo.db";

        /// <summary>
        /// 強い通知が一度でも完了した状態
        /// </summary>
        internal const int DigitalAttentionAlgorithmFlagA = 1;

        /// <summary>
        /// 弱い通知が一度でも完了した状態
        /// </summary>
        internal const int DigitalAttentionAlgorithmFlagB = 2;

        /// <summary>
        /// HT秒針が指定されている
        /// </summary>
        private const int DigitalAttentionHandHtSecondFlag = 1;

        /// <summary>
        /// HT分針が指定されている
        /// </summary>
        private const int DigitalAttentionHandHtMinuteFlag = 2;

        /// <summary>
        /// HT時針が指定されている
        /// </summary>
        private const int DigitalAttentionHandHtHour12Flag = 4;

        /// <summary>
        /// 都市履歴でのお気に入りマーク
        /// </summary>
        private const string FavoriteMark = "*";

        /// <summary>
        /// 都市履歴保存時の区切り文字
        /// </summary>
        private const char ListSeparator = ',';

        /// <summary>
        /// Each access opens a new Realm instance, which is why every caller wraps it in a using
        /// block. SchemaVersion tells Realm the current model version; opening a file stored with
        /// an older version invokes DoMigration.
        /// </summary>
        private static Realm RealmInstance =>
            Realm.GetInstance(new RealmConfiguration(DBName)
            {
                MigrationCallback = DoMigration,
                SchemaVersion = 14
            });

        /// <summary>
        /// It only logs the old version and changes no stored data.
        /// </summary>
        private static void DoMigration(Migration migration, ulong oldSchemaVersion)
        {
            Log.Debug(string.Empty, $"SyraZoProperties.DoMigration(oldSchemaVersion={oldSchemaVersion})");
        }

        /// <summary>
        /// It removes the whole database file, so the data of every watch is lost, not just one
        /// identifier.
        /// </summary>
        public static void DeleteAllData()
        {
            Log.Debug(Library.TAG, "SyraZoProperties.DeleteAllData()");

            Realm.DeleteRealm(new RealmConfiguration(DBName));
        }

        /// <summary>
        /// Takes the first record with a matching identifier. If there is none, it inserts one in
        /// its own committed write, so even the getters create a record as a side effect. Add with
        /// update set to false inserts rather than upserts. The returned object belongs to the
        /// realm passed in and is only usable while that realm is open.
        /// </summary>
        private static WatchRealmObject GetWatchObject(Realm realm, string identifier)
        {
            var watch = realm.All<WatchRealmObject>().Where(s => s.Identifier == identifier).FirstOrDefault();
            if (watch == null)
            {
                watch = new WatchRealmObject
                {
                    Identifier = identifier
                };
                realm.Write(() =>
                {
                    realm.Add(watch, false);
                });
            }
            return watch;
        }

        /// <summary>
        /// The action runs inside a second write transaction, after any insert GetWatchObject made,
        /// because Realm accepts property assignments only inside Write.
        /// </summary>
        private static void UpdateWatchObject(string identifier, Action<WatchRealmObject> action)
        {
            using (var realm = RealmInstance)
            {
                var watch = GetWatchObject(realm, identifier);
                realm.Write(() =>
                {
                    action(watch);
                });
            }
        }

        /// <summary>
        /// Every record with this identifier is removed, including duplicates; with no match
        /// nothing happens. It does not call GetWatchObject, so no record is created here.
        /// </summary>
        public static void DeleteWatchData(string identifier)
        {
            using (var realm = RealmInstance)
            {
                var objects =
                    realm.All<WatchRealmObject>().Where(s => s.Identifier == identifier);

                realm.Write(() =>
                    {
                        foreach (var obj in objects)
                        {
                            realm.Remove(obj);
                        }
                    });
            }
        }

        /// <summary>
        /// Entries are saved in list order. For example, city 5 unmarked and city 12 marked as
        /// favorite become "5,12*".
        /// </summary>
        public static void SetWatchWTCityHistories(string identifier, List<CityHistory> cityHitories)
        {
            var list = new List<string>();
            foreach (var n in cityHitories)
            {
                list.Add(n.Favorite ? $"{n.CityNo}{FavoriteMark}" : $"{n.CityNo}");
            }
            // An empty list is stored as an empty string, not null, so a later read returns an
            // empty list instead of the defaults.
            var value = string.Join(ListSeparator.ToString(), list);
            UpdateWatchObject(identifier, (WatchRealmObject obj ) =>
            {
                obj.WTCityHistories = value;
            });
        }

        public static List<CityHistory> GetWatchWTCityHistories(string identifier)
        {
            using (var realm = RealmInstance)
            {
                var list = new List<CityHistory>();
                var watch = GetWatchObject(realm, identifier);
                // Null means the histories were never saved, so six fixed non-favorite entries are
                // returned. An empty string takes the else branch instead.
                if (watch.WTCityHistories == null)
                {
                    list.Add(new CityHistory { CityNo = 202, Favorite = false });
                    list.Add(new CityHistory { CityNo = 160, Favorite = false });
                    list.Add(new CityHistory { CityNo = 220, Favorite = false });
                    list.Add(new CityHistory { CityNo = 122, Favorite = false });
                    list.Add(new CityHistory { CityNo = 281, Favorite = false });
                    list.Add(new CityHistory { CityNo = 241, Favorite = false });
                }
                else
                {
                    // RemoveEmptyEntries drops blank pieces, such as the empty text between two
                    // adjacent separators.
                    var stringArr = watch.WTCityHistories.Split(new[] { ListSeparator }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var n in stringArr)
                    {
                        // For "12*", Replace leaves "12", giving CityNo 12, and EndsWith sets
                        // Favorite to true. Text that is not a plain unsigned number makes
                        // uint.Parse throw.
                        var city = new CityHistory
                        {
                            CityNo = uint.Parse(n.Replace(FavoriteMark, "")),
                            Favorite = n.EndsWith(FavoriteMark)
                        };
                        list.Add(city);
                    }
                }
                return list;
            }
        }

        public static void SetWatchNotifyTimeBatteryChargeTry(string identifier, DateTime time)
        {
            UpdateWatchObject(identifier, (WatchRealmObject obj) =>
            {
                // ToBinary keeps the DateTime's Kind along with its ticks, so FromBinary in the
                // getter restores it as local or UTC time.
                obj.NotifyTimeBatteryChargeTry = time.ToBinary();
            });
        }

        public static DateTime GetWatchNotifyTimeBatteryChargeTry(string identifier)
        {
            using (var realm = RealmInstance)
            {
                var watch = GetWatchObject(realm, identifier);
                // A long field never written reads as 0, which is mapped to DateTime.MinValue
                // instead of being decoded.
                return (watch.NotifyTimeBatteryChargeTry == 0) ? DateTime.MinValue : DateTime.FromBinary(watch.NotifyTimeBatteryChargeTry);
            }
        }

        public static void SetWatchNotifyTimeBatteryChargeNow(string identifier, DateTime time)
        {
            UpdateWatchObject(identifier, (WatchRealmObject obj) =>
            {
                obj.NotifyTimeBatteryChargeNow = time.ToBinary();
            });
        }

        public static DateTime GetWatchNotifyTimeBatteryChargeNow(string identifier)
        {
            using (var realm = RealmInstance)
            {
                var watch = GetWatchObject(realm, identifier);
                // Same rule as above: a stored 0 means never set and yields DateTime.MinValue.
                return (watch.NotifyTimeBatteryChargeNow == 0) ? DateTime.MinValue : DateTime.FromBinary(watch.NotifyTimeBatteryChargeNow);
            }
        }

        public static void SetWatchDigitalAttentionAlgorithm1Flag(string identifier, int flag)
        {
            UpdateWatchObject(identifier, (WatchRealmObject obj) =>
            {
                obj.DigitalAttentionAlgorithm1Flag = flag;
            });
        }

        public static int GetWatchDigitalAttentionAlgorithm1Flag(string identifier)
        {
            using (var realm = RealmInstance)
            {
                var watch = GetWatchObject(realm, identifier);
                // An unset 0 is reported as DigitalAttentionAlgorithmFlagA, so storing 0 through
                // the setter also reads back as 1.
                return (watch.DigitalAttentionAlgorithm1Flag == 0) ? DigitalAttentionAlgorithmFlagA : watch.DigitalAttentionAlgorithm1Flag;
            }
        }

        public static void SetWatchDigitalAttentionAlgorithm1JudgeDate(string identifier, DateTime time)
        {
            UpdateWatchObject(identifier, (WatchRealmObject obj) =>
            {
                obj.DigitalAttentionAlgorithm1JudgeDate = time.ToBinary();
            });
        }

        public static DateTime GetWatchDigitalAttentionAlgorithm1JudgeDate(string identifier)
        {
            using (var realm = RealmInstance)
            {
                var watch = GetWatchObject(realm, identifier);
                // A stored 0 means no judge date yet and yields DateTime.MinValue.
                return (watch.DigitalAttentionAlgorithm1JudgeDate == 0) ? DateTime.MinValue : DateTime.FromBinary(watch.DigitalAttentionAlgorithm1JudgeDate);
            }
        }

        public static void SetWatchDigitalAttentionForceUnderBatteryLevel5(string identifier, bool forceUnder)
        {
            UpdateWatchObject(identifier, (WatchRealmObject obj) =>
            {
                obj.DigitalAttentionForceUnderBatteryLevel5 = forceUnder;
            });
        }

        public static bool GetWatchDigitalAttentionForceUnderBatteryLevel5(string identifier)
        {
            using (var realm = RealmInstance)
            {
                var watch = GetWatchObject(realm, identifier);
                // A record that has never been set reports false.
                return watch.DigitalAttentionForceUnderBatteryLevel5;
            }
        }

        public static void SetWatchDigitalAttentionAlgorithm2Flag(string identifier, int flag)
        {
            UpdateWatchObject(identifier, (WatchRealmObject obj) =>
            {
                obj.DigitalAttentionAlgorithm2Flag = flag;
            });
        }

        public static int GetWatchDigitalAttentionAlgorithm2Flag(string identifier)
        {
            using (var realm = RealmInstance)
            {
                var watch = GetWatchObject(realm, identifier);
                // It uses the same default as algorithm 1: 0 is reported as
                // DigitalAttentionAlgorithmFlagA.
                return (watch.DigitalAttentionAlgorithm2Flag == 0) ? DigitalAttentionAlgorithmFlagA : watch.DigitalAttentionAlgorithm2Flag;
            }
        }

        public static void SetWatchDigitalAttentionAlgorithm2JudgeDate(string identifier, DateTime time)
        {
            UpdateWatchObject(identifier, (WatchRealmObject obj) =>
            {
                obj.DigitalAttentionAlgorithm2JudgeDate = time.ToBinary();
            });
        }

        public static DateTime GetWatchDigitalAttentionAlgorithm2JudgeDate(string identifier)
        {
            using (var realm = RealmInstance)
            {
                var watch = GetWatchObject(realm, identifier);
                return (watch.DigitalAttentionAlgorithm2JudgeDate == 0) ? DateTime.MinValue : DateTime.FromBinary(watch.DigitalAttentionAlgorithm2JudgeDate);
            }
        }

        public static void SetWatchDigitalAttentionAlgorithm3Date(string identifier, int date)
        {
            UpdateWatchObject(identifier, (WatchRealmObject obj) =>
            {
                obj.DigitalAttentionAlgorithm3Date = date;
            });
        }

        public static int GetWatchDigitalAttentionAlgorithm3Date(string identifier)
        {
            using (var realm = RealmInstance)
            {
                var watch = GetWatchObject(realm, identifier);
                // The value is returned as stored, so 0 when it was never set.
                return watch.DigitalAttentionAlgorithm3Date;
            }
        }

        public static void SetWatchDigitalAttentionAlgorithm3Hands(string identifier, List<HandType> hands)
        {
            // Only the three home-time hands count; other hand types are ignored and duplicates
            // set the same bit. For example, HomeTimeSecond and HomeTimeHour12 give 1 | 4 = 5.
            int flag = 0;
            if (hands.Contains(HandType.HomeTimeSecond))
            {
                flag |= DigitalAttentionHandHtSecondFlag;
            }
            if (hands.Contains(HandType.HomeTimeMinute))
            {
                flag |= DigitalAttentionHandHtMinuteFlag;
            }
            if (hands.Contains(HandType.HomeTimeHour12))
            {
                flag |= DigitalAttentionHandHtHour12Flag;
            }

            UpdateWatchObject(identifier, (WatchRealmObject obj) =>
            {
                obj.DigitalAttentionAlgorithm3Hands = flag;
            });
        }

        public static List<HandType> GetWatchDigitalAttentionAlgorithm3Hands(string identifier)
        {
            using (var realm = RealmInstance)
            {
                var watch = GetWatchObject(realm, identifier);
                List<HandType> hands = new List<HandType>();
                var flag = watch.DigitalAttentionAlgorithm3Hands;
                // For a stored 5, bits 1 and 4 are set, giving HomeTimeSecond then HomeTimeHour12.
                // The list always follows the order second, minute, hour, whatever order was
                // saved, and a stored 0 gives an empty list.
                if ((flag & DigitalAttentionHandHtSecondFlag) != 0)
                {
                    hands.Add(HandType.HomeTimeSecond);
                }
                if ((flag & DigitalAttentionHandHtMinuteFlag) != 0)
                {
                    hands.Add(HandType.HomeTimeMinute);
                }
                if ((flag & DigitalAttentionHandHtHour12Flag) != 0)
                {
                    hands.Add(HandType.HomeTimeHour12);
                }
                return hands;
            }
        }
    }
}
