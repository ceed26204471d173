/*
 * Builds a two-column list in which each item shows a small accent-coloured icon square beside its
 * display name. A transparent full-row button on top of each row reports that item through
 * ItemClicked. Given an add-button text at construction, the list gets an extra last row whose
 * button raises AddButtonClicked. Load creates a new grid on each call and sets it as the content,
 * so calling it again replaces the whole list.
 */
using AlveMex.App.Pages;
using AlveMex.Data;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using ColumnDefinition = Xamarin.Forms.ColumnDefinition;
using Grid = Xamarin.Forms.Grid;
using RowDefinition = Xamarin.Forms.RowDefinition;

namespace AlveMex.App.Views
{
  class ListViewWithIconBackground : ContentView
  {
    public System.EventHandler AddButtonClicked;
    public System.EventHandler<INameAndIcon> ItemClicked;

    private string _addButtonText;

    /// <summary>
    /// A null or empty text means Load adds no add row.
    /// </summary>
    public ListViewWithIconBackground(string addButtonText = null)
    {
      this._addButtonText = addButtonText;
    }

    public void Load(System.Collections.Generic.IEnumerable<INameAndIcon> items)
    {
      var grid = new Grid();
      grid.ColumnSpacing = 0;
      grid.RowSpacing = 0;
      grid.HorizontalOptions = LayoutOptions.Fill;
      grid.VerticalOptions = LayoutOptions.Fill;
      // Column 0 is a fixed 57-unit strip for the icon, and column 1 takes the remaining width for
      // the name.
      grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(57) });
      grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
      if (items!=null)
      {
        foreach (var item in items)
        {
          var iconLabel = new IconAndTextControl();
          iconLabel.Icon = ImageSourceCreator.CreateProjectIcon(item.Icon);
          iconLabel.IconSize = 18;
          iconLabel.HorizontalOptions = LayoutOptions.Center;
          iconLabel.VerticalOptions = LayoutOptions.Center;
          iconLabel.TextColor = Color.White;
          var iconBackground = new ContentView()
          {
            Content = iconLabel
          };
          iconBackground.HorizontalOptions = LayoutOptions.Center;
          iconBackground.VerticalOptions = LayoutOptions.Center;
          iconBackground.WidthRequest = 24;
          iconBackground.HeightRequest = 24;
          iconBackground.BackgroundColor = Theme.AccentColor.MultiplyAlpha(1);
          var textLabel = new ExtendedLabel();
          textLabel.FontSize = 15;
          textLabel.Text = item.DisplayName;
          textLabel.TextColor = Theme.ForegroundColor;
          textLabel.HorizontalOptions = LayoutOptions.Start;
          textLabel.VerticalOptions = LayoutOptions.Center;
          var button = new HRButton();
          button.HorizontalOptions = LayoutOptions.Fill;
          button.VerticalOptions = LayoutOptions.Fill;
          button.CornerRadius = 0;
          button.BackgroundColor = Color.Transparent;
          // Each foreach iteration has its own item variable, so each row's handler reports that
          // row's item.
          button.Clicked += (a, b) =>
          {
            OnItemClicked(item);
          };

          // Children are placed at row RowDefinitions.Count before that row is defined. So the
          // first item lands in row 0, then row 0 is added, and the next item goes to row 1.
          grid.Children.Add(iconBackground, 0, 1, grid.RowDefinitions.Count, grid.RowDefinitions.Count + 1);
          grid.Children.Add(textLabel, 1, 2, grid.RowDefinitions.Count, grid.RowDefinitions.Count + 1);
          // Spanning columns 0 to 2 and added last, the button covers the icon and text and takes
          // taps for the whole row.
          grid.Children.Add(button, 0, 2, grid.RowDefinitions.Count, grid.RowDefinitions.Count + 1);
          grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(44) });
        }
      }

      if (!string.IsNullOrEmpty(_addButtonText))
      {
        var button = ControlFactory.CreateLabelWithIconButton();
        button.Text = _addButtonText;
        button.Icon = Icons.FontIconFactory.GetFontIconSource(FontSymbol.Add);
        button.ShowIconAsMonochrome = false;
        button.Clicked += (a, b) =>
        {
          OnAddButtonClicked(System.EventArgs.Empty);
        };

        // Placed after the item rows, so the add button is the last row; with no items it is row
        // 0.
        grid.Children.Add(button, 0, 2, grid.RowDefinitions.Count, grid.RowDefinitions.Count + 1);
        grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(44) });
      }
      Content = grid;
    }

    private void OnAddButtonClicked(System.EventArgs e)
    {
      AddButtonClicked?.Invoke(this, e);
    }

    private void OnItemClicked(INameAndIcon item)
    {
      ItemClicked?.Invoke(this, item);
    }
  }

}
