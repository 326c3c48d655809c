namespace Realms { public class RealmObject { } }
