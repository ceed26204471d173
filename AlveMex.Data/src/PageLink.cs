/*
 * A page link with its own INotifyPropertyChanged: FileName and Name are XML attributes, Title is
 * an unsaved alias of Name, and each setter notifies only when the value differs.
 */
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace AlveMex.Data
{
	public class PageLink : INotifyPropertyChanged
	{
		private string fileNameValue;
		[XmlAttribute]
		public string FileName
		{
			get
			{
				return fileNameValue;
			}
			set
			{
				if (value != fileNameValue)
				{
					fileNameValue = value;
					NotifyPropertyChanged();
				}
			}
		}

		private string nameValue;
		[XmlAttribute]
		public string Name
		{
			get
			{
				return nameValue;
			}
			set
			{
				if (value != nameValue)
				{
					nameValue = value;
					NotifyPropertyChanged();
					// Title reads nameValue, so listeners bound to Title need this second
					// notification.
					NotifyPropertyChanged(nameof(Title));
				}
			}
		}

		[XmlIgnore]
		public string Title
		{
			get
			{
				return nameValue;
			}
		}

		/// <summary>
		/// Has no DefaultValue, so XmlSerializer writes it even when it is true.
		/// </summary>
		[XmlAttribute]
		public bool AutoScale { get; set; } = true;

		public PageLink()
		{
		}

		/// <summary>
		/// The argument becomes FileName; Name and Title stay null.
		/// </summary>
		public PageLink(string name)
		{
			FileName = name;
		}

		public event PropertyChangedEventHandler PropertyChanged;
		private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
