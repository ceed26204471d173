using System.Xml.Serialization;

namespace AlveMex.Upnp
{
    /// <summary>
    /// An UPNP source resource.
    /// </summary>
    public class MediaResource
    {
        /// <summary>
        /// The total amount of bytes.
        /// </summary>
        [XmlAttribute("size")]
        public ulong Size { get; set; }

        /// <summary>
        /// The play duration.
        /// </summary>
        [XmlAttribute("duration")]
        public string Duration { get; set; }

        /// <summary>
        /// Bitrates of videos or audio.
        /// </summary>
        [XmlAttribute("bitrate")]
        public uint Bitrate { get; set; }

        /// <summary>
        /// Sample frequency.
        /// </summary>
        [XmlAttribute("sampleFrequency")]
        public uint SampleFrequency { get; set; }

        /// <summary>
        /// Bits per sample.
        /// </summary>
        [XmlAttribute("bitsPerSample")]
        public uint BitsPerSample { get; set; }

        /// <summary>
        /// The amount of audio tracks.
        /// </summary>
        [XmlAttribute("nrAudioChannels")]
        public uint NumberOfAudioChannels { get; set; }

        /// <summary>
        /// Image width x height of images and videos.
        /// </summary>
        [XmlAttribute("resolution")]
        public string Resolution { get; set; }

        /// <summary>
        /// Color depth of images.
        /// </summary>
        [XmlAttribute("colorDepth")]
        public uint ColorDepth { get; set; }

        /// <summary>
        /// Transport protocol.
        /// </summary>
        [XmlAttribute("protocolInfo")]
        public string ProtocolInfo { get; set; }

        /// <summary>
        /// Status of DRM.
        /// </summary>
        [XmlAttribute("protection")]
        public string Protection { get; set; }

        /// <summary>
        /// The uri to obtain the file using HTTP GET.
        /// </summary>
        [XmlAttribute("importUri")]
        public string ImportUri { get; set; }

        /// <summary>
        /// The resource address.
        /// </summary>
        [XmlText]
        public string Uri { get; set; }

        /// <summary>
        /// Extraneous data attached to the resource.
        /// </summary>
        public string Tag { get; set; }
    }
}
