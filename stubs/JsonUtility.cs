// Stand-in for Unity's JsonUtility: public and [SerializeField] fields of [Serializable] classes/structs, arrays and
// lists (no properties, no dictionaries), read with System.Text.Json's JsonDocument, written with Utf8JsonWriter.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			object obj = Ser.Create(type);
			FromJsonOverwrite(json, obj);
			return obj;
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true }))
				ReadFields(doc.RootElement, objectToOverwrite);
		}

		public static string ToJson(object obj) { return ToJson(obj, false); }

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			MemoryStream ms = new MemoryStream();
			using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				WriteObject(w, obj, 0);
			return Encoding.UTF8.GetString(ms.ToArray());
		}

		static void ReadFields(JsonElement e, object obj)
		{
			if (e.ValueKind != JsonValueKind.Object) return;
			foreach (FieldInfo f in Ser.Fields(obj.GetType()))
				if (e.TryGetProperty(f.Name, out JsonElement v)) f.SetValue(obj, Read(v, f.FieldType, f.GetValue(obj)));
		}

		static object Read(JsonElement v, Type t, object old)
		{
			if (typeof(Object).IsAssignableFrom(t)) return old;
			if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? old : null;
			if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True;
			if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
			if (t.IsPrimitive) {
				if (v.ValueKind != JsonValueKind.Number) return old;
				if (t == typeof(float) || t == typeof(double)) return Convert.ChangeType(v.GetDouble(), t);
				return Convert.ChangeType(v.TryGetInt64(out long l) ? l : (long)v.GetDouble(), t);
			}
			if (t.IsArray || Ser.IsList(t)) {
				if (v.ValueKind != JsonValueKind.Array) return old;
				Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				IList list = t.IsArray ? Array.CreateInstance(et, v.GetArrayLength()) : (IList)Activator.CreateInstance(t);
				int i = 0;
				foreach (JsonElement x in v.EnumerateArray()) {
					object item = Read(x, et, et.IsValueType ? Activator.CreateInstance(et) : null);
					if (t.IsArray) list[i++] = item;
					else list.Add(item);
				}
				return list;
			}
			object obj = old ?? Ser.Create(t);
			ReadFields(v, obj);
			return obj;
		}

		static void WriteObject(Utf8JsonWriter w, object obj, int depth)
		{
			w.WriteStartObject();
			foreach (FieldInfo f in Ser.Fields(obj.GetType())) {
				w.WritePropertyName(f.Name);
				Write(w, f.GetValue(obj), f.FieldType, depth);
			}
			w.WriteEndObject();
		}

		static void Write(Utf8JsonWriter w, object v, Type t, int depth)
		{
			if (typeof(Object).IsAssignableFrom(t)) {
				w.WriteStartObject();
				w.WriteNumber("instanceID", v == null ? 0 : RuntimeHelpers.GetHashCode(v));
				w.WriteEndObject();
			} else if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
			else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
			else if (t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
			else if (t == typeof(float)) w.WriteNumberValue((float)v);
			else if (t == typeof(double)) w.WriteNumberValue((double)v);
			else if (t.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(v));
			else if (t.IsArray || Ser.IsList(t)) {
				Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				w.WriteStartArray();
				if (v != null) foreach (object x in (IList)v) Write(w, x, et, depth);
				w.WriteEndArray();
			} else if (depth < 7) WriteObject(w, v ?? Ser.Create(t), depth + 1);
			else w.WriteNullValue();
		}
	}
}
