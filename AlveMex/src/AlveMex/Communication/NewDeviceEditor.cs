/*
 * Edits a NewDevice record and offers the existing devices, labelled by display name, as the
 * choices for its Device property.
 */
using AlveMex.Data;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Linq;
using DeviceData = AlveMex.Data.Device;
using DeviceTypeEnumeration = AlveMex.Data.DeviceTypeEnum;
using FontSymbol = AlveMex.Data.FontSymbol;
using NewDeviceData = AlveMex.Data.NewDevice;

namespace AlveMex.Communication
{
	class NewDeviceEditor : DefaultEditor
	{
		public override string Title => "Device";
		CollectionForEditor _objects = new CollectionForEditor();

		public NewDeviceEditor(BaseDeviceSource source, NewDeviceData variableData, IEnumerable<DeviceData> objects) : base(variableData)
		{
			// Each device becomes one item holding the Device itself and its DisplayName as label.
			_objects.AddRange(objects?.Select(d => new CollectionForEditorItem(d, d.DisplayName)));
		}

		public override CollectionForEditor GetItemsSource(string propertyName)
		{
			if (propertyName == nameof(NewDeviceData.Device))
			{
				return _objects;
			}

			// Every property other than Device gets no item list.
			return null;
		}
	}
}
