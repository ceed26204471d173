/*
 * Adds nothing to its base class; the constructor only hands the data object to it.
 */
using AlveMex.Data;

namespace AlveMex.Communication
{
    class AssureLinkClient : MyQGateway
    {
        public AssureLinkClient(Data.MyQGateway data) : base(data)
        {
        }
    }
}
