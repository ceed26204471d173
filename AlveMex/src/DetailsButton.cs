/*
 * Passes a new ContentButton to its base and navigates the app's navigator to its details page
 * name.
 */
using System.Threading.Tasks;
using Xamarin.Forms.Extended;

internal sealed class DetailsButton : PaddingBehavior
{
	public DetailsButton() : base(new ContentButton())
	{
	}

	public async Task OpenDetails()
	{
		await AlveMex.App.App.Current.GetNavigator().NavigateAsync(this.GetDetailsPageName());
	}
}
