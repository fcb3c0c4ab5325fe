// Plain stand-in for Unity's JsonUtility and Resources for this headless build, on Newtonsoft.Json
// with Unity's rules: public fields and [SerializeField] private ones, no properties, enums as
// numbers. Resources reads the output's Resources/ folder: assets as JSON (a field of an Object type
// holds another asset's path or an inline object; "$class" names an object's class), audio files
// as blank clips named after the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            Converters = { new AssetReferenceConverter() },
        };

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrWhiteSpace(json)) throw new ArgumentException("JSON parse error: The document is empty.");
            object result = JsonConvert.DeserializeObject(json, type, Settings);
            Cloner.FillNulls(result);
            return result;
        }
        public static string ToJson(object obj, bool prettyPrint = false) =>
            JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Settings);
    }

    class UnityContractResolver : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
            Cloner.SerializedFields(objectType).Cast<MemberInfo>().ToList();

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty p = base.CreateProperty(member, memberSerialization);
            p.Readable = p.Writable = true;
            return p;
        }
    }

    /// <summary>Reads an Object-typed field from an asset path or an inline object; writes its name.</summary>
    class AssetReferenceConverter : JsonConverter
    {
        public override bool CanConvert(Type t) => typeof(Object).IsAssignableFrom(t);

        public override object ReadJson(JsonReader reader, Type type, object existing, JsonSerializer serializer)
        {
            JToken token = JToken.Load(reader);
            if (token.Type == JTokenType.Null) return null;
            if (token.Type == JTokenType.String) return Resources.Load((string)token, type);
            return Resources.FromToken((JObject)token, type, null);
        }

        /// <summary>
        /// Writes an Object field as the object's name, whereas Unity's JsonUtility writes it as an
        /// instance ID.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) =>
            writer.WriteValue(((Object)value)?.name);
    }

    public class AsyncOperation : YieldInstruction
    {
        internal int frame = Engine.FrameCount;
        /// <summary>
        /// Reports done as soon as the frame count has moved past the creating frame, not when
        /// loading finishes as in Unity.
        /// </summary>
        public bool isDone => Engine.FrameCount > frame;
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object loaded;
        public Object asset => loaded;
    }

    public static class Resources
    {
        static readonly string[] audioExtensions = { ".ogg", ".wav", ".mp3" };
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));

        /// <summary>The asset at the path (no extension), or null when there is none, as in Unity.</summary>
        public static Object Load(string path, Type type)
        {
            string file = FileFor(path);
            if (file == null) return null;
            return LoadFile(file, type);
        }

        /// <summary>
        /// Loads synchronously at once, unlike Unity's LoadAsync, which loads in the background.
        /// </summary>
        public static ResourceRequest LoadAsync(string path) => new ResourceRequest { loaded = Load(path) };

        public static T[] LoadAll<T>(string folder) where T : Object
        {
            string dir = Path.Combine(Root, folder);
            if (!Directory.Exists(dir)) return Array.Empty<T>();
            return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => LoadFile(f, typeof(T)) as T).Where(a => a != null).ToArray();
        }

        /// <summary>
        /// Empty in this stub, whereas Unity frees the asset's data from memory.
        /// </summary>
        public static void UnloadAsset(Object asset) { }

        static string FileFor(string path)
        {
            string dir = Path.GetDirectoryName(Path.Combine(Root, path));
            string stem = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == stem)
                .OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
        }

        static Object LoadFile(string file, Type type)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            // Audio files yield a clip carrying only a name and no sound data, unlike Unity, which
            // imports the audio.
            if (audioExtensions.Contains(Path.GetExtension(file).ToLowerInvariant()))
                return type.IsAssignableFrom(typeof(AudioClip)) ? new AudioClip { name = name } : null;
            if (Path.GetExtension(file) != ".json") return null;
            return FromToken(JObject.Parse(File.ReadAllText(file)), type, name);
        }

        internal static Object FromToken(JObject obj, Type declared, string name)
        {
            Type type = declared;
            string cls = (string)obj["$class"];
            if (cls != null)
                type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(cls)).FirstOrDefault(t => t != null)
                       ?? throw new InvalidOperationException("Unknown asset class " + cls);
            if (!declared.IsAssignableFrom(type)) return null;
            obj.Remove("$class");
            Object asset;
            if (type == typeof(GameObject)) asset = new GameObject(name ?? "Prefab", true);
            else asset = ScriptableObject.CreateInstance(type);
            if (asset is ScriptableObject)
            {
                JsonSerializer.Create(JsonUtility.Settings).Populate(obj.CreateReader(), asset);
                Cloner.FillNulls(asset);
                foreach (FieldInfo f in Cloner.SerializedFields(type))
                {
                    // Unset Sprite and GameObject fields are filled with blank objects named after
                    // the field, whereas in Unity a missing reference stays null.
                    if (f.FieldType == typeof(Sprite) && (Object)f.GetValue(asset) == null) f.SetValue(asset, Sprite.Blank(f.Name));
                    else if (f.FieldType == typeof(GameObject) && (Object)f.GetValue(asset) == null) f.SetValue(asset, new GameObject(f.Name, true));
                }
            }
            asset.name = name ?? type.Name;
            return asset;
        }
    }
}
