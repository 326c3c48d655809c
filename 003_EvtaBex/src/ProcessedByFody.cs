// The content of this file is generated during the build process by Fody.

class ProcessedByFody
{
    /// <summary>
    /// Build metadata for Fody and the Realm weaver; nothing here is read at run time.
    /// </summary>
    internal const string FodyVersion = "3.0.3.0";
    internal const string RealmWeaver = "3.4.0.0";
}
