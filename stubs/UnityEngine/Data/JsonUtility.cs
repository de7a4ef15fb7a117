// Stand-in for UnityEngine.JsonUtility (the Unity engine is not available here).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Unity's JSON serializer, by Unity's rules: the fields Unity serializes (public, or private and
    /// protected with [SerializeField]; not static, readonly, const or [NonSerialized]; base classes'
    /// fields first), of primitive types, string, enums (as numbers), [Serializable] classes and
    /// structs, the engine's value types, and one-dimensional arrays and List&lt;T&gt; of those. No
    /// properties, dictionaries or nested collections. A null string is written as "", a null
    /// collection as [], a null object as one with default values; a UnityEngine.Object reference as
    /// {"instanceID":0}, which reading skips. Reading leaves fields whose key is missing as they are,
    /// ignores unknown keys and parses numbers in the invariant culture.
    /// </summary>
    public static class JsonUtility
    {
        private const int MaxDepth = 10;

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            if (obj is Object && !(obj is MonoBehaviour) && !(obj is ScriptableObject))
                throw new ArgumentException("JsonUtility.ToJson does not support engine types.");
            var type = obj.GetType();
            var writer = new Writer(prettyPrint);
            if (!IsTopLevelObject(type)) { writer.Raw("{}"); return writer.ToString(); }
            WriteObject(writer, obj, type, 0);
            return writer.ToString();
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (type == null) throw new ArgumentNullException("type");
            if (type.IsAbstract || typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            using (var doc = Parse(json))
            {
                var instance = Create(type);
                if (instance == null) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
                if (IsTopLevelObject(type)) ReadObject(doc.RootElement, instance, type, 0);
                return instance;
            }
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            if (objectToOverwrite == null) throw new ArgumentNullException("objectToOverwrite");
            if (objectToOverwrite is Object && !(objectToOverwrite is MonoBehaviour) && !(objectToOverwrite is ScriptableObject))
                throw new ArgumentException("Engine object types cannot be overwritten from JSON outside of the Editor.");
            var type = objectToOverwrite.GetType();
            if (type.IsValueType) throw new ArgumentException("Cannot overwrite a value type; box it first or use FromJson.");
            using (var doc = Parse(json))
                ReadObject(doc.RootElement, objectToOverwrite, type, 0);
        }

        // ---- what Unity serializes ----

        /// <summary>The object given to ToJson/FromJson needs no [Serializable]; it only has to be a class or struct.</summary>
        private static bool IsTopLevelObject(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t.IsArray || t.IsPointer || t == typeof(string) || t == typeof(decimal)) return false;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return false;
            return !typeof(Delegate).IsAssignableFrom(t);
        }

        private enum Kind { Unsupported, Bool, Char, Int, UInt, Long, ULong, Float, Double, String, Enum, EngineObject, Object, Array, List }

        private sealed class Member
        {
            public string Name;
            public Type Type;
            public Kind Kind;
            public FieldInfo Field;
            public PropertyInfo Property;
            public object Get(object target) { return Field != null ? Field.GetValue(target) : Property.GetValue(target); }
            public void Set(object target, object value) { if (Field != null) Field.SetValue(target, value); else Property.SetValue(target, value); }
        }

        private static readonly ConcurrentDictionary<Type, Kind> kinds = new ConcurrentDictionary<Type, Kind>();
        private static readonly ConcurrentDictionary<Type, Member[]> members = new ConcurrentDictionary<Type, Member[]>();
        private static readonly Assembly engineAssembly = typeof(Object).Assembly;
        private const BindingFlags DeclaredInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static Kind Classify(Type t) { return kinds.GetOrAdd(t, ClassifyUncached); }

        private static Kind ClassifyUncached(Type t)
        {
            if (t == typeof(string)) return Kind.String;
            if (t.IsEnum) return Kind.Enum;
            if (t == typeof(bool)) return Kind.Bool;
            if (t == typeof(char)) return Kind.Char;
            if (t == typeof(sbyte) || t == typeof(short) || t == typeof(int)) return Kind.Int;
            if (t == typeof(byte) || t == typeof(ushort) || t == typeof(uint)) return Kind.UInt;
            if (t == typeof(long)) return Kind.Long;
            if (t == typeof(ulong)) return Kind.ULong;
            if (t == typeof(float)) return Kind.Float;
            if (t == typeof(double)) return Kind.Double;
            if (typeof(Object).IsAssignableFrom(t)) return Kind.EngineObject;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElementType(t.GetElementType()) ? Kind.Array : Kind.Unsupported;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return IsElementType(t.GetGenericArguments()[0]) ? Kind.List : Kind.Unsupported;
            if (t.IsPrimitive || t.IsPointer || t.IsInterface || t.IsAbstract || t.ContainsGenericParameters) return Kind.Unsupported;
            if (typeof(Delegate).IsAssignableFrom(t)) return Kind.Unsupported;
            // Framework types (DateTime, Dictionary, Nullable...) are not serialized by Unity even when [Serializable].
            if (t.Assembly == typeof(object).Assembly || (t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System.", StringComparison.Ordinal)))) return Kind.Unsupported;
            if (t.IsValueType && t.Assembly == engineAssembly) return Kind.Object; // Vector3, Color, Rect, Quaternion...
            if (t.IsDefined(typeof(SerializableAttribute), false)) return Kind.Object;
            return Kind.Unsupported;
        }

        private static bool IsElementType(Type e)
        {
            if (e.IsArray || (e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>))) return false;
            return Classify(e) != Kind.Unsupported;
        }

        private static Member[] Members(Type type) { return members.GetOrAdd(type, MembersUncached); }

        private static Member[] MembersUncached(Type type)
        {
            var list = new List<Member>();
            var seen = new HashSet<string>();
            if (type.IsValueType && type.Assembly == engineAssembly)
            {
                // The engine's value types: their public fields (x, y, z...), or, with none (Rect), their public read-write properties.
                var fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => !f.IsInitOnly && !f.IsLiteral).ToList();
                if (fields.Count > 0)
                {
                    foreach (var f in fields) Add(list, seen, f.Name, f.FieldType, f, null);
                }
                else
                {
                    foreach (var p in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
                        if (p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && p.GetSetMethod() != null)
                            Add(list, seen, p.Name, p.PropertyType, null, p);
                }
                return list.ToArray();
            }
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                if (t.Assembly == engineAssembly && typeof(Object).IsAssignableFrom(t)) break;
                chain.Insert(0, t);
            }
            foreach (var t in chain)
                foreach (var f in t.GetFields(DeclaredInstance))
                {
                    if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    Add(list, seen, f.Name, f.FieldType, f, null);
                }
            return list.ToArray();
        }

        private static void Add(List<Member> list, HashSet<string> seen, string name, Type type, FieldInfo f, PropertyInfo p)
        {
            var kind = Classify(type);
            if (kind == Kind.Unsupported || !seen.Add(name)) return;
            list.Add(new Member { Name = name, Type = type, Kind = kind, Field = f, Property = p });
        }

        /// <summary>A new instance as Unity makes one: the parameterless constructor (even non-public), else uninitialized.</summary>
        private static object Create(Type type)
        {
            if (type.IsAbstract || type.IsInterface) return null;
            if (type.IsValueType) return Activator.CreateInstance(type);
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor != null) return ctor.Invoke(null);
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        // ---- writing ----

        private static void WriteObject(Writer w, object obj, Type type, int depth)
        {
            w.BeginObject();
            if (depth <= MaxDepth)
            {
                foreach (var m in Members(type))
                {
                    w.Key(m.Name);
                    WriteValue(w, m.Get(obj), m.Type, m.Kind, depth);
                }
            }
            w.EndObject();
        }

        private static void WriteValue(Writer w, object value, Type type, Kind kind, int depth)
        {
            switch (kind)
            {
                case Kind.Bool: w.Raw((bool)value ? "true" : "false"); break;
                case Kind.Char: w.Raw(((int)(char)value).ToString(CultureInfo.InvariantCulture)); break;
                case Kind.Int:
                case Kind.Long: w.Raw(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)); break;
                case Kind.UInt:
                case Kind.ULong: w.Raw(Convert.ToUInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)); break;
                case Kind.Float: w.Number((float)value); break;
                case Kind.Double: w.Number((double)value); break;
                case Kind.String: w.String((string)value ?? ""); break;
                case Kind.Enum:
                    var underlying = Enum.GetUnderlyingType(type);
                    w.Raw(underlying == typeof(ulong) || underlying == typeof(uint) || underlying == typeof(ushort) || underlying == typeof(byte)
                        ? Convert.ToUInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)
                        : Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
                    break;
                case Kind.EngineObject:
                    // This writes a constant 0 even for a set reference, whereas Unity writes the
                    // referenced object's actual instance ID.
                    w.BeginObject(); w.Key("instanceID"); w.Raw("0"); w.EndObject();
                    break;
                case Kind.Object:
                    if (value == null) value = depth < MaxDepth ? Create(type) : null;
                    if (value == null) { w.BeginObject(); w.EndObject(); }
                    else WriteObject(w, value, type, depth + 1);
                    break;
                case Kind.Array:
                case Kind.List:
                    var elementType = kind == Kind.Array ? type.GetElementType() : type.GetGenericArguments()[0];
                    var elementKind = Classify(elementType);
                    w.BeginArray();
                    if (value != null)
                        foreach (var item in (IEnumerable)value) { w.Element(); WriteValue(w, item, elementType, elementKind, depth); }
                    w.EndArray();
                    break;
                default: w.Raw("null"); break;
            }
        }

        private sealed class Writer
        {
            private readonly StringBuilder sb = new StringBuilder();
            private readonly bool pretty;
            private int indent;
            private readonly Stack<bool> first = new Stack<bool>();

            public Writer(bool pretty) { this.pretty = pretty; }
            public override string ToString() { return sb.ToString(); }

            private void NewLine() { if (pretty) { sb.Append('\n'); sb.Append(' ', indent * 4); } }

            private void Separator()
            {
                if (first.Count == 0) return;
                if (first.Peek()) { first.Pop(); first.Push(false); } else sb.Append(',');
                NewLine();
            }

            public void Key(string name)
            {
                Separator();
                String(name);
                sb.Append(pretty ? ": " : ":");
            }

            public void Element() { Separator(); }

            private void ValueStart() { }

            public void BeginObject() { ValueStart(); sb.Append('{'); indent++; first.Push(true); }
            public void EndObject() { Close('}'); }
            public void BeginArray() { ValueStart(); sb.Append('['); indent++; first.Push(true); }
            public void EndArray() { Close(']'); }

            private void Close(char c)
            {
                indent--;
                bool empty = first.Pop();
                if (!empty) NewLine();
                sb.Append(c);
            }

            public void Raw(string text) { ValueStart(); sb.Append(text); }

            public void Number(float f)
            {
                if (float.IsNaN(f) || float.IsInfinity(f)) { String(f.ToString(CultureInfo.InvariantCulture)); return; }
                Raw(WithPoint(f.ToString("R", CultureInfo.InvariantCulture)));
            }

            public void Number(double d)
            {
                if (double.IsNaN(d) || double.IsInfinity(d)) { String(d.ToString(CultureInfo.InvariantCulture)); return; }
                Raw(WithPoint(d.ToString("R", CultureInfo.InvariantCulture)));
            }

            private static string WithPoint(string s) { return s.IndexOf('.') >= 0 || s.IndexOf('E') >= 0 || s.IndexOf('e') >= 0 ? s : s + ".0"; }

            public void String(string s)
            {
                ValueStart();
                sb.Append('"');
                foreach (var c in s)
                {
                    switch (c)
                    {
                        case '"': sb.Append("\\\""); break;
                        case '\\': sb.Append("\\\\"); break;
                        case '\n': sb.Append("\\n"); break;
                        case '\r': sb.Append("\\r"); break;
                        case '\t': sb.Append("\\t"); break;
                        case '\b': sb.Append("\\b"); break;
                        case '\f': sb.Append("\\f"); break;
                        default:
                            if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                            else sb.Append(c);
                            break;
                    }
                }
                sb.Append('"');
            }
        }

        // ---- reading ----

        private static JsonDocument Parse(string json)
        {
            JsonDocument doc;
            try
            {
                doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip, MaxDepth = 256 });
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
            if (doc.RootElement.ValueKind != JsonValueKind.Object)
            {
                doc.Dispose();
                throw new ArgumentException("JSON must represent an object type.");
            }
            return doc;
        }

        private static void ReadObject(JsonElement json, object target, Type type, int depth)
        {
            if (depth > MaxDepth) return;
            var byName = Members(type);
            foreach (var property in json.EnumerateObject())
            {
                Member m = null;
                for (int i = 0; i < byName.Length; i++) if (byName[i].Name == property.Name) { m = byName[i]; break; }
                if (m == null) continue;
                object value;
                if (TryRead(property.Value, m.Type, m.Kind, m.Kind == Kind.Object ? m.Get(target) : null, depth, out value))
                    m.Set(target, value);
            }
        }

        /// <summary>Reads one value; false leaves the field as it is (an engine object reference, an unusable value).</summary>
        private static bool TryRead(JsonElement e, Type type, Kind kind, object existing, int depth, out object value)
        {
            value = null;
            switch (kind)
            {
                case Kind.Bool:
                    if (e.ValueKind == JsonValueKind.True) { value = true; return true; }
                    if (e.ValueKind == JsonValueKind.False) { value = false; return true; }
                    if (e.ValueKind == JsonValueKind.Number) { value = e.GetDouble() != 0; return true; }
                    if (e.ValueKind == JsonValueKind.String && bool.TryParse(e.GetString(), out var b)) { value = b; return true; }
                    return false;
                case Kind.Char:
                case Kind.Int:
                case Kind.UInt:
                case Kind.Long:
                case Kind.ULong:
                    return TryReadInteger(e, type, out value);
                case Kind.Float:
                case Kind.Double:
                    double d;
                    if (!TryReadDouble(e, out d)) return false;
                    value = kind == Kind.Float ? (object)(float)d : d;
                    return true;
                case Kind.String:
                    switch (e.ValueKind)
                    {
                        case JsonValueKind.String: value = e.GetString(); return true;
                        case JsonValueKind.Null: value = ""; return true;
                        case JsonValueKind.Number:
                        case JsonValueKind.True:
                        case JsonValueKind.False: value = e.GetRawText(); return true;
                        default: return false;
                    }
                case Kind.Enum:
                    if (e.ValueKind == JsonValueKind.String)
                    {
                        var s = e.GetString();
                        try { value = Enum.Parse(type, s, true); return true; } catch (ArgumentException) { return false; } catch (OverflowException) { return false; }
                    }
                    if (e.ValueKind != JsonValueKind.Number) return false;
                    if (e.TryGetInt64(out var l)) { value = Enum.ToObject(type, l); return true; }
                    if (e.TryGetUInt64(out var ul)) { value = Enum.ToObject(type, ul); return true; }
                    return false;
                case Kind.EngineObject:
                    return false;
                case Kind.Object:
                    if (e.ValueKind == JsonValueKind.Null)
                    {
                        if (existing != null) return false;
                        value = Create(type);
                        return value != null;
                    }
                    if (e.ValueKind != JsonValueKind.Object) return false;
                    value = existing ?? Create(type);
                    if (value == null) return false;
                    ReadObject(e, value, type, depth + 1);
                    return true;
                case Kind.Array:
                case Kind.List:
                    var elementType = kind == Kind.Array ? type.GetElementType() : type.GetGenericArguments()[0];
                    var elementKind = Classify(elementType);
                    var items = new List<object>();
                    if (e.ValueKind == JsonValueKind.Array)
                    {
                        foreach (var item in e.EnumerateArray())
                        {
                            object v;
                            if (!TryRead(item, elementType, elementKind, null, depth, out v))
                                v = elementType.IsValueType || elementKind == Kind.Object ? Create(elementType) : elementKind == Kind.String ? "" : null;
                            items.Add(v);
                        }
                    }
                    else if (e.ValueKind != JsonValueKind.Null) return false;
                    if (kind == Kind.Array)
                    {
                        var array = Array.CreateInstance(elementType, items.Count);
                        for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                        value = array;
                    }
                    else
                    {
                        var list = (IList)Activator.CreateInstance(type);
                        foreach (var item in items) list.Add(item);
                        value = list;
                    }
                    return true;
            }
            return false;
        }

        private static bool TryReadDouble(JsonElement e, out double d)
        {
            d = 0;
            if (e.ValueKind == JsonValueKind.Number) { d = e.GetDouble(); return true; }
            if (e.ValueKind == JsonValueKind.String)
                return double.TryParse(e.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out d);
            if (e.ValueKind == JsonValueKind.True) { d = 1; return true; }
            if (e.ValueKind == JsonValueKind.False) { d = 0; return true; }
            return false;
        }

        private static bool TryReadInteger(JsonElement e, Type type, out object value)
        {
            value = null;
            string text;
            if (e.ValueKind == JsonValueKind.Number) text = e.GetRawText();
            else if (e.ValueKind == JsonValueKind.String) text = e.GetString().Trim();
            else if (e.ValueKind == JsonValueKind.True) text = "1";
            else if (e.ValueKind == JsonValueKind.False) text = "0";
            else return false;

            decimal dec;
            if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var l)) dec = l;
            else if (ulong.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var ul)) dec = ul;
            else if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var dbl) && !double.IsNaN(dbl) && !double.IsInfinity(dbl))
            {
                dbl = Math.Truncate(dbl);
                if (dbl > (double)decimal.MaxValue || dbl < (double)decimal.MinValue) return false;
                dec = (decimal)dbl;
            }
            else return false;

            try
            {
                if (type == typeof(int)) value = (int)dec;
                else if (type == typeof(long)) value = (long)dec;
                else if (type == typeof(short)) value = (short)dec;
                else if (type == typeof(sbyte)) value = (sbyte)dec;
                else if (type == typeof(byte)) value = (byte)dec;
                else if (type == typeof(ushort)) value = (ushort)dec;
                else if (type == typeof(uint)) value = (uint)dec;
                else if (type == typeof(ulong)) value = (ulong)dec;
                else if (type == typeof(char)) value = (char)(ushort)dec;
                else return false;
            }
            catch (OverflowException)
            {
                return false;
            }
            return true;
        }
    }
}
