/*
 * Holds a DNS name with its record type and class and converts them to and from wire form. The
 * PacketReader constructor reads the fields in the same order that ToBytes writes them. That order
 * is the name as length-prefixed labels, then type and class as two-byte values.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;

using static AlveMex.Value;

sealed class DnsRecord
{
    private string name;
    public TYPE RecordType;
    public CLASS RecordClass;

    public DnsRecord(string name, TYPE type, CLASS @class)
    {
        SetName(name);
        RecordType = type;
        RecordClass = @class;
    }

    public DnsRecord(PacketReader reader)
    {
        SetName(reader.ReadDomainName());
        RecordType = (TYPE)reader.ReadUInt16();
        RecordClass = (CLASS)reader.ReadUInt16();
    }

    public string GetName()
    {
        return name;
    }

    /// <summary>
    /// The stored name always ends in a dot, so "example.com" is kept as "example.com.".
    /// </summary>
    public void SetName(string value)
    {
        name = value;
        if (!name.EndsWith(".", StringComparison.Ordinal))
            name += ".";
    }

    private byte[] EncodeName(string value)
    {
        if (!value.EndsWith(".", StringComparison.Ordinal))
            value += ".";

        // The root name "." encodes as a single zero byte.
        if (value == ".")
            return new byte[1];

        // A placeholder is written first and the characters are copied after it. At each dot, the
        // length of the label just copied goes into that label's placeholder, and the dot becomes
        // the next placeholder. The last dot becomes the ending zero, so "a.b." gives
        // 1,'a',1,'b',0.
        var sb = new StringBuilder();
        int length = value.Length;
        sb.Append('\0');
        for (int i = 0, count = 0; i < length; i++, count++)
        {
            sb.Append(value[i]);
            if (value[i] == '.')
            {
                sb[i - count] = (char)(count & 255);
                count = -1;
            }
        }
        sb[sb.Length - 1] = '\0';
        return Encoding.UTF8.GetBytes(sb.ToString());
    }

    public byte[] ToBytes()
    {
        var data = new List<byte>();
        data.AddRange(EncodeName(GetName()));
        data.AddRange(EncodeShort((ushort)RecordType));
        data.AddRange(EncodeShort((ushort)RecordClass));
        return data.ToArray();
    }

    private byte[] EncodeShort(ushort value)
    {
        return BitConverter.GetBytes(ByteOrder.HostToNetwork((short)value));
    }

    public override string ToString()
    {
        return $"{GetName(),-32}\t{RecordClass}\t{RecordType}";
    }
}
