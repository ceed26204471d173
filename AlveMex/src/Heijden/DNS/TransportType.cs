/*
 * Internal choice of DNS transport, UDP or TCP; Udp is the zero default.
 */
namespace Heijden.DNS
{
	internal enum TransportType
	{
		Udp,
		Tcp,
	}
}
