// Stand-in for KNXLib: routing and tunnelling connections that cannot open a KNXnet/IP link here, plus datapoint conversion.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using KNXLib.DPT;

namespace KNXLib
{
    public delegate void KnxEvent(string address, byte[] state);

    public delegate void KnxStatus(string address, byte[] state);

    public delegate void KnxDisconnected();

    /// <summary>
    /// A link to a KNX installation. This stand-in has no KNXnet/IP implementation: Connect
    /// throws NotSupportedException, so the source reports itself disconnected.
    /// </summary>
    public abstract class KnxConnection : IDisposable
    {
        public event KnxEvent KnxEventDelegate;
        public event KnxStatus KnxStatusDelegate;
        public event KnxDisconnected KnxDisconnectedDelegate;

        protected KnxConnection(string host, int port)
        {
            Host = host;
            Port = port;
        }

        public string Host { get; }

        public int Port { get; }

        public Task Connect()
        {
            throw new NotSupportedException("KNXnet/IP is not available");
        }

        public Task Disconnect()
        {
            KnxDisconnectedDelegate?.Invoke();
            return Task.CompletedTask;
        }

        public Task Action(string address, byte[] data, int dataLength)
        {
            throw new NotSupportedException("KNXnet/IP is not available");
        }

        public Task RequestStatus(string address)
        {
            throw new NotSupportedException("KNXnet/IP is not available");
        }

        public void ToDataPoint(string type, string value, out byte[] data, out int dataBits)
        {
            data = DataPointTranslator.ToDataPoint(type, value, out dataBits);
        }

        public object FromDataPoint(string type, byte[] data)
        {
            return DataPointTranslator.FromDataPoint(type, data);
        }

        public void Dispose()
        {
        }
    }

    public class KnxConnectionRouting : KnxConnection
    {
        public KnxConnectionRouting(string host, int port) : base(host, port)
        {
        }
    }

    public class KnxConnectionTunneling : KnxConnection
    {
        public KnxConnectionTunneling(string host, int port) : base(host, port)
        {
        }
    }
}

namespace KNXLib.DPT
{
    /// <summary>
    /// Converts values of the common datapoint types: 1.001 switch (0/1), 5.001 scaling (0-100 %),
    /// 5.010 counter (0-255) and 9.001 temperature (2-byte float).
    /// </summary>
    public static class DataPointTranslator
    {
        static readonly Dictionary<string, string> Datapoints = new Dictionary<string, string>
        {
            { "1.001", "Switch" },
            { "5.001", "Scaling (%)" },
            { "5.010", "Counter (0-255)" },
            { "9.001", "Temperature (°C)" },
        };

        public static IDictionary<string, string> GetDatapoints()
        {
            return Datapoints;
        }

        public static byte[] ToDataPoint(string type, string value, out int dataBits)
        {
            switch (type)
            {
                case "1.001":
                    dataBits = 1;
                    bool on = value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase) || string.Equals(value, "on", StringComparison.OrdinalIgnoreCase);
                    return new[] { (byte)(on ? 1 : 0) };
                case "5.001":
                    dataBits = 8;
                    return new[] { (byte)Math.Round(Math.Max(0, Math.Min(100, double.Parse(value, CultureInfo.InvariantCulture))) * 255 / 100) };
                case "5.010":
                    dataBits = 8;
                    return new[] { byte.Parse(value, CultureInfo.InvariantCulture) };
                case "9.001":
                    dataBits = 16;
                    return EncodeFloat16(double.Parse(value, CultureInfo.InvariantCulture));
                default:
                    throw new NotSupportedException("Datapoint type " + type + " is not supported");
            }
        }

        public static object FromDataPoint(string type, byte[] data)
        {
            switch (type)
            {
                case "1.001":
                    return (data[data.Length - 1] & 1) == 1 ? 1 : 0;
                case "5.001":
                    return Math.Round(data[data.Length - 1] * 100 / 255d);
                case "5.010":
                    return (int)data[data.Length - 1];
                case "9.001":
                    return DecodeFloat16(data[data.Length - 2], data[data.Length - 1]);
                default:
                    throw new NotSupportedException("Datapoint type " + type + " is not supported");
            }
        }

        // KNX 2-byte float: sign, 4-bit exponent, 11-bit mantissa, value = 0.01 * m * 2^e.
        static byte[] EncodeFloat16(double value)
        {
            int mantissa = (int)Math.Round(value * 100);
            int exponent = 0;
            while (mantissa < -2048 || mantissa > 2047)
            {
                mantissa >>= 1;
                exponent++;
            }
            int bits = (mantissa < 0 ? 0x8000 : 0) | (exponent << 11) | (mantissa & 0x07FF);
            return new[] { (byte)(bits >> 8), (byte)bits };
        }

        static double DecodeFloat16(byte high, byte low)
        {
            int bits = (high << 8) | low;
            int mantissa = bits & 0x07FF;
            if ((bits & 0x8000) != 0)
                mantissa -= 2048;
            int exponent = (bits >> 11) & 0x0F;
            return Math.Round(0.01 * mantissa * (1 << exponent), 2);
        }
    }
}
