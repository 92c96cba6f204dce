/*
 * Keeps one Database per record type. It is created on first request, loaded from its resource or
 * from given JSON, and bound on every request. The shared serializer settings write "$type" only
 * where the stored class differs from the declared one. The custom binder resolves such names
 * inside the game's assembly.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Beldera.JSONBase
{
    // The tables, one per record type, loaded once from Resources/JSONBase. Polymorphic members
    // (Gesture.conditions, GestureCondition.rules, Challenge.Type) name their class in "$type",
    // by its full name or its short one.
    public static class JSONBaseManager
    {
        public const string folder = "JSONBase/";

        /// <summary>
        /// Auto writes "$type" only where the runtime class differs from the member's declared
        /// type.
        /// </summary>
        public static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            SerializationBinder = new GameTypeBinder()
        };

        static readonly Dictionary<System.Type, IDatabase> databases = new Dictionary<System.Type, IDatabase>();

        public static Database<T> getDatabase<T>() where T : Storable, new()
        {
            return getDatabase<T>(typeof(T).Name, null);
        }
        // source, when given, is the table's JSON, read instead of the resource.
        public static Database<T> getDatabase<T>(string name, string source) where T : Storable, new()
        {
            IDatabase found;
            Database<T> db;
            // The lock covers only lookup and creation; loading from source and Bind run outside
            // it.
            lock (databases)
            {
                if (databases.TryGetValue(typeof(T), out found))
                {
                    db = (Database<T>)found;
                }
                else
                {
                    db = new Database<T>(name);
                    databases.Add(typeof(T), db);
                    // The resource is read only when the table is first created without a source.
                    if (source == null) db.load();
                }
            }
            // Given JSON is loaded on every call, even into a table that already exists.
            if (source != null) db.load(source);
            // Bind runs on every request, not only after the first load.
            db.Bind();
            return db;
        }

        class GameTypeBinder : DefaultSerializationBinder
        {
            readonly Dictionary<string, System.Type> byName = new Dictionary<string, System.Type>();

            public override System.Type BindToType(string assemblyName, string typeName)
            {
                // Assembly-qualified names go to the default binder unchanged.
                if (assemblyName != null) return base.BindToType(assemblyName, typeName);
                lock (byName)
                {
                    System.Type type;
                    if (!byName.TryGetValue(typeName, out type))
                    {
                        var types = typeof(Storable).Assembly.GetTypes();
                        // A full-name match wins; otherwise the first type with that short name in
                        // Storable's assembly is used.
                        type = types.FirstOrDefault(t => t.FullName == typeName) ?? types.FirstOrDefault(t => t.Name == typeName);
                        if (type == null) throw new JsonSerializationException("Unknown type " + typeName);
                        // Only resolved names are cached, so an unknown name throws again each
                        // time it appears.
                        byName.Add(typeName, type);
                    }
                    return type;
                }
            }
        }
    }
}
