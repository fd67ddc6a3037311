// Stand-in for the old synchronous Apache Thrift C# library: the struct and field protocol calls,
// a binary protocol over a stream transport, skipping of unknown fields and protocol errors.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Thrift.Transport;

namespace Thrift
{
    public class TException : Exception
    {
        public TException(string message) : base(message) { }
    }
}

namespace Thrift.Collections
{
    public class THashSet<T> : HashSet<T> { }
}

namespace Thrift.Transport
{
    public abstract class TTransport
    {
        public abstract void Write(byte[] buf, int off, int len);
        public abstract void ReadAll(byte[] buf, int off, int len);
    }

    public class TStreamTransport : TTransport
    {
        readonly Stream input, output;

        public TStreamTransport(Stream input, Stream output) { this.input = input; this.output = output; }

        public override void Write(byte[] buf, int off, int len) { output.Write(buf, off, len); }

        public override void ReadAll(byte[] buf, int off, int len)
        {
            // The end of the stream raises a plain TException here, where the library's transport
            // throws its TTransportException.
            try { input.ReadExactly(buf, off, len); }
            catch (EndOfStreamException) { throw new TException("Cannot read, end of stream"); }
        }
    }
}

namespace Thrift.Protocol
{
    public interface TBase
    {
        void Read(TProtocol iprot);
        void Write(TProtocol oprot);
    }

    public enum TType : byte { Stop = 0, Void = 1, Bool = 2, Byte = 3, Double = 4, I16 = 6, I32 = 8, I64 = 10, String = 11, Struct = 12, Map = 13, Set = 14, List = 15 }

    public struct TField
    {
        public TField(string name, TType type, short id) { Name = name; Type = type; ID = id; }
        public string Name { get; set; }
        public TType Type { get; set; }
        public short ID { get; set; }
    }

    public struct TStruct
    {
        public TStruct(string name) { Name = name; }
        public string Name { get; set; }
    }

    public class TProtocolException : TException
    {
        public const int INVALID_DATA = 1, NEGATIVE_SIZE = 2;
        public int Type { get; }

        public TProtocolException(int type) : this(type, "Protocol error " + type) { }
        public TProtocolException(int type, string message) : base(message) { Type = type; }
    }

    /// <summary>
    /// Only struct, field and scalar calls exist here; the library's protocol also has message,
    /// list, set, map and binary calls.
    /// </summary>
    public abstract class TProtocol
    {
        protected TProtocol(TTransport trans) { Transport = trans; }
        public TTransport Transport { get; }

        public abstract void WriteStructBegin(TStruct struc);
        public abstract void WriteStructEnd();
        public abstract void WriteFieldBegin(TField field);
        public abstract void WriteFieldEnd();
        public abstract void WriteFieldStop();
        public abstract void WriteBool(bool b);
        public abstract void WriteByte(sbyte b);
        public abstract void WriteI16(short i16);
        public abstract void WriteI32(int i32);
        public abstract void WriteI64(long i64);
        public abstract void WriteDouble(double d);
        public abstract void WriteString(string s);
        public abstract TStruct ReadStructBegin();
        public abstract void ReadStructEnd();
        public abstract TField ReadFieldBegin();
        public abstract void ReadFieldEnd();
        public abstract bool ReadBool();
        public abstract sbyte ReadByte();
        public abstract short ReadI16();
        public abstract int ReadI32();
        public abstract long ReadI64();
        public abstract double ReadDouble();
        public abstract string ReadString();
    }

    public class TBinaryProtocol : TProtocol
    {
        readonly byte[] buf = new byte[8];

        public TBinaryProtocol(TTransport trans) : base(trans) { }

        void Put(int len) { Transport.Write(buf, 0, len); }
        byte[] Get(int len) { Transport.ReadAll(buf, 0, len); return buf; }

        public override void WriteStructBegin(TStruct struc) { }
        public override void WriteStructEnd() { }
        public override void WriteFieldBegin(TField field) { WriteByte((sbyte)field.Type); WriteI16(field.ID); }
        public override void WriteFieldEnd() { }
        public override void WriteFieldStop() { WriteByte((sbyte)TType.Stop); }
        public override void WriteBool(bool b) { WriteByte((sbyte)(b ? 1 : 0)); }
        public override void WriteByte(sbyte b) { buf[0] = (byte)b; Put(1); }
        public override void WriteI16(short i16) { BinaryPrimitives.WriteInt16BigEndian(buf, i16); Put(2); }
        public override void WriteI32(int i32) { BinaryPrimitives.WriteInt32BigEndian(buf, i32); Put(4); }
        public override void WriteI64(long i64) { BinaryPrimitives.WriteInt64BigEndian(buf, i64); Put(8); }
        public override void WriteDouble(double d) { WriteI64(BitConverter.DoubleToInt64Bits(d)); }

        public override void WriteString(string s)
        {
            // A null string is written as an empty one here; the library hands it to the UTF-8
            // encoder, which throws on null.
            var bytes = Encoding.UTF8.GetBytes(s ?? "");
            WriteI32(bytes.Length);
            Transport.Write(bytes, 0, bytes.Length);
        }

        public override TStruct ReadStructBegin() { return new TStruct(""); }
        public override void ReadStructEnd() { }

        public override TField ReadFieldBegin()
        {
            var type = (TType)ReadByte();
            return new TField("", type, type == TType.Stop ? (short)0 : ReadI16());
        }

        public override void ReadFieldEnd() { }
        public override bool ReadBool() { return ReadByte() == 1; }
        public override sbyte ReadByte() { return (sbyte)Get(1)[0]; }
        public override short ReadI16() { return BinaryPrimitives.ReadInt16BigEndian(Get(2)); }
        public override int ReadI32() { return BinaryPrimitives.ReadInt32BigEndian(Get(4)); }
        public override long ReadI64() { return BinaryPrimitives.ReadInt64BigEndian(Get(8)); }
        public override double ReadDouble() { return BitConverter.Int64BitsToDouble(ReadI64()); }

        public override string ReadString()
        {
            int len = ReadI32();
            if (len < 0) throw new TProtocolException(TProtocolException.NEGATIVE_SIZE);
            var bytes = new byte[len];
            Transport.ReadAll(bytes, 0, len);
            return Encoding.UTF8.GetString(bytes);
        }
    }

    public static class TProtocolUtil
    {
        public static void Skip(TProtocol prot, TType type)
        {
            switch (type)
            {
                case TType.Bool: prot.ReadBool(); break;
                case TType.Byte: prot.ReadByte(); break;
                case TType.I16: prot.ReadI16(); break;
                case TType.I32: prot.ReadI32(); break;
                case TType.I64: prot.ReadI64(); break;
                case TType.Double: prot.ReadDouble(); break;
                case TType.String: prot.ReadString(); break;
                case TType.Struct:
                    prot.ReadStructBegin();
                    for (var f = prot.ReadFieldBegin(); f.Type != TType.Stop; f = prot.ReadFieldBegin())
                    {
                        Skip(prot, f.Type);
                        prot.ReadFieldEnd();
                    }
                    prot.ReadStructEnd();
                    break;
                // Maps, sets and lists throw here, while the library's Skip reads past them as
                // well.
                default: throw new TProtocolException(TProtocolException.INVALID_DATA, "Cannot skip type " + type);
            }
        }
    }
}
