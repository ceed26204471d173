using System;

namespace Heijden.DNS
{
    /// <summary>
    /// OPCode enum is defined in RFC 1035 but updated with RFC 1996 (NOTIFY) and RFC 2136 (UPDATE)
    /// </summary>
    enum OPCode
    {
        /// <summary>
        /// A standard query (QUERY)
        /// </summary>
        Query = 0,
        /// <summary>
        /// An inverse query (IQUERY) Obsolete, RFC3425
        /// </summary>
        IQUERY = 1,
        /// <summary>
        /// A server status request (STATUS)
        /// </summary>
        Status = 2,
        /// <summary>
        /// 3-15 Reserved for future use
        /// </summary>
        RESERVED3 = 3,
        /// <summary>
        /// [RFC1996]
        /// </summary>
        Notify = 4,
        /// <summary>
        /// [RFC2136]
        /// </summary>
        Update = 5,
        /// <summary>
        /// The opcode field is 4 bits wide, so 6 to 15 are defined only so that any received value
        /// still maps to a named member.
        /// </summary>
        RESERVED6 = 6,
        RESERVED7 = 7,
        RESERVED8 = 8,
        RESERVED9 = 9,
        RESERVED10 = 10,
        RESERVED11 = 11,
        RESERVED12 = 12,
        RESERVED13 = 13,
        RESERVED14 = 14,
        RESERVED15 = 15,
    }
}
