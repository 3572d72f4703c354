// Stand-in for the Unity engine (UnityEngine): platform, language and Hash128.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Hash128 is valid when any word is non-zero; Parse right-pads to 32 hex digits, reading 8 per
	/// word, and an unreadable group gives 0.
	/// </summary>
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13,
		WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20, tvOS = 31
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	[Serializable]
	public struct Hash128 : IEquatable<Hash128>
	{
		uint a, b, c, d;
		public Hash128(uint a, uint b, uint c, uint d) { this.a = a; this.b = b; this.c = c; this.d = d; }
		public bool isValid => (a | b | c | d) != 0;
		public static Hash128 Parse(string s)
		{
			s = (s ?? "").PadRight(32, '0');
			uint P(int i) { uint.TryParse(s.Substring(i * 8, 8), System.Globalization.NumberStyles.HexNumber, null, out uint v); return v; }
			return new Hash128(P(0), P(1), P(2), P(3));
		}
		public override string ToString() => $"{a:x8}{b:x8}{c:x8}{d:x8}";
		public bool Equals(Hash128 o) => a == o.a && b == o.b && c == o.c && d == o.d;
		public override bool Equals(object o) => o is Hash128 h && Equals(h);
		public override int GetHashCode() => HashCode.Combine(a, b, c, d);
	}
}
