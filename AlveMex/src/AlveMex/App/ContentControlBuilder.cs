/*
 * Builds a page viewer controller from content-control data. The data's nested content becomes the
 * viewer's content, content-control defaults are applied, and Initialize runs last.
 */
using AlveMex.Data;

namespace AlveMex.App
{
    internal class ContentControlBuilder : ViewBuilder<PageViewerController>
    {
        private static PageViewerController CreateView(IContentControl data)
        {
            // Tile pages get the tile-specific viewer; every other IContentControl gets the plain
            // page viewer.
            if (data is AlveMex.Data.AlveMexTilePage) {
                return new TileViewerController();
            } else
            {
                return new PageViewerController();
            }
        }

        public ContentControlBuilder(IContentControl data) :
            base(ContentControlBuilder.CreateView(data), data.FontFamily)
        {
            this.PageController.Control.Content = Create(data.Content).GetView();

            SetContentControlDefaults(this.PageController, data);
            Initialize();
        }
    }
}
