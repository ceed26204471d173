/*
 * Builds the SelectorItem list for a selector from either a JSON array string or an enumerable of
 * dictionaries. Each item's Text, Value and Icon come from the members named by the controller's
 * paths, or from the whole element when a path is empty. A failure returns an empty list, and no
 * reverse conversion exists.
 */
using AlveMex.App.Extensions;
using AlveMex.App.Pages;
using AlveMex.App.PropertyControllers;
using AlveMex.App.Views;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace AlveMex.App.PropertyControllers
{
	class ItemsSourcePropertyController : PropertyControllerBase
	{
		private GridViewWithScrollManager _gridView;
		private SelectorController _controller;

		public ItemsSourcePropertyController(BindableProperty property, SelectorController controller) : base(property, true)
		{
			_controller = controller;
			// Only grid view controllers provide a scroll view, so for other selectors this stays
			// null.
			_gridView = (controller as GridViewController)?.GridViewScroll;
		}

		protected override object ConvertBack(object value)
		{
			return null;
		}

		protected override object Convert(object value)
		{
			if (_gridView != null)
			{
				// Pending downloads are cancelled on every conversion, before the new items are
				// built.
				_gridView.CancelDownloads();
			}

			if (value is string stringValue)
			{
				// This marker string selects the controller's DefaultItems instead of parsing.
				if (stringValue == "[DEFAULT]")
					return _controller.DefaultItems;

				if (!string.IsNullOrEmpty(stringValue))
				{
					if (stringValue.StartsWith("["))
					{
						try
						{
							// With TextMemberPath "n" and SelectedValuePath "v",
							// [{"n":"A","v":"1"}] yields one item with Text "A" and Value "1".
							// With no paths, ["x","y"] yields items whose Text and Value are "x"
							// and "y".
							var jsonArray = JArray.Parse(stringValue);

							var jsonResult = new List<SelectorItem>();
							foreach (var jToken in jsonArray)
							{
								var selectorItem = new SelectorItem(_controller.Selector);
								selectorItem.Text = !string.IsNullOrEmpty(_controller.TextMemberPath) ? jToken[_controller.TextMemberPath]?.ToString() : jToken?.ToString();
								selectorItem.Value = !string.IsNullOrEmpty(_controller.SelectedValuePath) ? jToken[_controller.SelectedValuePath]?.ToString() : jToken?.ToString();
								if (!string.IsNullOrEmpty(_controller.IconMemberPath))
								{
									var imgName = (string)jToken[_controller.IconMemberPath];
									selectorItem.Icon = ImageSourceCreator.CreateProjectIcon(imgName);
								}

								jsonResult.Add(selectorItem);
							}

							return jsonResult;
						}
						catch
						{
							// Don't rethrow, just continue and return an empty list
						}
					}

					// A non-empty string that doesn't start with "[" gives an empty list.
					return new List<SelectorItem>();
				}
			}

			if (value is IEnumerable enumerableValue)
			{
				try
				{
					var enumerableResult = new List<SelectorItem>();
					foreach (var enumValue in enumerableValue)
					{
						// When member paths are set, each element must be a string-keyed
						// dictionary. A missing key or another element type throws, and the whole
						// result becomes empty.
						var enumValueDict = enumValue as IDictionary<string, object>;
						var selectorItem = new SelectorItem(_controller.Selector);
						selectorItem.Text = !string.IsNullOrEmpty(_controller.TextMemberPath) ? enumValueDict[_controller.TextMemberPath]?.ToString() : enumValue?.ToString();
						selectorItem.Value = !string.IsNullOrEmpty(_controller.SelectedValuePath) ? enumValueDict[_controller.SelectedValuePath]?.ToString() : enumValue?.ToString();
						if (!string.IsNullOrEmpty(_controller.IconMemberPath))
						{
							var imgName = (string)enumValueDict[_controller.IconMemberPath];
							selectorItem.Icon = ImageSourceCreator.CreateProjectIcon(imgName);
						}

						enumerableResult.Add(selectorItem);
					}

					return enumerableResult;
				}
				catch
				{
					// Don't rethrow, just continue and return an empty list
				}
			}

			return new List<SelectorItem>();
		}
	}
}
