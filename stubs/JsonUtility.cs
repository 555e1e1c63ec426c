// Stand-in for Unity's JsonUtility: public and [SerializeField] fields of [Serializable] classes/structs, arrays and
// lists (no properties, no dictionaries), read with System.Text.Json's JsonDocument (no writing).
using System;
using System.Collections;
using System.Reflection;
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
			// Malformed JSON throws System.Text.Json's JsonException here, while Unity's
			// JsonUtility throws an ArgumentException.
			using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true }))
				ReadFields(doc.RootElement, objectToOverwrite);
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
	}
}
