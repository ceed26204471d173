using Xamarin.Forms.Extended;

/// <summary>
/// Binds a SelectorItem's Text, Icon, Value and IsSelected by name through per-property converters
/// and keeps the item source it was built with.
/// </summary>
internal sealed class SelectorItemBindings : ElementHost
{
    private readonly BehaviorBase _source;

    public SelectorItemBindings(Selector parent, BehaviorBase source) : base(new SelectorItem(parent))
    {
        this._source = source;
        
        this.Register("Text", new PropertyBoundBehavior(SelectorItem.TextProperty));
        this.Register("Icon", new ImageSourceConverter(SelectorItem.IconProperty));
        this.Register("Value", new AnyPropertyConverter(SelectorItem.ValueProperty));
        this.Register("IsSelected", new BoolStringConverter(SelectorItem.IsSelectedProperty));
    }

    /// <summary>
    /// The cast goes through object, so a mismatched element type fails here at runtime rather than
    /// at compile time.
    /// </summary>
    public SelectorItem Item()
    {
        return (SelectorItem)(object) base.PreserveAndGet();
    }
    
    public override BehaviorBase ItemSource()
    {
        return this._source;
    }
}
