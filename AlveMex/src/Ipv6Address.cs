/// <summary>
/// Reads eight 16-bit values and formats them as colon-separated lowercase hex groups, without
/// leading zeros or zero-run compression.
/// </summary>
internal sealed class Ipv6Address : PacketBase
{
    public string Address;

    public Ipv6Address(PacketReader reader)
    {
        Address = string.Format("{0:x}:{1:x}:{2:x}:{3:x}:{4:x}:{5:x}:{6:x}:{7:x}",
            reader.ReadUInt16(), reader.ReadUInt16(), reader.ReadUInt16(), reader.ReadUInt16(),
            reader.ReadUInt16(), reader.ReadUInt16(), reader.ReadUInt16(), reader.ReadUInt16());
    }

    public override string ToString()
    {
        return Address.ToString();
    }
}
