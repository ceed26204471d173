/*
 * Exposes a join type and join number from a data record as read-only properties, read through
 * Data on each access.
 */
using AlveMex.Data;

namespace AlveMex.Communication
{
    internal class CrestronControllerVariable : BaseDeviceVariable
    {
        public CrestronJoinType JoinType => this.Data.JoinType;
        public int JoinNumber => this.Data.JoinNumber;

        /// <summary>
        /// Hides the base Data with a narrowed type.
        /// </summary>
        public new AlveMex.Data.CrestronControllerVariable Data => base.Data as AlveMex.Data.CrestronControllerVariable;

        public CrestronControllerVariable(AlveMex.Data.CrestronControllerVariable data)
            : base(data)
        {

        }
    }
}
