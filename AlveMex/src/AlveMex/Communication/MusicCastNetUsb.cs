/*
 * Holds a snapshot of network/USB playback status taken from a JSON object. LoadData copies each
 * field as a string via EvaluateJsonPath and derives two values. The album-art URL is made
 * absolute against BaseUri. A thumbs-up/down label is taken from bits of the attribute number.
 * SetBaseUri must be called before LoadData whenever the JSON carries a relative album-art path,
 * because the URL converter reads BaseUri.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections;

namespace AlveMex.Communication
{
    class MusicCastNetUsb
    {
        public string netusb_input { get; private set; }

        public string netusb_playback { get; private set; }

        public string netusb_repeat { get; private set; }

        public string netusb_shuffle { get; private set; }

        public string netusb_play_time { get; private set; }

        public string netusb_total_time { get; private set; }

        public string netusb_artist { get; private set; }

        public string netusb_album { get; private set; }

        public string netusb_track { get; private set; }

        public string netusb_albumart_url { get; private set; }

        public string netusb_albumart_id { get; private set; }

        public string netusb_usb_devicetype { get; private set; }

        public string netusb_auto_stopped { get; private set; }

        public string netusb_attribute { get; private set; }

        public string netusb_feedback { get; private set; }

        internal string NetusbAlbumartUrlConverter(string value)
        {
            if (!string.IsNullOrEmpty(value) && !value.StartsWith("http") && !value.ToUpper().EndsWith("YMF"))
            {
                return BaseUri.AbsoluteUri.TrimEnd('/') + value;
            }

            return string.Empty;
        }

        public Uri BaseUri { get; private set; }

        public void SetBaseUri(Uri baseUri) => BaseUri = baseUri;

        public void LoadData(JObject json)
        {
            netusb_input = json.EvaluateJsonPath("$.input");
            netusb_playback = json.EvaluateJsonPath("$.playback");
            netusb_repeat = json.EvaluateJsonPath("$.repeat");
            netusb_shuffle = json.EvaluateJsonPath("$.shuffle");
            netusb_play_time = json.EvaluateJsonPath("$.play_time");
            netusb_total_time = json.EvaluateJsonPath("$.total_time");
            netusb_artist = json.EvaluateJsonPath("$.artist");
            netusb_album = json.EvaluateJsonPath("$.album");
            netusb_track = json.EvaluateJsonPath("$.track");
            netusb_albumart_url = NetusbAlbumartUrlConverter(json.EvaluateJsonPath("$.albumart_url"));
            netusb_albumart_id = json.EvaluateJsonPath("$.albumart_id");
            netusb_usb_devicetype = json.EvaluateJsonPath("$.usb_devicetype");
            netusb_auto_stopped = json.EvaluateJsonPath("$.auto_stopped");
            netusb_attribute = json.EvaluateJsonPath("$.attribute");
            // Feedback is derived from the same attribute value that is stored raw in
            // netusb_attribute.
            netusb_feedback = NetUsbFeedbackConverter(json.EvaluateJsonPath("$.attribute"));
        }

        /// <summary>
        /// BitArray over an int numbers bits from the least significant, so bit 10 is 1024 (thumbs
        /// up) and bit 11 is 2048 (thumbs down). Up wins when both are set. Examples: 1024 gives
        /// thumbs_up, 3072 also gives thumbs_up, 2048 gives thumbs_down and 0 gives an empty
        /// string. A missing or non-integer value returns null, which keeps it distinct from a
        /// parsed value with neither bit set.
        /// </summary>
        internal string NetUsbFeedbackConverter(string value)
        {
            int attribute;

            if (value != null && int.TryParse(value, out attribute))
            {
                var bits = new BitArray(new int[] { attribute });

                bool up = bits[10];
                bool down = bits[11];

                if (up)
                {
                    return "thumbs_up";
                }
                else if (down)
                {
                    return "thumbs_down";
                }

                return string.Empty;
            }

            return null;
        }
    }
}
