using AlveMex.Data;

namespace AlveMex.Upnp
{
    /// <summary>
    /// A browse item of a media server. Title and IconUri may be filled in after the item is shown,
    /// so changes are notified.
    /// </summary>
    internal class MediaObject : BindableBase, IMediaObject
    {
        private string _title;
        private string _iconUri;
        private bool _isSelected;

        public MediaType MediaType { get; set; }
        public FontSymbol FontIcon { get; set; }
        public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }
        public string SourceVariable { get; set; }
        public string Server { get; set; }
        public string Id { get; set; }
        public string ParentId { get; set; }
        public string IconUri { get => _iconUri; set => SetProperty(ref _iconUri, value); }
        public string Title { get => _title; set => SetProperty(ref _title, value); }
        public string ResourceUri { get; set; }
    }
}
