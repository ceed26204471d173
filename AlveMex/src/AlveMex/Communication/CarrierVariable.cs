/*
 * Exposes the fields of a data record as read-only properties of a device variable, each read
 * through the retyped Data accessor on every access.
 */
using AlveMex.Data;

namespace AlveMex.Communication
{
    internal abstract class CarrierVariable : BaseDeviceVariable
    {
        public string Parent => this.Data.Parent;
        public CarrierCategory Category => this.Data.Category;
        public string Identifier => this.Data.Identifier;
        public string Attribute => this.Data.Attribute;

        /// <summary>
        /// The `as` cast yields null when the record is another type.
        /// </summary>
        public new AlveMex.Data.CarrierVariable Data => base.Data as AlveMex.Data.CarrierVariable;

        public CarrierVariable(AlveMex.Data.CarrierVariable data)
            : base(data)
        {

        }
    }
}
