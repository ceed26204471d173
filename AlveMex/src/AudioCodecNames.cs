/// <summary>
/// Shared read-only identifier strings for three audio codecs, kept in one place.
/// </summary>
internal static class AudioCodecNames
{
	public static readonly string AacPlusCodec = "aacplus";
	public static readonly string Mp3Codec = "mp3";
	public static readonly string Mp3HiFiCodec = "mp3-hifi";
}
