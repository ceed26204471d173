// Stand-in for dotMorten.Xamarin.Forms.AutoSuggestBox (not served): an entry with a suggestion list, built from Forms views.
using System.Collections;
using global::Xamarin.Forms;

namespace dotMorten.Xamarin.Forms
{
    /// <summary>
    /// A text box that lists suggestions under it. Typing raises TextChanged (UserInput), the
    /// return key raises QuerySubmitted, and a tapped suggestion raises SuggestionChosen and, with
    /// UpdateTextOnSelect, becomes the text.
    /// </summary>
    public class AutoSuggestBox : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(AutoSuggestBox), null, BindingMode.TwoWay, propertyChanged: OnTextChanged);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(AutoSuggestBox), Color.Default, propertyChanged: (b, o, n) => ((AutoSuggestBox)b)._entry.TextColor = (Color)n);
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(AutoSuggestBox), null, propertyChanged: (b, o, n) => ((AutoSuggestBox)b).UpdateSuggestions());

        private readonly Entry _entry;
        private readonly ListView _suggestions;
        private AutoSuggestionBoxTextChangeReason _changeReason = AutoSuggestionBoxTextChangeReason.UserInput;

        public event System.EventHandler<AutoSuggestBoxTextChangedEventArgs> TextChanged;
        public event System.EventHandler<AutoSuggestBoxQuerySubmittedEventArgs> QuerySubmitted;
        public event System.EventHandler<AutoSuggestBoxSuggestionChosenEventArgs> SuggestionChosen;

        /// <summary>
        /// Raised when the text entry loses the focus.
        /// </summary>
        public new event System.EventHandler<FocusEventArgs> Unfocused;

        public AutoSuggestBox()
        {
            _entry = new Entry();
            _entry.TextChanged += (s, e) =>
            {
                if (Text != e.NewTextValue)
                    Text = e.NewTextValue;
            };
            _entry.Completed += (s, e) => QuerySubmitted?.Invoke(this, new AutoSuggestBoxQuerySubmittedEventArgs(Text, null));
            _entry.Unfocused += (s, e) => OnUnfocus(e);

            _suggestions = new ListView { IsVisible = false, HeightRequest = 200 };
            _suggestions.ItemTapped += (s, e) => OnSuggestionTapped(e.Item);

            Content = new StackLayout { Spacing = 0, Children = { _entry, _suggestions } };
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public IList ItemsSource
        {
            get { return (IList)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public bool UpdateTextOnSelect { get; set; } = true;

        private static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var box = (AutoSuggestBox)bindable;
            if (box._entry.Text != (string)newValue)
                box._entry.Text = (string)newValue;

            var reason = box._changeReason;
            box._changeReason = AutoSuggestionBoxTextChangeReason.UserInput;
            box.TextChanged?.Invoke(box, new AutoSuggestBoxTextChangedEventArgs(reason));
        }

        private void OnSuggestionTapped(object item)
        {
            SuggestionChosen?.Invoke(this, new AutoSuggestBoxSuggestionChosenEventArgs(item));

            if (UpdateTextOnSelect)
            {
                _changeReason = AutoSuggestionBoxTextChangeReason.SuggestionChosen;
                Text = item?.ToString();
            }

            _suggestions.IsVisible = false;
            QuerySubmitted?.Invoke(this, new AutoSuggestBoxQuerySubmittedEventArgs(Text, item));
        }

        private void UpdateSuggestions()
        {
            _suggestions.ItemsSource = ItemsSource;
            _suggestions.IsVisible = ItemsSource != null && ItemsSource.Count > 0;
        }

        private void OnUnfocus(FocusEventArgs e)
        {
            _suggestions.IsVisible = false;
            Unfocused?.Invoke(this, e);
        }
    }
}
