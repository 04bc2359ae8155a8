// Stand-in for the Unity engine (UnityEngine.JsonUtility), backed by Newtonsoft.Json with Unity's rules:
// only serialized fields (see Serialization.cs) of data types, no properties, enums as numbers, nulls
// written as empty values, missing fields keep their initial values, bad text throws ArgumentException.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        sealed class Resolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type t) => Serial.Fields(t).Where(f => Serial.IsData(f.FieldType)).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo m, MemberSerialization ms)
            {
                var p = base.CreateProperty(m, ms);
                var f = (FieldInfo)m;
                p.Readable = p.Writable = true;
                p.ValueProvider = new Provider(f);
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type t)
            {
                var c = base.CreateObjectContract(t);
                c.DefaultCreator = () => Serial.New(t);
                c.DefaultCreatorNonPublic = false;
                return c;
            }
        }

        // Unity writes a null string, list or nested object as an empty one.
        sealed class Provider : IValueProvider
        {
            readonly FieldInfo f;
            public Provider(FieldInfo f) { this.f = f; }
            public void SetValue(object target, object value) => f.SetValue(target, value);
            public object GetValue(object target)
            {
                var v = f.GetValue(target);
                if (v != null) return v;
                var t = f.FieldType;
                return t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Serial.New(t);
            }
        }

        // Unity writes a byte array as numbers, not base64.
        sealed class Bytes : JsonConverter
        {
            public override bool CanConvert(Type t) => t == typeof(byte[]);
            public override object ReadJson(JsonReader r, Type t, object o, JsonSerializer s) => s.Deserialize<List<byte>>(r)?.ToArray();
            public override void WriteJson(JsonWriter w, object v, JsonSerializer s)
            {
                w.WriteStartArray();
                foreach (var b in (byte[])v) w.WriteValue(b);
                w.WriteEndArray();
            }
        }

        static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new Resolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            FloatFormatHandling = FloatFormatHandling.DefaultValue,
            Converters = { new Bytes() },
        });

        public static string ToJson(object obj, bool prettyPrint = false)
        {
            if (obj == null) return "";
            var sw = new StringWriter();
            using (var w = new JsonTextWriter(sw) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
                serializer.Serialize(w, obj);
            return sw.ToString();
        }

        public static T FromJson<T>(string json)
        {
            var o = Serial.New(typeof(T));
            FromJsonOverwrite(json, o);
            return (T)o;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrWhiteSpace(json)) throw new ArgumentException("JSON parse error: The document is empty.");
            try
            {
                using (var r = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
                {
                    if (!r.Read() || r.TokenType != JsonToken.StartObject) throw new JsonReaderException("The document root must be an object.");
                    serializer.Populate(r, objectToOverwrite);
                    if (r.Read()) throw new JsonReaderException("The document root must not be followed by other values.");
                }
            }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
        }
    }
}
