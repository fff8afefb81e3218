// Stand-in for java.lang.Long of the Android host: a boxed long, as the implicit conversion from
// long to Java.Lang.Object gives it; Convert reads it back.
using System;

namespace Java.Lang
{
    /// <summary>
    /// Wraps a long that Convert reads back through IConvertible; narrowing conversions throw
    /// OverflowException when out of range, and DateTime always throws.
    /// </summary>
    public sealed class Long : Object, IConvertible
    {
        readonly long value;
        public Long(long value) { this.value = value; }
        public override string ToString() => value.ToString();
        public TypeCode GetTypeCode() => TypeCode.Int64;
        public bool ToBoolean(IFormatProvider p) => value != 0;
        public byte ToByte(IFormatProvider p) => Convert.ToByte(value);
        public char ToChar(IFormatProvider p) => Convert.ToChar(value);
        public DateTime ToDateTime(IFormatProvider p) => throw new InvalidCastException();
        public decimal ToDecimal(IFormatProvider p) => value;
        public double ToDouble(IFormatProvider p) => value;
        public short ToInt16(IFormatProvider p) => Convert.ToInt16(value);
        public int ToInt32(IFormatProvider p) => Convert.ToInt32(value);
        public long ToInt64(IFormatProvider p) => value;
        public sbyte ToSByte(IFormatProvider p) => Convert.ToSByte(value);
        public float ToSingle(IFormatProvider p) => value;
        public string ToString(IFormatProvider p) => value.ToString(p);
        public object ToType(Type t, IFormatProvider p) => Convert.ChangeType(value, t, p);
        public ushort ToUInt16(IFormatProvider p) => Convert.ToUInt16(value);
        public uint ToUInt32(IFormatProvider p) => Convert.ToUInt32(value);
        public ulong ToUInt64(IFormatProvider p) => Convert.ToUInt64(value);
    }

    public partial class Object
    {
        public static implicit operator Object(long value) => new Long(value);
    }
}
