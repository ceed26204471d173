using Xamarin.Forms.Extended;
using AlveMex.App;
using AlveMex.App.PropertyControllers;

/// <summary>
/// Binds a SelectorItem's Text, Icon, Value and IsSelected by name through per-property converters
/// and keeps the item source it was built with.
/// </summary>
internal sealed class ListItemController : ElementController
{
    private readonly ContextControllerBase _source;

    public ListItemController(Selector parent, ContextControllerBase source) : base(new SelectorItem(parent))
    {
        this._source = source;
        
        this.AddProperty("Text", new TextPropertyController(SelectorItem.TextProperty));
        this.AddProperty("Icon", new ImageSourcePropertyController(SelectorItem.IconProperty));
        this.AddProperty("Value", new ObjectPropertyController(SelectorItem.ValueProperty));
        this.AddProperty("IsSelected", new BooleanPropertyController(SelectorItem.IsSelectedProperty));
    }

    /// <summary>
    /// The cast goes through object, so a mismatched element type fails here at runtime rather than
    /// at compile time.
    /// </summary>
    public SelectorItem Item()
    {
        return (SelectorItem)(object) base.Element;
    }
    
    public override ContextControllerBase ContextController => this._source;
}
