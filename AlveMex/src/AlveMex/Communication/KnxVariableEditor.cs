/*
 * Supplies a variable editor for KNX variables whose only choice list is the set of datapoint
 * types, taken from the KNXLib translator.
 */
using System.Collections.Generic;
using System.Linq;
using KNXLib.DPT;

using AlveMex.Communication;
using AlveMex.Data;

namespace AlveMex.Communication
{
    class KnxVariableEditor : DefaultVariableEditor
    {
        private AlveMex.Data.CollectionForEditor _datapointTypes = new AlveMex.Data.CollectionForEditor();

        public KnxVariableEditor(BaseDeviceSource source, AlveMex.Data.BaseDeviceVariable variableData) : base(source, variableData)
        {
            // Each translator entry becomes an item built from its key and value, with a null
            // third argument. The list is filled once here, so GetItemsSource returns the same
            // instance on every call.
            _datapointTypes.AddRange(DataPointTranslator.GetDatapoints().Select(x => new AlveMex.Data.CollectionForEditorItem(x.Key, x.Value, null)));
        }

        public override AlveMex.Data.CollectionForEditor GetItemsSource(string propertyName)
        {
            // Only DatapointType gets a list. Any other property name, including null, returns
            // null.
            if (propertyName == "DatapointType")
            {
                return _datapointTypes;
            }

            return null;
        }
    }
}
