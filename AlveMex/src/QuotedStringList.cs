/*
 * Reads strings one after another from a packet reader until it has moved length positions past
 * where it started or reaches the end of its data. ToString writes each value in double quotes,
 * separated by spaces.
 */
using System.Collections.Generic;
using System.Text;

sealed class QuotedStringList : PacketBase
{
    public List<string> values;

    public QuotedStringList(PacketReader reader, int length)
    {
        int start = reader.GetPosition();

        this.values = new List<string>();
        // The check runs before each read, so the last string may end past start plus length.
        while (reader.GetPosition() - start < length &&
            reader.GetPosition() < reader.GetLength())
        {
            this.values.Add(reader.ReadString());
        }
    }

    public override string ToString()
    {
        var sb = new System.Text.StringBuilder();
        foreach (var pm in this.values)
        {
            sb.AppendFormat("\"{0}\" ", pm);
        }

        return sb.ToString().TrimEnd();
    }
}
