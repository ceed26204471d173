/*
 * Wraps a received MQTT payload for scripts. It exposes the length, reads and writes of single
 * bytes, and a UTF-8 string decoded on first request and then cached.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace AlveMex.Communication
{
    internal class JSMqttPayload
    {
        private readonly byte[] _payloadBytes;

        private string _payloadString;

        public JSMqttPayload(byte[] data)
        {
            this._payloadBytes = data;
        }

        [ObfuscationAttribute(Feature = "renaming", Exclude = true)]
        public int length => this._payloadBytes.Length;

        [ObfuscationAttribute(Feature = "renaming", Exclude = true)]
        public byte this[int index]
        {
            get => this._payloadBytes[index];
            set => this._payloadBytes[index] = value;
        }

        [ObfuscationAttribute(Feature = "renaming", Exclude = true)]
        public string toString()
        {
            // Decodes the whole array once and reuses the stored string on later calls. A null
            // byte array yields null.
            if (this._payloadString == null && this._payloadBytes != null)
                this._payloadString = Encoding.UTF8.GetString(this._payloadBytes, 0, this._payloadBytes.Length);

            return this._payloadString;
        }

        public override string ToString()
        {
            return this.toString();
        }
    }
}
