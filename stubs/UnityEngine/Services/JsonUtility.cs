// Stand-in for the Unity engine (UnityEngine): JsonUtility over public and [SerializeField] fields of [Serializable] types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		/// <summary>
		/// Nesting stops at eight levels here, where Unity's serializer allows ten.
		/// </summary>
		const int MaxDepth = 8;
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new();
		static readonly Dictionary<Type, Type> plainCache = new();

		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			// Any type is instantiated here, engine objects included, where Unity's FromJson
			// throws for MonoBehaviour and ScriptableObject types.
			object o = New(type);
			using var doc = Parse(json);
			return Fill(o, doc.RootElement, 0);
		}

		public static void FromJsonOverwrite(string json, object target)
		{
			if (string.IsNullOrEmpty(json) || target == null) return;
			using var doc = Parse(json);
			Fill(target, doc.RootElement, 0);
		}

		public static string ToJson(object obj) => ToJson(obj, false);

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			var sb = new StringBuilder();
			WriteObject(sb, obj, prettyPrint ? 0 : -1, 0);
			return sb.ToString();
		}

		static JsonDocument Parse(string json) => JsonDocument.Parse(json,
			new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });

		// Serialized fields: base class first, public or [SerializeField], not static/readonly/[NonSerialized].
		static FieldInfo[] Fields(Type t)
		{
			if (fieldCache.TryGetValue(t, out var fs)) return fs;
			var list = new List<FieldInfo>();
			for (var c = t; c != null && c != typeof(object) && c != typeof(ValueType) && !(IsUnityObject(c) && c.Namespace == "UnityEngine"); c = c.BaseType)
				list.InsertRange(0, c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(f => !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType)));
			return fieldCache[t] = list.ToArray();
		}

		static bool IsCustom(Type t) => (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsPrimitive && !t.IsEnum && t != typeof(string)
			&& !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System") && !IsUnityObject(t);

		static bool IsUnityObject(Type t) => typeof(Object).IsAssignableFrom(t);

		static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || PlainType(t) != null || IsUnityObject(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
			return IsCustom(t);
		}

		// A type with implicit conversions to and from a primitive or string (Obscured*) is stored as that plain value.
		static Type PlainType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return null;
			if (plainCache.TryGetValue(t, out var p)) return p;
			var ops = t.GetMethods(BindingFlags.Public | BindingFlags.Static).Where(m => m.Name == "op_Implicit").ToArray();
			p = ops.Where(m => m.ReturnType != t && (m.ReturnType.IsPrimitive || m.ReturnType == typeof(string) || m.ReturnType == typeof(decimal)))
				.Select(m => m.ReturnType)
				.FirstOrDefault(r => ops.Any(m => m.ReturnType == t && m.GetParameters()[0].ParameterType == r));
			return plainCache[t] = p;
		}

		static object Convert(object v, Type from, Type to) =>
			to.GetMethods(BindingFlags.Public | BindingFlags.Static).Concat(from.GetMethods(BindingFlags.Public | BindingFlags.Static))
				.First(m => m.Name == "op_Implicit" && m.ReturnType == to && m.GetParameters()[0].ParameterType == from).Invoke(null, new[] { v });

		static object Fill(object target, JsonElement e, int depth)
		{
			var t = target.GetType();
			foreach (var f in Fields(t))
			{
				object cur = f.GetValue(target);
				if (e.ValueKind == JsonValueKind.Object && e.TryGetProperty(f.Name, out var v))
					cur = Read(f.FieldType, v, cur, depth + 1);
				f.SetValue(target, cur ?? Blank(f.FieldType, depth + 1));
			}
			return target;
		}

		// Like the engine, a class without a parameterless constructor is made without running one.
		static object New(Type t) => t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
			? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);

		// What Unity's serializer leaves in place of null: "", empty arrays/lists, default instances.
		static object Blank(Type t, int depth)
		{
			if (t == typeof(string)) return "";
			var plain = PlainType(t);
			if (plain != null && !t.IsValueType) return Convert(Blank(plain, depth) ?? Activator.CreateInstance(plain), plain, t);
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
			if (depth < MaxDepth && IsCustom(t) && !t.IsValueType)
				return Fill(New(t), default, depth);
			return null;
		}

		static object Read(Type t, JsonElement v, object cur, int depth)
		{
			if (IsUnityObject(t))
			{
				if (typeof(ScriptableObject).IsAssignableFrom(t) && depth < MaxDepth)
				{
					if (v.ValueKind == JsonValueKind.Object) return Fill(ScriptableObject.CreateInstance(t), v, depth);
					if (v.ValueKind == JsonValueKind.String) return Resources.Load(v.GetString(), t);
					if (v.ValueKind == JsonValueKind.Null) return null;
				}
				return cur;
			}
			if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? cur : null;
			var plain = PlainType(t);
			if (plain != null) return Convert(Read(plain, v, null, depth), plain, t);
			if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0)
				|| (v.ValueKind == JsonValueKind.String && v.GetString().ToLowerInvariant() is "true" or "1");
			if (t.IsEnum)
			{
				if (v.ValueKind == JsonValueKind.String && Enum.TryParse(t, v.GetString(), true, out var en)) return en;
				return Enum.ToObject(t, (long)Number(v));
			}
			if (t.IsPrimitive || t == typeof(decimal))
			{
				if (v.ValueKind == JsonValueKind.Number && (t == typeof(long) || t == typeof(ulong)) && v.TryGetInt64(out long l))
					return System.Convert.ChangeType(l, t, Inv);
				double d = Number(v);
				if (t == typeof(float) || t == typeof(double) || t == typeof(decimal)) return System.Convert.ChangeType(d, t, Inv);
				return System.Convert.ChangeType(Math.Truncate(d), t, Inv);
			}
			if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
			{
				var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				var items = new List<object>();
				if (v.ValueKind == JsonValueKind.Array)
					foreach (var item in v.EnumerateArray())
						items.Add(Read(et, item, null, depth + 1) ?? Blank(et, depth + 1));
				if (t.IsArray)
				{
					var arr = Array.CreateInstance(et, items.Count);
					for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
					return arr;
				}
				var list = (IList)Activator.CreateInstance(t);
				foreach (var item in items) list.Add(item);
				return list;
			}
			if (IsCustom(t) && depth < MaxDepth)
				return Fill(cur ?? New(t), v, depth);
			return cur;
		}

		static double Number(JsonElement v)
		{
			if (v.ValueKind == JsonValueKind.Number) return v.GetDouble();
			if (v.ValueKind == JsonValueKind.String && double.TryParse(v.GetString(), NumberStyles.Float, Inv, out double d)) return d;
			return v.ValueKind == JsonValueKind.True ? 1 : 0;
		}

		static void NewLine(StringBuilder sb, int indent)
		{
			if (indent >= 0) sb.Append('\n').Append(' ', indent * 4);
		}

		static void WriteObject(StringBuilder sb, object o, int indent, int depth)
		{
			sb.Append('{');
			bool first = true;
			foreach (var f in Fields(o.GetType()))
			{
				var ft = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.IsGenericType ? f.FieldType.GetGenericArguments()[0] : f.FieldType;
				if (IsUnityObject(ft)) continue;
				if (!first) sb.Append(',');
				first = false;
				NewLine(sb, indent < 0 ? -1 : indent + 1);
				WriteString(sb, f.Name);
				sb.Append(indent < 0 ? ":" : ": ");
				WriteValue(sb, f.FieldType, f.GetValue(o), indent < 0 ? -1 : indent + 1, depth + 1);
			}
			if (!first) NewLine(sb, indent);
			sb.Append('}');
		}

		static void WriteValue(StringBuilder sb, Type t, object v, int indent, int depth)
		{
			var plain = PlainType(t);
			if (plain != null) { WriteValue(sb, plain, Convert(v, t, plain), indent, depth); return; }
			if (t == typeof(string)) { WriteString(sb, (string)v ?? ""); return; }
			if (t == typeof(bool)) { sb.Append((bool)v ? "true" : "false"); return; }
			if (t.IsEnum) { sb.Append(System.Convert.ToInt64(v, Inv).ToString(Inv)); return; }
			if (t == typeof(float)) { sb.Append(((float)v).ToString("R", Inv)); return; }
			if (t == typeof(double)) { sb.Append(((double)v).ToString("R", Inv)); return; }
			if (t.IsPrimitive || t == typeof(decimal)) { sb.Append(System.Convert.ToString(v, Inv)); return; }
			if (t.IsArray || t.IsGenericType)
			{
				var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				sb.Append('[');
				bool first = true;
				if (v != null)
					foreach (var item in (IEnumerable)v)
					{
						if (!first) sb.Append(',');
						first = false;
						NewLine(sb, indent < 0 ? -1 : indent + 1);
						WriteValue(sb, et, item, indent < 0 ? -1 : indent + 1, depth + 1);
					}
				if (!first) NewLine(sb, indent);
				sb.Append(']');
				return;
			}
			if (v == null && depth < MaxDepth) v = Blank(t, depth);
			if (v == null) { sb.Append("{}"); return; }
			WriteObject(sb, v, indent, depth);
		}

		static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					default:
						if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4")); else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}
	}
}
