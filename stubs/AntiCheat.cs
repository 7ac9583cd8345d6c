// Stand-in for the Anti-Cheat Toolkit's obscured types: values kept masked by a random key.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    static class Mask
    {
        static readonly Random random = new Random();
        public static long Key() { lock (random) return random.NextInt64(); }
    }

    /// <summary>
    /// None of these structs overrides ToString, so printing one gives its type name, while the
    /// toolkit's obscured types give the held value's text; they also report tampering to its
    /// cheating detector, which nothing here does.
    /// </summary>
    public struct ObscuredBool
    {
        long key, value;
        public static implicit operator ObscuredBool(bool v) { long k = Mask.Key(); return new ObscuredBool { key = k, value = (v ? 1 : 0) ^ k }; }
        public static implicit operator bool(ObscuredBool o) { return (o.value ^ o.key) != 0; }
    }

    public struct ObscuredInt
    {
        long key, value;
        public static implicit operator ObscuredInt(int v) { long k = Mask.Key(); return new ObscuredInt { key = k, value = v ^ k }; }
        public static implicit operator int(ObscuredInt o) { return (int)(o.value ^ o.key); }
    }

    public struct ObscuredLong
    {
        long key, value;
        public static implicit operator ObscuredLong(long v) { long k = Mask.Key(); return new ObscuredLong { key = k, value = v ^ k }; }
        public static implicit operator long(ObscuredLong o) { return o.value ^ o.key; }
    }

    public struct ObscuredFloat
    {
        long key, value;
        public static implicit operator ObscuredFloat(float v) { long k = Mask.Key(); return new ObscuredFloat { key = k, value = BitConverter.SingleToInt32Bits(v) ^ k }; }
        public static implicit operator float(ObscuredFloat o) { return BitConverter.Int32BitsToSingle((int)(o.value ^ o.key)); }
    }

    public struct ObscuredDouble
    {
        long key, value;
        public static implicit operator ObscuredDouble(double v) { long k = Mask.Key(); return new ObscuredDouble { key = k, value = BitConverter.DoubleToInt64Bits(v) ^ k }; }
        public static implicit operator double(ObscuredDouble o) { return BitConverter.Int64BitsToDouble(o.value ^ o.key); }
    }

    public struct ObscuredString
    {
        char key;
        char[] value;
        public static implicit operator ObscuredString(string v)
        {
            char k = (char)Mask.Key();
            return new ObscuredString { key = k, value = v == null ? null : Array.ConvertAll(v.ToCharArray(), c => (char)(c ^ k)) };
        }
        public static implicit operator string(ObscuredString o)
        {
            char k = o.key;
            return o.value == null ? null : new string(Array.ConvertAll(o.value, c => (char)(c ^ k)));
        }
    }
}
