/*
 * Exposes a Netatmo device's variables as an enumerable.
 */
using System.Collections.Generic;

namespace AlveMex.Communication
{
    internal interface INetatmoDevice
    {
        IEnumerable<NetatmoVariable> Variables { get; }
    }
}
