using System.Collections.Generic;
using AlveMex.Data;

namespace AlveMex.AutoGen.Controllers
{
    /// <summary>
    /// Details page of a mode thermostat: the supported modes as a one-column list whose selection
    /// is two-way with ThermostatMode.
    /// </summary>
    internal class ThermostatModePageFactory : BaseController
    {
        private readonly string _valueAttribute;
        private readonly string _itemsAttribute;

        public ThermostatModePageFactory() : this("ThermostatMode", "SupportedThermostatModes")
        {
        }

        protected ThermostatModePageFactory(string valueAttribute, string itemsAttribute)
        {
            _valueAttribute = valueAttribute;
            _itemsAttribute = itemsAttribute;
        }

        public AlveMexContentPage CreatePage()
        {
            var gridView = new GridView
            {
                Margin = GetPadding(12, 16, 12, 0),
                ItemPadding = GetPadding(24, 0, 0, 0),
                ItemHeight = "48",
                HorizontalContentAlignment = "Left",
                VerticalSpacing = "6",
                Columns = "1",
                Items = new List<ListItem>(),
                FontSize = "15",
                ItemBackground = AutoGenResources.GetStaticResource("ForegroundBrush2"),
                SelectedValue = CreateBinding("@Device." + _valueAttribute),
                ItemsSource = CreateBinding("@Device." + _itemsAttribute),
                Width = "320",
                VerticalAlignment = "Center",
                HorizontalAlignment = "Center"
            };

            return CreatePage(new Grid { Items = new List<BaseControl1> { gridView } });
        }
    }
}
