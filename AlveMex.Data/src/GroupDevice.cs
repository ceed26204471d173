/*
 * Links a saved device name to a runtime IDevice: only DeviceName is serialized, as element text,
 * while DisplayName and Icon are read live from Device. The Device setter moves the
 * PropertyChanged subscription to the new device and re-announces the derived properties, and
 * OnDevicePropertyChanged relays the device's own DisplayName and Icon changes.
 */
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;

namespace AlveMex.Data
{
	public class GroupDevice : BindableBase, INameAndIcon
	{
		private string deviceName;
		[XmlText]
		[Browsable(false)]
		public string DeviceName
		{
			get
			{
				return deviceName;
			}
			set
			{
				// Name mirrors DeviceName, so it is announced only when SetProperty reports an
				// actual change.
				if (SetProperty(ref deviceName, value))
				{
					OnPropertyChanged(nameof(Name));
				}
			}
		}

		/// <summary>
		/// The device name under the name devices use; not saved twice.
		/// </summary>
		[XmlIgnore]
		[Browsable(false)]
		public string Name
		{
			get
			{
				return DeviceName;
			}
		}

		IDevice _device;
		[XmlIgnore]
		public IDevice Device
		{
			get
			{
				return _device;
			}
			// Unsubscribing the old device first stops it from raising events on this object after
			// it is replaced; assigning the same device does nothing.
			set
			{
				if (_device != value)
				{
					if (_device != null)
					{
						_device.PropertyChanged -= OnDevicePropertyChanged;
					}
					_device = value;
					if (_device != null)
					{
						_device.PropertyChanged += OnDevicePropertyChanged;
					}
					OnPropertyChanged(nameof(DisplayName));
					OnPropertyChanged(nameof(Icon));
					OnPropertyChanged(nameof(IconSource));
				}
			}
		}

		void OnDevicePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var propertyName = e.PropertyName;
			if (propertyName == nameof(DisplayName))
			{
				OnPropertyChanged(nameof(DisplayName));
			}
			else if (propertyName == nameof(Icon))
			{
				OnPropertyChanged(nameof(Icon));
				OnPropertyChanged(nameof(IconSource));
			}
		}

		[XmlIgnore]
		public string DisplayName
		{
			get
			{
				// Null until Device is assigned, since nothing here resolves DeviceName to a
				// device.
				return Device?.DisplayName;
			}
		}

		[XmlIgnore]
		public string Icon
		{
			get
			{
				return Device?.Icon;
			}
		}

		[XmlIgnore]
		[Browsable(false)]
		public INameAndIcon IconSource
		{
			get
			{
				return this;
			}
		}
	}
}
