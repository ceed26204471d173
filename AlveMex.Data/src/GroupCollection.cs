/*
 * A named, titled set of Group items stored as XML attributes plus repeated Group elements. Title,
 * PageTitle and IconSource are computed over the stored fields, and the OnPropertyChanged override
 * keeps their notifications in step with the fields they read.
 */
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace AlveMex.Data
{
	public class GroupCollection : BindableBase, INameAndIcon
	{
		private string name;
		[XmlAttribute]
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				SetProperty(ref name, value);
			}
		}

		private string displayName;
		[XmlAttribute]
		public string DisplayName
		{
			get
			{
				return displayName;
			}
			set
			{
				SetProperty(ref displayName, value);
			}
		}

		private string icon;
		[XmlAttribute]
		public string Icon
		{
			get
			{
				return icon;
			}
			set
			{
				SetProperty(ref icon, value);
			}
		}

		[XmlIgnore]
		[Browsable(false)]
		public string Title
		{
			get
			{
				return displayName;
			}
		}

		/// <summary>
		/// The title of the page that shows this collection: its DisplayName, like Title.
		/// </summary>
		[XmlIgnore]
		[Browsable(false)]
		public string PageTitle
		{
			get
			{
				return displayName;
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

		private string backgroundImage;
		[XmlAttribute]
		public string BackgroundImage
		{
			get
			{
				return backgroundImage;
			}
			set
			{
				SetProperty(ref backgroundImage, value);
			}
		}

		/// <summary>
		/// Each Group is written as a sibling Group element with no wrapper; with no initializer,
		/// the list is null until it is deserialized or assigned.
		/// </summary>
		[XmlElement("Group", typeof(Group))]
		[Browsable(false)]
		public ExtendedObservableCollection<Group> Groups { get; set; }

		/// <summary>
		/// Cascades notifications: a DisplayName change also announces Title and PageTitle, and an
		/// Icon change announces IconSource. The re-entrant calls pass names that match neither
		/// branch, so the cascade stops after one level.
		/// </summary>
		protected override void OnPropertyChanged([CallerMemberName]string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);

			if (propertyName == nameof(DisplayName))
			{
				OnPropertyChanged(nameof(Title));
				OnPropertyChanged(nameof(PageTitle));
			}
			else if (propertyName == nameof(Icon))
			{
				OnPropertyChanged(nameof(IconSource));
			}
		}
	}
}
