/*
 * Shows a ComboBox selector as an Android Spinner whose adapter has an extra null entry at the
 * end, which stands for "nothing selected". UpdateItemsSource rebuilds and owns the adapter and
 * then applies the selection. UpdateSelection maps SelectedIndex −1 to that last empty position.
 * OnItemSelected writes the user's choice back to the element, except for the empty position and
 * the first event after an element change.
 */
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Platform.Android;
using AdapterView = Android.Widget.AdapterView;
using ListView = Android.Widget.ListView;
using AlveMex.Views;

namespace AlveMex.Forms.Platform.Android
{
    public class ComboBoxRenderer : SelectorRenderer<ComboBox, Spinner>
    {
        /// <summary>
        /// Set on every element change. The next ItemSelected event then re-applies the element's
        /// selection instead of overwriting SelectedIndex, and any event clears the flag.
        /// </summary>
        bool _ignoreOnItemSelected;
        /// <summary>
        /// The renderer owns this adapter and disposes it whenever it is replaced or the element
        /// changes.
        /// </summary>
        ListItemAdapter _adapter;

        public ComboBoxRenderer(global::Android.Content.Context context) : base(context)
        {
            AutoPackage = false;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ComboBox> e)
        {
            base.OnElementChanged(e);
            _ignoreOnItemSelected = true;

			if (e.OldElement != null)
			{
				if (_adapter != null)
				{
					_adapter.Dispose();
					_adapter = null;
				}
			}

            if (e.NewElement != null)
            {
                var spinner = Control;
                if (spinner == null)
                {
                    spinner = new Spinner(Context);
                    SetNativeControl(spinner);
                }
                if (Element.BorderWidth > 0)
                {
                    // With a border, the renderer's own background is replaced by a shape drawable
                    // built from the element's BackgroundColor.
                    this.Background = CreateShapeDrawable(Element.BackgroundColor);
                }
                // Tints the spinner's background drawable with ForegroundColor, using SrcIn so
                // only the drawable's visible pixels take the color.
                spinner.Background.SetColorFilter(Element.ForegroundColor.ToAndroid(), FilterMode.SrcIn);
				spinner.SetPadding(0, 0, 0, 0);
                spinner.ItemSelected += OnItemSelected;

                UpdateItemsSource();
            }
        }

        protected int GetEmptyPosition()
        {
            // The empty entry is always appended last. With three items the adapter holds four
            // entries, and this returns 3.
            return Control.Adapter.Count - 1;
        }

        protected override void UpdateItemsSource()
        {
            // The spinner is detached before the old adapter is disposed, so it never points at a
            // disposed adapter.
            Control.Adapter = null;
			if (_adapter != null)
			{
				_adapter.Dispose();
				_adapter = null;
			}

			if (Element != null)
            {
                if (Element.ItemsSource != null)
                {
                    var items = new List<SelectorItem>(Element.ItemsSource);
                    // The null item is the "no selection" row that GetEmptyPosition refers to.
                    items.Add(null); // for empty item

                    var itemHeight = Element.ItemHeight;
                    // ItemHeight is in device-independent units and is converted to pixels for the
                    // adapter.
                    var height = (int)Context.ToPixels(itemHeight);

                    _adapter = new ListItemAdapter(Context, Element, items, -1, height, true);

                    Control.Adapter = _adapter;

                    UpdateSelection();
                }
            }
        }

        protected override void UpdateSelection()
        {
            if (Element != null)
            {
                // SelectedIndex −1 selects the trailing empty row. For three items that is
                // position 3.
                if (Element.SelectedIndex == -1)
                {
                    // select empty item
                    Control.SetSelection(GetEmptyPosition());
                }
                else
                {
                    Control.SetSelection(Element.SelectedIndex);
                }
            }
        }

        protected void OnItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (Element != null)
            {
                // Picking the empty row never changes SelectedIndex.
                if (e.Position != GetEmptyPosition())
                {
                    if (!_ignoreOnItemSelected)
                    {
                        Element.SetValueFromRenderer(Selector.SelectedIndexProperty, e.Position);
                    }
                    else
                    {
                        UpdateSelection();
                    }
                }
            }

            // Cleared after any event, including one for the empty row, so only the first event
            // after an element change is suppressed.
            _ignoreOnItemSelected = false;
        }
    }
}
