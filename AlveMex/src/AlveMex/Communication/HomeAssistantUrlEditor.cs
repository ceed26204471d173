namespace AlveMex.Communication
{
	using System;
	using System.Threading;
	using System.Threading.Tasks;
	using AlveMex.Data;
	using String = System.String;

	/// <summary>
	/// Settings editor that shows only the InternalUrl property, labelled "URL". On save it
	/// normalises that URL and then validates it through the owning HomeAssistant object.
	/// </summary>
	internal class HomeAssistantUrlEditor : DefaultEditor
	{
		public override String Title => "Home Assistant";

		public HomeAssistant HomeAssistant { get; private set; }

		public HomeAssistantUrlEditor(HomeAssistant homeAssistant) : base(homeAssistant.Data) => this.HomeAssistant = homeAssistant;

		public void Reset() => this.HomeAssistant = null;

		/// <summary>
		/// The visible argument is ignored. Only InternalUrl is ever shown.
		/// </summary>
		public override Boolean IsVisible(String propertyName, Boolean visible) => propertyName == "InternalUrl";

		public override String GetLabel(String propertyName, String defaultLabel) => propertyName == "InternalUrl" ? "URL" : defaultLabel;

		public override async Task<Boolean> Save(CancellationToken cancellationToken)
		{
			var builder = new UriBuilder(this.HomeAssistant.Data.InternalUrl) { Path = String.Empty };
			this.HomeAssistant.Data.InternalUrl = builder.Uri.AbsoluteUri.TrimEnd('/');
			// Exceptions from validation propagate out of Save, so true is returned only after
			// validation completes.
			await this.HomeAssistant.ValidateInternalUrl(cancellationToken);
			// Don't allow procedings without validating InternalUrl
			return true;
		}
	}
}
