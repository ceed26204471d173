/*
 * DataTemplate subclass that holds a TileView and returns it through GetTileView.
 */
using AlveMex.App;
using AlveMex.Data;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AlveMex.App.Views;
using Xamarin.Forms.Extended;
using Xamarin.Essentials;

internal sealed class TileTemplate : DataTemplate
{
    private readonly TileView tileView;

    public TileView GetTileView() => this.tileView;
}
