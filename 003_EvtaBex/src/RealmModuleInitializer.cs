/// <summary>
/// Initialize registers the three AppSettings classes, RealmFlag, WatchInfo and DAHistory, as
/// Realm's default schema types.
/// </summary>
internal class RealmModuleInitializer
{
    public static void Initialize()
    {
        global::Realms.Schema.RealmSchema.AddDefaultTypes(new global::System.Type[]
        {
            typeof(global::EvtaBex.AppSettings.RealmFlag),
            typeof(global::EvtaBex.AppSettings.WatchInfo),
            typeof(global::EvtaBex.AppSettings.DAHistory)
        });
    }
}
