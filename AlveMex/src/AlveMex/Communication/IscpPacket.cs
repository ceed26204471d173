using System;
using System.Net;
using System.Text;
using System.IO;

using System.Threading;
using System.Threading.Tasks;
using static System.Net.IPAddress;

namespace AlveMex.Communication {
  ///<summary>
  ///Represents one packet of the ISCP protocol
  ///</summary>
  internal class IscpPacket {
    public byte Version { get; }
    public string Message { get; }

    public IscpPacket(string message,byte version = 0x01) {
      Message = message;
      Version = version;
    }

    /// <summary>
    /// Layout is "ISCP", then the header size 16 and the content length as big-endian ints, then
    /// the version and three zero bytes, then the message. A 7-byte message gives 23 bytes.
    /// </summary>
    internal byte[] GetBytes() {

      //get all the bytes for our headers
      byte[] headerMagicBytes = Encoding.UTF8.GetBytes("ISCP");
      byte[] messageBytes = Encoding.UTF8.GetBytes(Message);
      // Converting before BitConverter yields big-endian bytes whatever the host byte order.
      byte[] headerLengthBytes = BitConverter.GetBytes(HostToNetworkOrder(16));
      byte[] contentLengthBytes = BitConverter.GetBytes(HostToNetworkOrder(messageBytes.Length));
      byte[] restOfTheHeaderBytes = new byte[] { Version,0x00,0x00,0x00 };

      //Copy them all together
      byte[] bytes = new byte[16 + messageBytes.Length];
      headerMagicBytes.CopyTo(bytes,0);
      headerLengthBytes.CopyTo(bytes,4);
      contentLengthBytes.CopyTo(bytes,8);
      restOfTheHeaderBytes.CopyTo(bytes,12);
      messageBytes.CopyTo(bytes,16);

      return bytes;
    }

    ///<summary>
    ///Returns the ISCP command code part from the message
    ///</summary>
    public string GetCode() {
      // Skips the first two characters and throws when the message is shorter than five
      // characters.
      return Message.Substring(2,3);
    }

    ///<summary>
    ///Return the state (aka parameter part) from the message and sanitizes whitespace chars
    ///</summary>
    public string GetState() {
      // Trailing 0x1A, CR and LF are stripped. Throws when the message is shorter than five
      // characters.
      return Message.Substring(5).TrimEnd(new char[] { '\x1A','\r','\n' });
    }

    ///<summary>
    ///Reads a full packet from a stream
    ///</summary>
    internal static async Task<IscpPacket> Read(Stream stream,CancellationToken cancellationToken) {

      //first: header
      byte[] headerBytes = await stream.ReadBytes(16,cancellationToken);

      //read the length of the content from the 8th byte
      int contentLength = NetworkToHostOrder(BitConverter.ToInt32(headerBytes,8));
      // A length with the high bit set is rejected here rather than passed to ReadBytes.
      if(contentLength < 0) {
        throw new FormatException("Invalid ISCP content length");
      }
      //read the version from the 12th byte
      byte version = headerBytes[12];

      //now read the content
      byte[] contentBytes = await stream.ReadBytes(contentLength,cancellationToken);

      //create and return the packet
      return new IscpPacket(Encoding.UTF8.GetString(contentBytes),version);
    }

    ///<summary>
    ///Parses an isci packet from a byte array
    ///</summary>
    internal static IscpPacket Read(byte[] bytes) {
      if(bytes == null || bytes.Length < 16) {
        throw new FormatException("ISCP packet is shorter than its header");
      }
      int contentLength = NetworkToHostOrder(BitConverter.ToInt32(bytes,8));
      // The length must fit within the bytes after the header, and any bytes beyond it are
      // ignored.
      if(contentLength < 0 || contentLength > bytes.Length - 16) {
        throw new FormatException("Invalid ISCP content length");
      }
      byte version = bytes[12];

      return new IscpPacket(Encoding.UTF8.GetString(bytes,16,contentLength),version);
    }

  }


}
