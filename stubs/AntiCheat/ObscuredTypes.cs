// Stand-in for CodeStage Anti-Cheat Toolkit (CodeStage.AntiCheat.ObscuredTypes): Obscured* values that behave as the plain types.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredInt : IFormattable
	{
		/// <summary>
		/// The value is held as it is, with nothing encrypted in memory, unlike the toolkit's
		/// encrypted storage.
		/// </summary>
		private int value;
		/// <summary>
		/// The key is ignored in this stub, so calling this changes nothing; in the toolkit,
		/// instances made afterwards use the new key.
		/// </summary>
		public static void SetNewCryptoKey(int key) { }
		public static implicit operator ObscuredInt(int v) => new ObscuredInt { value = v };
		public static implicit operator int(ObscuredInt v) => v.value;
		public static ObscuredInt operator ++(ObscuredInt v) => v.value + 1;
		public static ObscuredInt operator --(ObscuredInt v) => v.value - 1;
		public override bool Equals(object o) => o is ObscuredInt x ? value == x.value : value.Equals(o);
		public override int GetHashCode() => value.GetHashCode();
		public override string ToString() => value.ToString();
		public string ToString(string format, IFormatProvider provider) => value.ToString(format, provider);
	}

	[Serializable]
	public struct ObscuredLong : IFormattable
	{
		private long value;
		public static void SetNewCryptoKey(long key) { }
		public static implicit operator ObscuredLong(long v) => new ObscuredLong { value = v };
		public static implicit operator long(ObscuredLong v) => v.value;
		public override bool Equals(object o) => o is ObscuredLong x ? value == x.value : value.Equals(o);
		public override int GetHashCode() => value.GetHashCode();
		public override string ToString() => value.ToString();
		public string ToString(string format, IFormatProvider provider) => value.ToString(format, provider);
	}

	[Serializable]
	public struct ObscuredFloat : IFormattable
	{
		private float value;
		public static void SetNewCryptoKey(int key) { }
		public static implicit operator ObscuredFloat(float v) => new ObscuredFloat { value = v };
		public static implicit operator float(ObscuredFloat v) => v.value;
		public override bool Equals(object o) => o is ObscuredFloat x ? value.Equals(x.value) : value.Equals(o);
		public override int GetHashCode() => value.GetHashCode();
		public override string ToString() => value.ToString();
		public string ToString(string format, IFormatProvider provider) => value.ToString(format, provider);
	}

	[Serializable]
	public struct ObscuredDouble : IFormattable
	{
		private double value;
		public static void SetNewCryptoKey(long key) { }
		public static implicit operator ObscuredDouble(double v) => new ObscuredDouble { value = v };
		public static implicit operator double(ObscuredDouble v) => v.value;
		public override bool Equals(object o) => o is ObscuredDouble x ? value.Equals(x.value) : value.Equals(o);
		public override int GetHashCode() => value.GetHashCode();
		public override string ToString() => value.ToString();
		public string ToString(string format, IFormatProvider provider) => value.ToString(format, provider);
	}

	[Serializable]
	public struct ObscuredString
	{
		/// <summary>
		/// The string is kept unencoded, just as the numeric structs above keep their values.
		/// </summary>
		private string value;
		public static void SetNewCryptoKey(string key) { }
		public static implicit operator ObscuredString(string v) => new ObscuredString { value = v };
		public static implicit operator string(ObscuredString v) => v.value;
		public override bool Equals(object o) => o is ObscuredString x ? value == x.value : Equals(value, o);
		public override int GetHashCode() => value?.GetHashCode() ?? 0;
		public override string ToString() => value;
	}
}
