/*
 * Reads big-endian integers, length-prefixed strings and DNS-style names out of a byte buffer
 * using a movable cursor. Reads past the end yield zero bytes instead of throwing. CreateRecord
 * hands this reader to a record class chosen by record type.
 */
using System.Collections.Generic;
using System.Text;

internal sealed class PacketReader
{
	private byte[] data;
	private int position;

	public PacketReader(byte[] data)
	{
		this.data = data;
		position = 0;
	}

	public PacketReader(byte[] data, int position)
	{
		this.data = data;
		this.position = position;
	}

	public int GetPosition()
	{
		return position;
	}

	public void SetPosition(int position)
	{
		this.position = position;
	}

	public int GetLength()
	{
		if (data == null)
			return 0;
		return data.Length;
	}

	public byte ReadByte()
	{
		// Returning 0 past the end also ends the label loop in ReadName and the length loops.
		if (position >= data.Length)
			return 0;
		return data[position++];
	}

	public ushort ReadUInt16()
	{
		// C# evaluates the operands left to right, so the first byte is the high one: 0x12, 0x34
		// gives 0x1234.
		return (ushort)(ReadByte() << 8 | ReadByte());
	}

	public ushort SkipAndReadUInt16(int count)
	{
		position += count;
		return ReadUInt16();
	}

	public uint ReadUInt32()
	{
		return (uint)ReadUInt16() << 16 | ReadUInt16();
	}

	public string ReadName()
	{
		var bytes = new List<byte>();
		var visited = new HashSet<int>();
		var reader = this;
		int segmentStart = 0;
		int length;
		while ((length = reader.ReadByte()) != 0)
		{
			// A length byte with its top two bits set is a pointer whose 14-bit offset also takes
			// the next byte, so 0xC0 0x0C points to 12. Following the pointer uses a fresh reader,
			// which leaves this reader's position just after the pointer. The visited set stops
			// pointer loops.
			if ((length & 0xC0) == 0xC0)
			{
				int offset = (length & 0x3F) << 8 | reader.ReadByte();
				if (!visited.Add(offset))
					break;
				reader = new PacketReader(data, offset);
				segmentStart = bytes.Count;
				continue;
			}

			while (length > 0)
			{
				bytes.Add(reader.ReadByte());
				length--;
			}
			bytes.Add((byte)'.');
		}

		// A name with no labels, such as a single zero byte, decodes as ".".
		if (bytes.Count == segmentStart)
			bytes.Add((byte)'.');
		return Encoding.UTF8.GetString(bytes.ToArray(), 0, bytes.Count);
	}

	public string ReadString()
	{
		short length = ReadByte();
		var bytes = new List<byte>();
		for (int i = 0; i < length; i++)
			bytes.Add(ReadByte());
		return Encoding.UTF8.GetString(bytes.ToArray(), 0, bytes.Count);
	}

	public byte[] ReadBytes(int count)
	{
		var result = new byte[count];
		for (int i = 0; i < count; i++)
			result[i] = ReadByte();
		return result;
	}

	public PacketBase CreateRecord(RecordType type, int length)
	{
		switch (type)
		{
			case RecordType.A:
				return new ARecord(this);
			case RecordType.PTR:
				return new PtrRecord(this);
			case RecordType.TXT:
				// TXT is the only type that receives the record length, which it needs because its
				// strings fill the record data.
				return new QuotedStringList(this, length);
			case RecordType.AAAA:
				return new Ipv6Address(this);
			case RecordType.SRV:
				return new SrvRecord(this);
			case RecordType.NSEC:
				return new NsecRecord(this);
			default:
				return new LengthPrefixedPacket(this);
		}
	}
}
