// Stand-in for the Realm object store: keeps the objects of every RealmObject type in one JSON
// file in the phone's data folder (the home folder of the phone process). Objects read back are
// the stored instances, so changes made inside a write are saved when it ends.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Realms
{
    public class RealmConfigurationBase
    {
        public string DatabasePath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "default.realm");
        public ulong SchemaVersion { get; set; }
    }

    public class RealmConfiguration : RealmConfigurationBase
    {
        /// <summary>
        /// SchemaVersion and ShouldDeleteIfMigrationNeeded are only held: GetInstance makes no
        /// schema check, where Realm throws or deletes the file when the schema has changed.
        /// </summary>
        public bool ShouldDeleteIfMigrationNeeded { get; set; }
    }

    public class RealmException : Exception
    {
        public RealmException(string message) : base(message) { }
    }

    public class Realm
    {
        static readonly Dictionary<string, Store> stores = new Dictionary<string, Store>();

        readonly Store store;

        Realm(RealmConfigurationBase config, Store store)
        {
            Config = config;
            this.store = store;
        }

        public RealmConfigurationBase Config { get; }

        public static Realm GetInstance(RealmConfigurationBase config)
        {
            lock (stores)
            {
                var path = Path.GetFullPath(config.DatabasePath);
                if (!stores.TryGetValue(path, out var store) || store.Changed())
                    stores[path] = store = new Store(path);
                return new Realm(config, store);
            }
        }

        public IQueryable<T> All<T>() where T : RealmObject
        {
            // Returns a snapshot of the stored instances as they are now, so objects added or
            // removed later don't show in it, unlike Realm's live results.
            lock (store) return store.Objects.OfType<T>().ToList().AsQueryable();
        }

        /// <summary>
        /// Add, Remove and RemoveRange work outside a write too, where Realm throws; they change
        /// only the objects in memory, which reach the file when a later write commits.
        /// </summary>
        public T Add<T>(T obj, bool update = false) where T : RealmObject
        {
            lock (store) return (T)store.Add(obj, update);
        }

        public void Remove(RealmObject obj)
        {
            lock (store) store.Objects.Remove(obj);
        }

        public void RemoveRange<T>(IQueryable<T> range) where T : RealmObject
        {
            lock (store) foreach (var obj in range.ToList()) store.Objects.Remove(obj);
        }

        public void Write(Action action)
        {
            using (var transaction = BeginWrite())
            {
                action();
                // If the action throws, Commit is skipped and Dispose does nothing, so changes
                // made before the throw stay in memory and are saved by the next commit, where
                // Realm rolls them back.
                transaction.Commit();
            }
        }

        public Task WriteAsync(Action<Realm> action)
        {
            // Runs the action at once on the calling thread and returns a finished task, where
            // Realm runs it on a background thread.
            Write(() => action(this));
            return Task.CompletedTask;
        }

        public Transaction BeginWrite() => new Transaction(store);

        internal class Store
        {
            static readonly JsonSerializerSettings settings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Objects,
                PreserveReferencesHandling = PreserveReferencesHandling.Objects,
                ContractResolver = new StoredPropertiesResolver(),
            };

            readonly string path;
            DateTime savedAt;

            public List<RealmObject> Objects = new List<RealmObject>();

            public Store(string path)
            {
                this.path = path;
                if (File.Exists(path))
                {
                    savedAt = File.GetLastWriteTimeUtc(path);
                    Objects = JsonConvert.DeserializeObject<List<RealmObject>>(File.ReadAllText(path), settings);
                }
            }

            /// <summary>True when another process wrote the file, or it was deleted, since this store read it.</summary>
            public bool Changed() => File.Exists(path) ? File.GetLastWriteTimeUtc(path) != savedAt : Objects.Count > 0;

            public void Save()
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // Written beside the file and moved over it, so a reader sees a whole earlier or later state.
                var written = $"{path}.{Guid.NewGuid():N}";
                File.WriteAllText(written, JsonConvert.SerializeObject(Objects, settings));
                savedAt = File.GetLastWriteTimeUtc(written);
                File.Move(written, path, true);
            }

            public RealmObject Add(RealmObject obj, bool update)
            {
                if (obj == null || Objects.Contains(obj))
                    return obj;
                foreach (var property in StoredPropertiesResolver.Properties(obj.GetType()))
                {
                    var value = property.GetValue(obj);
                    if (value is RealmObject link)
                        property.SetValue(obj, Add(link, update));
                    else if (value is IList list && !(value is string))
                        for (int i = 0; i < list.Count; i++)
                            if (list[i] is RealmObject item)
                                list[i] = Add(item, update);
                }
                var key = StoredPropertiesResolver.PrimaryKey(obj.GetType());
                var stored = key == null ? null : Objects.FirstOrDefault(o => o.GetType() == obj.GetType() && Equals(key.GetValue(o), key.GetValue(obj)));
                if (stored == null)
                {
                    Objects.Add(obj);
                    return obj;
                }
                if (!update)
                    throw new RealmException($"Attempted to add an object of type '{obj.GetType().Name}' with a primary key that is already stored.");
                foreach (var property in StoredPropertiesResolver.Properties(obj.GetType()))
                    property.SetValue(stored, property.GetValue(obj));
                return stored;
            }
        }

        /// <summary>Stores what Realm stores: the automatic (or woven) properties of plain values, links and lists, by their own names.</summary>
        class StoredPropertiesResolver : DefaultContractResolver
        {
            public static IEnumerable<PropertyInfo> Properties(Type type) =>
                type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(p => p.CanRead && p.CanWrite && Stored(p.PropertyType) && (p.IsDefined(typeof(WovenPropertyAttribute))
                        || p.DeclaringType.GetField("<" + p.Name + ">k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic) != null));

            public static PropertyInfo PrimaryKey(Type type) => Properties(type).FirstOrDefault(p => p.IsDefined(typeof(PrimaryKeyAttribute)));

            static bool Stored(Type type)
            {
                type = Nullable.GetUnderlyingType(type) ?? type;
                return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
                    || type == typeof(DateTimeOffset) || typeof(RealmObject).IsAssignableFrom(type)
                    || (type.IsGenericType && typeof(IList).IsAssignableFrom(type) && typeof(RealmObject).IsAssignableFrom(type.GetGenericArguments()[0]));
            }

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                if (!typeof(RealmObject).IsAssignableFrom(type))
                    return base.CreateProperties(type, memberSerialization);
                return Properties(type).Select(p =>
                {
                    var property = CreateProperty(p, memberSerialization);
                    property.PropertyName = p.Name;
                    property.Readable = property.Writable = true;
                    property.Ignored = false;
                    property.Converter = null;
                    return property;
                }).ToList();
            }
        }
    }

    public class Transaction : IDisposable
    {
        readonly Realm.Store store;

        internal Transaction(Realm.Store store) { this.store = store; }

        public void Commit()
        {
            lock (store) store.Save();
        }

        public void Dispose() { }
    }

    public class RealmObject : System.ComponentModel.INotifyPropertyChanged
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>Objects here keep their own fields, so woven models read and write them directly.</summary>
        public bool IsManaged => false;

        /// <summary>
        /// Objects stay unmanaged even after Add, so Realm is always null here, where Realm gives
        /// the owning instance once an object is added.
        /// </summary>
        public Realm Realm => null;

        protected string GetStringValue(string propertyName) => values.TryGetValue(propertyName, out var value) ? (string)value : null;

        protected void SetStringValue(string propertyName, string value) => values[propertyName] = value;

        protected void SetStringValueUnique(string propertyName, string value) => values[propertyName] = value;

        protected T GetObjectValue<T>(string propertyName) where T : RealmObject => values.TryGetValue(propertyName, out var value) ? (T)value : null;

        protected void SetObjectValue<T>(string propertyName, T value) where T : RealmObject => values[propertyName] = value;

        protected void RaisePropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class PrimaryKeyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public class PreserveAttribute : Attribute
    {
        public PreserveAttribute() { }

        public PreserveAttribute(bool allMembers, bool conditional)
        {
            AllMembers = allMembers;
            Conditional = conditional;
        }

        public bool AllMembers { get; set; }
        public bool Conditional { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class WovenAttribute : Attribute
    {
        public WovenAttribute(Type helperType) { HelperType = helperType; }

        public Type HelperType { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class WovenPropertyAttribute : Attribute { }

    public static class TypeInfoHelper
    {
        public static TypeInfo GetInfo<T>() => typeof(T).GetTypeInfo();
    }
}

namespace Realms.Weaving
{
    public interface IRealmObjectHelper
    {
        RealmObject CreateInstance();
        void CopyToRealm(RealmObject instance, bool update, bool skipDefaults);
        bool TryGetPrimaryKeyValue(RealmObject instance, out object value);
    }
}
