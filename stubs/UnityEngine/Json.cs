// Stand-in for the Unity engine: JsonUtility, handed on to Newtonsoft.Json set to Unity's rules.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Unity's rules: only fields (public, or non-public with [SerializeField]; not static, readonly
    /// or [NonSerialized]) of types Unity serializes: numbers, bool, string, enums, arrays and
    /// List&lt;T&gt; of those, [Serializable] classes and structs. Engine objects (GameObject,
    /// components, assets) are skipped. Enums are numbers; a quoted number is read as a number;
    /// null strings are written as "" and null arrays/lists as []. Keys are case-sensitive; unknown
    /// keys are ignored; a missing key leaves the field at its default, and a class is made
    /// without running its constructor or field initialisers.
    /// </summary>
    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            Culture = CultureInfo.InvariantCulture,
            DateParseHandling = DateParseHandling.None,
            FloatParseHandling = FloatParseHandling.Double,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            NullValueHandling = NullValueHandling.Include,
            TypeNameHandling = TypeNameHandling.None,
        };
        private static readonly JsonSerializer serializer = JsonSerializer.Create(settings);

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
            using (JsonTextWriter writer = new JsonTextWriter(text))
            {
                writer.Formatting = prettyPrint ? Formatting.Indented : Formatting.None;
                writer.Indentation = 4;
                lock (serializer) serializer.Serialize(writer, obj, obj.GetType());
            }
            return text.ToString();
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default(T);
            JToken token;
            try
            {
                using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
                {
                    reader.DateParseHandling = DateParseHandling.None;
                    reader.FloatParseHandling = FloatParseHandling.Double;
                    token = JToken.ReadFrom(reader);
                    while (reader.Read())
                        if (reader.TokenType != JsonToken.Comment)
                            throw new JsonReaderException("Additional text after the JSON object.");
                }
            }
            catch (JsonReaderException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
            if (token.Type != JTokenType.Object)
                throw new ArgumentException("JSON must represent an object type.");
            lock (serializer) return token.ToObject<T>(serializer);
        }

        private static bool IsEngineObject(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
                if (t.FullName == "UnityEngine.Object") return true;
            return false;
        }

        private static bool IsList(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        private static Type ElementType(Type type)
        {
            return type.IsArray ? type.GetElementType() : IsList(type) ? type.GetGenericArguments()[0] : null;
        }

        /// <summary>Whether Unity would serialize a field of this type.</summary>
        private static bool IsFieldType(Type type, bool inCollection = false)
        {
            if (type.IsPrimitive) return type != typeof(IntPtr) && type != typeof(UIntPtr);
            if (type == typeof(string) || type.IsEnum) return true;
            Type element = ElementType(type);
            if (element != null)
                return !inCollection && (!type.IsArray || type.GetArrayRank() == 1) && IsFieldType(element, true);
            if (IsEngineObject(type) || typeof(Delegate).IsAssignableFrom(type)) return false;
            if (type.IsPointer || type.IsAbstract || type.IsInterface || type.IsGenericTypeDefinition) return false;
            if (type.Namespace != null && type.Namespace.StartsWith("System")) return false;
            return type.IsDefined(typeof(SerializableAttribute), false);
        }

        private static readonly ConcurrentDictionary<Type, List<FieldInfo>> fieldCache =
            new ConcurrentDictionary<Type, List<FieldInfo>>();

        /// <summary>The fields Unity serializes, base class first, in declaration order.</summary>
        private static List<FieldInfo> Fields(Type type)
        {
            return fieldCache.GetOrAdd(type, t =>
            {
                List<Type> chain = new List<Type>();
                for (Type b = t; b != null && b != typeof(object) && b != typeof(ValueType); b = b.BaseType) chain.Insert(0, b);
                List<FieldInfo> fields = new List<FieldInfo>();
                foreach (Type b in chain)
                    foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsNotSerialized) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                        if (!IsFieldType(f.FieldType)) continue;
                        fields.Add(f);
                    }
                return fields;
            });
        }

        private sealed class UnityContractResolver : DefaultContractResolver
        {
            private static readonly LenientValueConverter lenient = new LenientValueConverter();
            private static readonly CaseSensitiveObjectConverter objects = new CaseSensitiveObjectConverter();

            public UnityContractResolver() { IgnoreSerializableAttribute = true; IgnoreSerializableInterface = true; }

            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return Fields(objectType).ConvertAll(f => (MemberInfo)f);
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.PropertyName = member.Name;
                property.Readable = true;
                property.Writable = true;
                property.Ignored = false;
                property.ValueProvider = new NoNullValueProvider(property.ValueProvider, ((FieldInfo)member).FieldType);
                return property;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                contract.Converter = objects;
                return contract;
            }

            protected override JsonContract CreateContract(Type objectType)
            {
                JsonContract contract = base.CreateContract(objectType);
                if (objectType.IsEnum || (objectType.IsPrimitive && objectType != typeof(char)))
                    contract.Converter = lenient;
                return contract;
            }
        }

        /// <summary>Writes "" for a null string and [] for a null array or list.</summary>
        private sealed class NoNullValueProvider : IValueProvider
        {
            private readonly IValueProvider inner;
            private readonly Type type;

            public NoNullValueProvider(IValueProvider inner, Type type) { this.inner = inner; this.type = type; }

            public void SetValue(object target, object value) { inner.SetValue(target, value); }

            public object GetValue(object target)
            {
                object value = inner.GetValue(target);
                if (value != null) return value;
                if (type == typeof(string)) return "";
                if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
                if (IsList(type)) return Activator.CreateInstance(type);
                // A null field of any other type, such as a [Serializable] class, is written as
                // null here; Unity's serializer does not keep null for such classes and writes an
                // instance with its fields at their default values instead.
                return null;
            }
        }

        /// <summary>A converter that only reads; writing is left to Newtonsoft.</summary>
        private abstract class ReadingConverter : JsonConverter
        {
            public override bool CanWrite { get { return false; } }
            public override bool CanConvert(Type objectType) { return true; }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Reads an object matching keys to field names exactly (Newtonsoft would also match them
        /// ignoring case). A value that does not fit its field leaves the field as it was, as in Unity.
        /// Writing is left to Newtonsoft.
        /// </summary>
        private sealed class CaseSensitiveObjectConverter : ReadingConverter
        {
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null)
                    return objectType.IsValueType ? Activator.CreateInstance(objectType) : null;
                JObject json = JObject.Load(reader);
                object target = existingValue ?? (objectType.IsValueType
                    ? Activator.CreateInstance(objectType)
                    : FormatterServices.GetUninitializedObject(objectType));
                foreach (FieldInfo field in Fields(objectType))
                {
                    JToken value;
                    if (!json.TryGetValue(field.Name, StringComparison.Ordinal, out value) || value.Type == JTokenType.Null)
                        continue;
                    try
                    {
                        field.SetValue(target, value.ToObject(field.FieldType, serializer));
                    }
                    catch (Exception e) when (e is JsonException || e is FormatException || e is InvalidCastException
                                              || e is OverflowException || e is ArgumentException)
                    {
                        // Unity leaves a field whose value does not fit.
                    }
                }
                return target;
            }
        }

        /// <summary>Numbers, enums and bools from a number, a quoted number, or a bool.</summary>
        private sealed class LenientValueConverter : ReadingConverter
        {
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                object raw = reader.Value;
                switch (reader.TokenType)
                {
                    case JsonToken.Integer:
                    case JsonToken.Float:
                    case JsonToken.Boolean:
                        break;
                    case JsonToken.String:
                        string s = ((string)raw).Trim();
                        long l;
                        double d;
                        bool b;
                        if (s.Length == 0) return Activator.CreateInstance(objectType);
                        if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) raw = l;
                        else if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) raw = d;
                        else if (bool.TryParse(s, out b)) raw = b;
                        else if (objectType.IsEnum) return Enum.Parse(objectType, s, false);
                        else throw new FormatException("Not a number: " + s);
                        break;
                    case JsonToken.Null:
                        return Activator.CreateInstance(objectType);
                    default:
                        throw new JsonSerializationException("Unexpected " + reader.TokenType + " for " + objectType.Name);
                }
                if (raw is bool && objectType != typeof(bool)) raw = (bool)raw ? 1L : 0L;
                if (objectType == typeof(bool) && !(raw is bool)) return Convert.ToDouble(raw, CultureInfo.InvariantCulture) != 0;
                if (objectType.IsEnum)
                    return Enum.ToObject(objectType, Convert.ToInt64(raw, CultureInfo.InvariantCulture));
                return Convert.ChangeType(raw, objectType, CultureInfo.InvariantCulture);
            }
        }
    }
}
