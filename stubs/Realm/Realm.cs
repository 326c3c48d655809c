// Replacement for the Realm database (Realms), written from its callers in 001 and 003:
// objects live in memory per database file and are saved to that file (JSON) after each write,
// so a later start of the program finds what an earlier one stored.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace Realms
{
    public class RealmObject
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IgnoredAttribute : Attribute
    {
    }

    public class Migration
    {
    }

    public class RealmConfiguration
    {
        public delegate void MigrationCallbackDelegate(Migration migration, ulong oldSchemaVersion);

        // The app's files folder; the host points it at its data folder.
        public static string DefaultDirectory { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        public RealmConfiguration(string optionalPath = null)
        {
            DatabasePath = Path.Combine(DefaultDirectory, optionalPath ?? "default.realm");
        }

        public string DatabasePath { get; }
        public ulong SchemaVersion { get; set; }
        public MigrationCallbackDelegate MigrationCallback { get; set; }
    }

    public class Realm : IDisposable
    {
        private class Store
        {
            public ulong SchemaVersion;
            public Dictionary<string, List<Dictionary<string, JsonElement>>> Saved = new Dictionary<string, List<Dictionary<string, JsonElement>>>();
            public Dictionary<Type, List<RealmObject>> Objects = new Dictionary<Type, List<RealmObject>>();
        }

        private static readonly Dictionary<string, Store> Stores = new Dictionary<string, Store>();
        private readonly RealmConfiguration mConfig;
        private readonly Store mStore;

        private Realm(RealmConfiguration config)
        {
            mConfig = config;
            lock (Stores)
            {
                if (!Stores.TryGetValue(config.DatabasePath, out mStore))
                {
                    mStore = Load(config.DatabasePath);
                    Stores[config.DatabasePath] = mStore;
                }
            }
            if (mStore.SchemaVersion < config.SchemaVersion)
            {
                if (File.Exists(config.DatabasePath))
                {
                    config.MigrationCallback?.Invoke(new Migration(), mStore.SchemaVersion);
                }
                mStore.SchemaVersion = config.SchemaVersion;
            }
        }

        public static Realm GetInstance(RealmConfiguration config) => new Realm(config);

        public static Realm GetInstance(string databasePath) => new Realm(new RealmConfiguration(databasePath));

        public static void DeleteRealm(RealmConfiguration configuration)
        {
            lock (Stores)
            {
                Stores.Remove(configuration.DatabasePath);
                File.Delete(configuration.DatabasePath);
            }
        }

        /// <summary>
        /// All returns a copy of the objects as they are at the call, unlike Realm, whose results
        /// are live and show later writes.
        /// </summary>
        public IQueryable<T> All<T>() where T : RealmObject => List(typeof(T)).Cast<T>().ToList().AsQueryable();

        public void Write(Action action)
        {
            lock (mStore)
            {
                // If action throws, Save is skipped but changes it already made stay in memory,
                // unlike Realm, which rolls the write back.
                action();
                Save();
            }
        }

        /// <summary>
        /// The update argument is ignored and an object counts as present only by reference, unlike
        /// Realm, which with update true replaces the object that has the same primary key and
        /// throws when Add is called outside a write.
        /// </summary>
        public T Add<T>(T obj, bool update = false) where T : RealmObject
        {
            var list = List(obj.GetType());
            if (!list.Contains(obj))
            {
                list.Add(obj);
            }
            return obj;
        }

        public void Remove(RealmObject obj) => List(obj.GetType()).Remove(obj);

        public void RemoveRange<T>(IQueryable<T> range) where T : RealmObject
        {
            foreach (var obj in range.ToList())
            {
                Remove(obj);
            }
        }

        /// <summary>
        /// Dispose does nothing here, unlike Realm, where it closes the instance.
        /// </summary>
        public void Dispose()
        {
        }

        private static IEnumerable<PropertyInfo> Stored(Type type) =>
            type.GetProperties().Where(p => p.CanRead && p.CanWrite && !p.IsDefined(typeof(IgnoredAttribute)));

        private List<RealmObject> List(Type type)
        {
            if (!mStore.Objects.TryGetValue(type, out var list))
            {
                list = new List<RealmObject>();
                if (mStore.Saved.TryGetValue(type.FullName, out var saved))
                {
                    foreach (var values in saved)
                    {
                        var obj = (RealmObject)Activator.CreateInstance(type, true);
                        foreach (var p in Stored(type).Where(p => values.ContainsKey(p.Name)))
                        {
                            p.SetValue(obj, values[p.Name].Deserialize(p.PropertyType));
                        }
                        list.Add(obj);
                    }
                }
                mStore.Objects[type] = list;
            }
            return list;
        }

        private static Store Load(string path)
        {
            var store = new Store();
            if (File.Exists(path))
            {
                var file = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path));
                store.SchemaVersion = file["SchemaVersion"].GetUInt64();
                store.Saved = file["Objects"].Deserialize<Dictionary<string, List<Dictionary<string, JsonElement>>>>();
            }
            return store;
        }

        private void Save()
        {
            foreach (var pair in mStore.Objects)
            {
                mStore.Saved[pair.Key.FullName] = pair.Value.Select(obj =>
                    Stored(pair.Key).ToDictionary(p => p.Name, p => JsonSerializer.SerializeToElement(p.GetValue(obj), p.PropertyType))).ToList();
            }
            Directory.CreateDirectory(Path.GetDirectoryName(mConfig.DatabasePath));
            File.WriteAllText(mConfig.DatabasePath, JsonSerializer.Serialize(new { mStore.SchemaVersion, Objects = mStore.Saved }));
        }
    }
}
