/*
 * Wraps a KNX variable's data record and exposes its datapoint type and its read and write
 * addresses from the typed data. RequestedValue is separate state that is kept on this object and
 * not on the data.
 */
using AlveMex.Data;

namespace AlveMex.Communication
{
    class KnxVariable : BaseDeviceVariable
    {
        public string DatapointType
        {
            get
            {
                return Data.DatapointType;
            }
        }

        public string ReadAddress
        {
            get
            {
                return Data.ReadAddress;
            }
        }

        public string WriteAddress
        {
            get
            {
                return Data.WriteAddress;
            }
        }

        /// <summary>
        /// Hides the base Data with a typed view. The as-cast yields null when the base data is not
        /// a Data.KnxVariable, and the three properties above then throw NullReferenceException.
        /// </summary>
        public new Data.KnxVariable Data
        {
            get
            {
                return base.Data as Data.KnxVariable;
            }
        }

        public string RequestedValue { get; set; }

        public KnxVariable(Data.KnxVariable data) : base(data)
        {
        }
    }
}
