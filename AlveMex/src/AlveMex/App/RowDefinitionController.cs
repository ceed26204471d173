using AlveMex.App.PropertyControllers;
using Xamarin.Forms;

namespace AlveMex.App
{
/// <summary>
/// Wraps a new RowDefinition so its Height can be driven through the "Height" property.
/// </summary>
internal sealed class RowDefinitionController : ElementController
{
    private readonly ContextControllerBase context;

    public RowDefinitionController(ContextControllerBase context) : base(new RowDefinition())
    {
        this.context = context;
        AddProperty("Height", new GridLengthPropertyController(RowDefinition.HeightProperty));
    }

    public RowDefinition RowDefinition
    {
        get { return (RowDefinition)base.Element; }
    }

    public override ContextControllerBase ContextController
    {
        get { return context; }
    }
}

/// <summary>
/// Wraps a new ColumnDefinition so its Width can be driven through the "Width" property.
/// </summary>
internal sealed class ColumnDefinitionController : ElementController
{
    private readonly ContextControllerBase context;

    public ColumnDefinitionController(ContextControllerBase context) : base(new ColumnDefinition())
    {
        this.context = context;
        AddProperty("Width", new GridLengthPropertyController(ColumnDefinition.WidthProperty));
    }

    public ColumnDefinition ColumnDefinition
    {
        get { return (ColumnDefinition)base.Element; }
    }

    public override ContextControllerBase ContextController
    {
        get { return context; }
    }
}
}
