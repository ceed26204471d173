using AlveMex.App.PropertyControllers;
using AlveMex.App.Views;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using GridView = Xamarin.Forms.Extended.GridView;

namespace AlveMex.App
{
    /// <summary>
    /// A list to choose from (ComboBox, GridView). ItemsSource is the bound JSON text or list, or
    /// the items written in the page ("[DEFAULT]", also used when no ItemsSource is set). A choice
    /// of the user is written to the variables bound to SelectedValue and SelectedIndex.
    /// </summary>
    internal abstract class SelectorController : ViewController
    {
        public Selector Selector => (Selector)View;

        public string TextMemberPath { get; }

        public string SelectedValuePath { get; }

        public string IconMemberPath { get; }

        /// <summary>
        /// The items of the page markup, filled by the page builder before the selector starts.
        /// </summary>
        public List<SelectorItem> DefaultItems { get; } = new List<SelectorItem>();

        protected SelectorController(Selector selector, Data.BaseSelector data) : base(selector)
        {
            TextMemberPath = data.TextMemberPath;
            SelectedValuePath = data.SelectedValuePath;
            IconMemberPath = data.IconMemberPath;

            AddProperty("ItemsSource", new ItemsSourcePropertyController(Selector.ItemsSourceProperty, this));
            Properties["ItemsSource"].SetDefaultValue(new Interactivity.PropertyValue("[DEFAULT]"));
            // The index starts before the value, so a value given or bound is not cleared by the
            // index's default (-1).
            AddProperty("SelectedIndex", new IntegerPropertyController(Selector.SelectedIndexProperty));
            AddProperty("SelectedValue", new ObjectPropertyController(Selector.SelectedValueProperty));
            AddProperty("ItemHeight", new ScaledDoublePropertyController(Selector.ItemHeightProperty));
            AddProperty("ItemPadding", new ThicknessPropertyController(Selector.ItemPaddingProperty));
            AddProperty("HorizontalContentAlignment", new HorizontalContentAlignmentPropertyController(Selector.HorizontalContentAlignmentProperty));
            AddProperty("VerticalContentAlignment", new VerticalContentAlignmentPropertyController(Selector.VerticalContentAlignmentProperty));
            AddProperty("IconPosition", new IconPositionPropertyController(Selector.IconPositionProperty));
            AddProperty("IconSpacing", new ScaledDoublePropertyController(Selector.IconSpacingProperty));
            AddProperty("IconSize", new ScaledDoublePropertyController(Selector.IconSizeProperty));
            AddProperty("ShowAsMonochrome", new BooleanPropertyController(Selector.ShowIconAsMonochromeProperty));
            AddProperty("Border", new ColorPropertyController(Selector.BorderColorProperty, Color.Transparent));
            AddProperty("BorderThickness", new ScaledDoublePropertyController(Selector.BorderWidthProperty, 0));
            AddProperty("CornerRadius", new ScaledIntPropertyController(Selector.CornerRadiusProperty, 0));
            AddProperty("Foreground", new ColorPropertyController(Selector.ForegroundColorProperty, Theme.ForegroundColor));
            AddProperty("FontFamily", new StringPropertyController(Selector.FontFamilyProperty));
            AddProperty("FontSize", new FontSizePropertyController(Selector.FontSizeProperty));
            AddProperty("FontStyle", new FontStylePropertyController(Selector.FontStyleProperty));
            AddProperty("FontWeight", new FontWeightPropertyController(Selector.FontWeightProperty));
            AddProperty("ItemBackground", new ColorPropertyController(ExtendedAppearance.BackgroundColorProperty, Color.Transparent), Selector.ItemAppearance);
            AddProperty("ItemForeground", new ColorPropertyController(ExtendedAppearance.ForegroundColorProperty, Theme.ForegroundColor), Selector.ItemAppearance);
            AddProperty("SelectedItemBackground", new ColorPropertyController(ExtendedAppearance.BackgroundColorProperty, Color.Transparent), Selector.SelectedItemAppearance);
            AddProperty("SelectedItemForeground", new ColorPropertyController(ExtendedAppearance.ForegroundColorProperty, Theme.ForegroundColor), Selector.SelectedItemAppearance);

            Selector.SelectedIndexChangedByRenderer += (s, e) =>
            {
                Properties["SelectedValue"].SetVariable(Selector.SelectedValue?.ToString(), true);
                Properties["SelectedIndex"].SetVariable(Selector.SelectedIndex.ToString(), true);
            };
        }
    }

    internal sealed class ComboBoxController : SelectorController
    {
        public ComboBoxController(Data.ComboBox data) : base(new ComboBox(), data)
        {
        }
    }

    /// <summary>
    /// A GridView whose item icons are downloaded for the rows on screen.
    /// </summary>
    internal sealed class GridViewController : SelectorController
    {
        public GridViewWithScrollManager GridViewScroll => (GridViewWithScrollManager)View;

        public GridViewController(Data.GridView data) : base(new GridViewWithScrollManager(), data)
        {
            GridViewScroll.SetSettings(this);
            AddProperty("ItemWidth", new ScaledDoublePropertyController(Selector.ItemWidthProperty));
            AddProperty("Columns", new IntegerPropertyController(GridView.ColumnsProperty));
            AddProperty("HorizontalSpacing", new ScaledDoublePropertyController(GridView.HorizontalSpacingProperty));
            AddProperty("VerticalSpacing", new ScaledDoublePropertyController(GridView.VerticalSpacingProperty));
        }
    }
}
