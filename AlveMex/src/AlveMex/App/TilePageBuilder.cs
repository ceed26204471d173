/*
 * Builds a tile view controller for one device. The controller records the device name as its
 * context and registers itself under the tile's name. It takes its content from the data, then
 * receives content-control defaults and a height default before initialization.
 */
namespace AlveMex.App
{
    internal class TilePageBuilder : ViewBuilder<TileViewController>
    {
        public TilePageBuilder(string deviceName, Data.AlveMexTilePage data, bool fromDeviceGroup, string tileHeight) :
            base(new TileViewController(fromDeviceGroup), data.FontFamily)
        {
            this.PageController.DeviceContext = deviceName;
            // The tile's root is found by its x:Name (e.g. "Tile" for a MethodAction OpenDetails).
            if (!string.IsNullOrEmpty(data.Name))
                this.PageController.Children[data.Name] = this.PageController;
            // The data is cast to ContentControlBase to reach its Content.
            this.PageController.Control.Content = Create(((Data.ContentControlBase)data).Content).GetView();

            SetContentControlDefaults(this.PageController, data);
      
            // The height default comes from the tileHeight argument rather than from the tile
            // data.
            this.PageController.SetPropertyDefault(
                nameof(this.PageController.Height),
                CreatePropertyValue(tileHeight));
            Initialize();
        }
    }
}
