/*
 * Builds the thermostat details page as a tree of layout objects: a large temperature readout with
 * humidity and operating state, cooling and heating setpoint steppers, preset and hold selectors,
 * and mode and fan pickers. Each widget comes from a helper that returns a BaseControl1 and
 * usually attaches a visibility condition on "@Device.Capabilities", so a widget appears only for
 * devices that report the matching capability. CreateDetailsPage calls the helpers, places their
 * results in a seven-row, three-column grid, and lines the mode and fan pickers up in a horizontal
 * row. It then hands an outer five-row grid to CreatePage. The class declares no fields, so the
 * helpers can be called in any order.
 */
using System.Collections.Generic;
using AlveMex.Data;

namespace AlveMex.AutoGen.Controllers
{
    class ThermostatsController : BaseController
    {
		public ThermostatsController()
        {
        }
        /// <summary>
        /// Wraps a caller-supplied selector control in an 80x96 grid, with an icon in row 0 and a
        /// text label in row 1. The icon and label have IsHitTestVisible "False", so taps fall
        /// through to the selector underneath. When selectorItems is given, each entry adds a data
        /// trigger that swaps the icon glyph when selectorVariable equals the key. For example,
        /// CreateModeButton maps "Cool" to Snowflake, so the icon becomes a snowflake in Cool mode.
        /// image may be null, as in that caller, and the icon then has no glyph until a trigger
        /// matches.
        /// </summary>
        private BaseControl1 CreateImageAndTextButton(string text, string image, BaseControl1 button, string selectorVariable = null, Dictionary<string, FontSymbol> selectorItems = null)
        {
            // The selector spans both rows, so its tap area covers the whole icon-plus-label cell
            // rather than only one row.
            button.RowSpan = 2;

            var icon = new IconElement()
            {
                Foreground = AutoGenResources.GetStaticResource("ForegroundBrush"),
                Icon = image,
                Margin = GetPadding(0,13,0,0),
                HorizontalAlignment = "Stretch",
                VerticalAlignment = "Center",
                IsHitTestVisible = "False",
                Row = 0,
                IconSize = "39"
            };

            if (selectorItems != null)
            {
                foreach (var item in selectorItems)
                {
                    // The glyph is stored as the FontSymbol's string form, matching the plain
                    // string that image carries for the static case.
                    icon.AddDataTrigger(selectorVariable, item.Key, false, new Setter() { Property = "Icon", Value = item.Value.ToString() });
                }
            }

            var label = new Label()
            {
                FontSize = GetSizeAsString(15),
                Text = text,
                HorizontalAlignment = "Center",
                VerticalAlignment = "Center",
                IsHitTestVisible = "False",
                Row = 1
            };

            var grid = new Grid()
            {
                
                Items = new List<BaseControl1>()
                {
                    button,
                    icon,
                    label
                },
                VerticalAlignment = "Center",
                HorizontalAlignment = "Center",
                RowDefinitions = new List<RowDefinition>()
                {
                    new RowDefinition()
                    {
                        // Row 0 sizes to the 39-unit icon and row 1 takes the remaining height for
                        // the label.
                        Height = "Auto"
                    },
                    new RowDefinition()
                    {
                        Height = "*"
                    }
                }
            };
            grid.SetWidth(80);
            grid.SetHeight(96);

            return grid;
        }
        private string CreateIncrementScript()
        {
            return string.Empty;
        }
        /// <summary>
        /// Cooling stepper drawn in #2EB8E7. It gets two conditions: the capabilities value must
        /// match ThermostatCoolingSetpoint, and the mode must match ^Cool$|^Auto$|^$. That pattern
        /// accepts exactly "Cool", "Auto" or an empty mode, so the stepper also shows before a mode
        /// has been reported.
        /// </summary>
        protected BaseControl1 CreateCoolingSetpointAdjustment(string variable, string modeVariable)
        {
            var button = CreateSetpointAdjustment(variable, "#2EB8E7");
            button.SetVisibility(new List<VisibilityCondition>()
                {
                    new VisibilityCondition()
                    {
                        Variable = "@Device.Capabilities",
                        VisibleValue = "ThermostatCoolingSetpoint"
                    },
                    new VisibilityCondition()
                    {
                        Variable = modeVariable,
                        VisibleValue = "^Cool$|^Auto$|^$"
                    }
                });
            return button;
        }
        /// <summary>
        /// Heating counterpart of the cooling stepper, drawn in #F78D20. Its mode pattern accepts
        /// exactly "Heat", "Auto" or an empty mode, and its capability value is
        /// ThermostatHeatingSetpoint.
        /// </summary>
        protected BaseControl1 CreateHeatingSetpointAdjustment(string variable, string modeVariable)
        {
            var button = CreateSetpointAdjustment(variable, "#F78D20");
            button.SetVisibility(new List<VisibilityCondition>()
                {
                    new VisibilityCondition()
                    {
                        Variable = "@Device.Capabilities",
                        VisibleValue = "ThermostatHeatingSetpoint"
                    },
                    new VisibilityCondition()
                    {
                        Variable = modeVariable,
                        VisibleValue = "^Heat$|^Auto$|^$"
                    }
                });
            return button;
        }

        /// <summary>
        /// Decides the step size for setpoint buttons. A culture whose decimal separator is ","
        /// counts as metric without consulting the region at all. Otherwise
        /// RegionInfo.CurrentRegion.IsMetric decides, and any exception while reading the region
        /// yields false.
        /// </summary>
        private bool GetIsMetric()
        {
            if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",")
                return true;

            try
            {
                return System.Globalization.RegionInfo.CurrentRegion.IsMetric;
            }
            catch
            {
                return false;
            }
        }

        protected BaseControl1 CreateSetpointAdjustment(string variable, string color)
        {
            // Metric gives half-unit steps (".5") and non-metric gives whole steps ("1"). The
            // value stays a string because it is handed to CreateIconButton together with the "+="
            // or "-=" operator.
            var increment = GetIsMetric() ? ".5" : "1";

            // Forward symbol with "+=", so this button raises the bound setpoint by the step.
            var incrementButton = CreateIconButton(FontSymbol.Forward, variable, increment, "+=");
            incrementButton.IconSize = "28";
            incrementButton.Width = "62";
            incrementButton.Height = "62";
            incrementButton.VerticalAlignment = "Center";
            incrementButton.BorderThickness = "1";
            // A radius of 31 is half the 62-unit width and height, which turns the bordered button
            // into a circle.
            incrementButton.CornerRadius = "31";
            incrementButton.Border = color;
            incrementButton.Foreground = color;

            var label = new Label()
            {
                FontSize = GetSizeAsString(27),
                Foreground = color,
                Text = CreateBinding(variable + ".Value"),
                HorizontalAlignment = "Center",
                VerticalAlignment = "Center",
                TextAlignment = "Center"
            };
            // The fixed width of 66 keeps both buttons in the same place however many characters
            // the value has.
            label.SetWidth(66);


            // Backward symbol with "-=" and the same step, so one press undoes one press of the
            // increment button.
            var decrementButton = CreateIconButton(FontSymbol.Backward, variable, increment, "-=");
            decrementButton.IconSize = "28";
            decrementButton.Width = "62";
            decrementButton.Height = "62";
            decrementButton.VerticalAlignment = "Center";
            decrementButton.BorderThickness = "1";
            decrementButton.CornerRadius = "31";
            decrementButton.Border = color;
            decrementButton.Foreground = color;

            // Laid out left to right as minus, value, plus.
            return new StackPanel()
            {
                Items = new List<BaseControl1>() {decrementButton, label, incrementButton },
                HorizontalAlignment = "Center",
                VerticalAlignment = "Center",
                Orientation = "Horizontal",

            };
        }

        /// <summary>
        /// Shows the bound humidity with a small BatterySemi glyph. The panel is visible only when
        /// the capabilities value matches RelativeHumidityMeasurement.
        /// </summary>
        private BaseControl1 CreateHumidityControl()
        {
            var icon = new IconElement() { Icon = FontSymbol.BatterySemi.ToString(), IconSize = "11", HorizontalAlignment = "Center", VerticalAlignment = "Center", Margin = "0,2,0,0" };

            var label = new Label()
            {
                FontSize = GetSizeAsString(15),
                Text = CreateBinding("@Device.Humidity"),
                HorizontalAlignment = "Center",
                TextAlignment = "Center",
                VerticalAlignment = "Center",
                Margin = GetPadding(5,0,0,0)
            };

            var panel = new StackPanel
            {
                Items = new List<BaseControl1>() { icon, label },
                HorizontalAlignment = "Center",
                VerticalAlignment = "Center",
                Orientation = "Horizontal"
            };

            panel.SetVisibility("@Device.Capabilities", "RelativeHumidityMeasurement", true);

            return panel;
        }

        private BaseControl1 CreateHoldStateComboBox()
        {
            // This list feeds only the display triggers. It includes "HoldUntil", which the combo
            // box below does not offer, so that value can still be shown if the device reports it.
            // "HoldUntil" and "TemporaryHold" both display as "Hold until".
            var items = new List<TextSelectorItem>()
            {
                new TextSelectorItem()
                {
                    Value = "HoldUntil",
                    Text = GetTranslation("Hold until")
                },
                new TextSelectorItem()
                {
                    Value = "NoHold",
                    Text = GetTranslation("Follow schedule")
                },
                new TextSelectorItem()
                {
                    Value = "PermanentHold",
                    Text = GetTranslation("Hold permanently")
                },
                new TextSelectorItem()
                {
                    Value = "TemporaryHold",
                    Text = GetTranslation("Hold until")
                }
            };

            // "--" stays visible whenever the hold state matches none of the four trigger values.
            var label = new Label()
            {
                FontSize = GetSizeAsString(15),
                Text = "--"
            };

            foreach (var item in items)
            {
                label.AddDataTrigger("@Device.ThermostatHoldState", item.Value, false, new Setter() { Property = "Text", Value = item.Text });
            }

            // The format " {0}" puts a space before the end time, giving text such as "Hold until"
            // followed by the time.
            var timeLabel = new Label()
            {
                FontSize = GetSizeAsString(15),
                MultiBindingText = CreateMultibinding(" {0}", "@Device.ThermostatHoldEndTime")
            };

            var panel2 = new StackPanel()
            {
                Items = new List<BaseControl1>()
                {
                    label, timeLabel
                },
                Orientation = "Horizontal",
                VerticalAlignment = "Center",
                HorizontalAlignment = "Center",
                IsHitTestVisible = "False"
            };

            // The combo box offers only three hold values, and its own text is invisible. What the
            // user sees comes from panel2 on top.
            var comboBox = new ComboBox()
            {
                ItemHeight = "48",
                HorizontalContentAlignment = "Center",
                VerticalContentAlignment = "Center",
                Items = new List<ListItem>() { new ComboBoxItem() { Value = "TemporaryHold", Text = "Hold until next period" },
                    new ComboBoxItem() { Value = "PermanentHold", Text = "Hold permanently" },
                    new ComboBoxItem() { Value = "NoHold", Text = "No hold" }
                },
                FontSize = "15",
                BorderThickness = "1",
                Border = AutoGenResources.GetStaticResource("ForegroundBrush"),
                Foreground = "#00FFFFFF",
                SelectedValue = CreateBinding("@Device.ThermostatHoldState"),
                SelectedItemForeground = AutoGenResources.GetStaticResource("AccentBrush"),
                SelectedItemBackground = "#00FFFFFF"
            };
            // With no rows or columns defined, comboBox and panel2 share one cell. panel2 is
            // listed second and passes taps through to the combo box.
            var grid = new Grid()
            {
                Items = new List<BaseControl1>()
                {
                     comboBox, panel2
                },
                HorizontalAlignment = "Center"
            };
            grid.SetHeight(39);
            grid.SetWidth(225);

            grid.SetVisibility("@Device.Capabilities", "ThermostatHold", true);

            return grid;
        }

        private BaseControl1 CreateHoldActivityComboBox()
        {
            var button = new Data.Button()
            {
                Text = CreateBinding("@Device.ThermostatPreset"),
                IsHitTestVisible = "False",
                BorderThickness = "1",
                Border = AutoGenResources.GetStaticResource("ForegroundBrush")
            };
            var comboBox = new ComboBox()
            {
                ItemHeight = "48",
                HorizontalContentAlignment = "Center",
                VerticalContentAlignment = "Center",
                Items = new List<ListItem>(),
                FontSize = "15",
                Foreground = "#00FFFFFF",
                SelectedValue = CreateBinding("@Device.ThermostatPreset"),
                ItemsSource = CreateBinding("@Device.SupportedThermostatPresets"),
                SelectedItemForeground = AutoGenResources.GetStaticResource("AccentBrush"),
                SelectedItemBackground = "#00FFFFFF"
            };

            // The pattern .*\S.* needs at least one non-whitespace character, so the combo box is
            // shown only when there is a non-empty list of presets to choose from.
            comboBox.SetVisibility("@Device.SupportedThermostatPresets", @".*\S.*", true);

            var grid = new Grid()
            {
                Items = new List<BaseControl1>()
                {
                    comboBox, button
                },
                HorizontalAlignment = "Center"
            };
            grid.SetHeight(39);
            grid.SetWidth(225);

            // The whole 39x225 block is shown only for devices whose capabilities value matches
            // ThermostatPreset.
            grid.SetVisibility("@Device.Capabilities", "ThermostatPreset", true);

            return grid;
        }

        /// <summary>
        /// Fan picker. A combo box bound to the fan mode and filled from the supported fan modes is
        /// wrapped with a fixed CeilingFanAlt icon and the text "Fan". No selector triggers are
        /// passed, so the icon never changes.
        /// </summary>
        private BaseControl1 CreateFanButton()
        {
            var comboBox = new ComboBox()
            {
                ItemHeight = "48",
                HorizontalContentAlignment = "Center",
                VerticalContentAlignment = "Center",
                Items = new List<ListItem>(),
                FontSize = "15",
                BorderThickness = "1",
                Border = AutoGenResources.GetStaticResource("ForegroundBrush"),
                Foreground = "#00FFFFFF",
                SelectedValue = CreateBinding("@Device.ThermostatFanMode"),
                ItemsSource = CreateBinding("@Device.SupportedThermostatFanModes"),
                SelectedItemForeground = AutoGenResources.GetStaticResource("AccentBrush"),
                SelectedItemBackground = "#00FFFFFF"
            };

            var button = CreateImageAndTextButton("Fan", FontSymbol.CeilingFanAlt.ToString(), comboBox);

            button.SetVisibility("@Device.Capabilities", "ThermostatFanMode", true);
            return button;
        }

        /// <summary>
        /// Mode picker. The icon has no fixed glyph and is chosen by the data triggers in items. A
        /// mode outside the four keys, such as one only present in SupportedThermostatModes, leaves
        /// the icon without a glyph.
        /// </summary>
        private BaseControl1 CreateModeButton()
        {
            var comboBox = new ComboBox()
            {
                ItemHeight = "48",
                Items = new List<ListItem>(),
                SelectedValue = CreateBinding("@Device.ThermostatMode"),
                FontSize = "15",
                BorderThickness = "1",
                Border = AutoGenResources.GetStaticResource("ForegroundBrush"),
                Foreground = "#00FFFFFF",
                SelectedItemForeground = AutoGenResources.GetStaticResource("AccentBrush"),
                SelectedItemBackground = "#00FFFFFF",
                ItemsSource = CreateBinding("@Device.SupportedThermostatModes")
            };

            var items = new Dictionary<string, FontSymbol>() {
                 { "Auto", FontSymbol.CircleArrows},
                 { "Cool", FontSymbol.Snowflake},
                 { "Heat", FontSymbol.Fire},
                 { "Off", FontSymbol.Off}
            };

            var button = CreateImageAndTextButton("Mode", null, comboBox,"@Device.ThermostatMode",items);

            button.SetVisibility("@Device.Capabilities", "ThermostatMode", true);

            return button;
        }

        /// <summary>
        /// Assembles the page. Grid.Add is called as (control, row, column) or (control, row,
        /// column, rowSpan, columnSpan), which matches the seven rows and three columns declared
        /// below. The two * columns share the leftover width, keeping the auto-sized middle column,
        /// which holds humidity, temperature and state, centred.
        /// </summary>
        public AlveMexContentPage CreateDetailsPage()
        {

            var humidityLabel = CreateHumidityControl();

            // Temperature digits at size 139. The -10 top margin pulls the large text up toward
            // the humidity row.
            var label1 = new Label()
            {
                FontWeight = "Light",
                FontSize = GetSizeAsString(139),
                Text = CreateBinding("@Device.Temperature.Value"),
                Margin = "0,-10,0,0"
            };

            // The degree sign goes in column 2, next to the digits. It therefore does not widen
            // the middle column, and the number stays centred.
            var tempLabel = new Label()
            {
                FontWeight = "Light",
                FontSize = GetSizeAsString(139),
                Text = "°",
                Margin = "0,-10,0,0"
            };

            // Operating state shown at half opacity. Negative top and bottom margins tuck it
            // closer to the large temperature.
            var stateLabel = new Label()
            {
                FontSize = GetSizeAsString(15),
                Text = CreateBinding("@Device.ThermostatOperatingState"),
                HorizontalAlignment = "Center",
                TextAlignment = "Center",
                VerticalAlignment = "Center",
                Opacity = ".5",
                Margin = "0,-10,0,-10"
            };

            // Each of the four lower widgets gets a 39-unit top margin, spacing rows 3 to 6
            // evenly.
            var coolSetpointAdjustment = CreateCoolingSetpointAdjustment("@Device.CoolingSetpoint", "@Device.ThermostatMode");
            coolSetpointAdjustment.Margin = GetPadding(0, 39, 0, 0);

            var heatSetpointAdjustment = CreateHeatingSetpointAdjustment("@Device.HeatingSetpoint", "@Device.ThermostatMode");
            heatSetpointAdjustment.Margin = GetPadding(0, 39, 0, 0);

            var thermHold = CreateHoldActivityComboBox();
            thermHold.Margin = GetPadding(0, 39, 0, 0);

            var holdState = CreateHoldStateComboBox();
            holdState.Margin = GetPadding(0, 39, 0, 0);


            var grid = new Grid()
            {
                Items = new List<BaseControl1>()
                {

                },
                ColumnDefinitions = new List<ColumnDefinition>()
                {
                    new ColumnDefinition()
                    {
                        Width = "*"
                    },
                    new ColumnDefinition()
                    {
                        Width = "Auto"
                    },
                    new ColumnDefinition()
                    {
                        Width = "*"
                    },
                },
                RowDefinitions = new List<RowDefinition>()
                {
                    new RowDefinition()
                    {
                        Height = "Auto"
                    },
                    new RowDefinition()
                    {
                        Height = "Auto"
                    },
                    new RowDefinition()
                    {
                        Height = "Auto"
                    },
                    new RowDefinition()
                    {
                        Height = "Auto"
                    },
                    new RowDefinition()
                    {
                        Height = "Auto"
                    },
                    new RowDefinition()
                    {
                        Height = "Auto"
                    },
                    new RowDefinition()
                    {
                        Height = "Auto"
                    }
                }
            };

            grid.Add(humidityLabel, 0, 1);
            grid.Add(label1, 1, 1);
            grid.Add(tempLabel, 1, 2);
            grid.Add(stateLabel, 2, 1);

            // Rows 3 to 6 span all three columns, so the steppers and selectors centre across the
            // full width rather than the middle column.
            grid.Add(coolSetpointAdjustment, 3, 0, 1, 3);
            grid.Add(heatSetpointAdjustment, 4, 0, 1, 3);
            grid.Add(thermHold, 5, 0, 1, 3);
            grid.Add(holdState, 6, 0, 1, 3);

            // Places the inner grid in row 1 of mainGrid, which is an Auto row between two 2*
            // rows.
            grid.Row = 1;

            var modeButton = CreateModeButton();
            // 48 units on each side keep the mode and fan pickers apart in the horizontal stack.
            modeButton.Margin = GetPadding(48, 0, 48, 0);

            var fanButton = CreateFanButton();
            fanButton.Margin = GetPadding(48, 0, 48, 0);

            var stackPanel = new StackPanel()
            {
                Items = new List<BaseControl1>()
                {
                    modeButton,
                    fanButton
                },
                Row = 3,
                Margin = GetPadding(0, 0, 0, 0),
                Orientation = "Horizontal",
                HorizontalAlignment = "Center"
            };

            // Rows 0, 2 and 4 split the leftover height 2:2:1. For example, 500 units of free
            // space give 200, 200 and 100. The Auto rows 1 and 3 hold the readout grid and the
            // picker stack.
            var mainGrid = new Grid()
            {
                Items = new List<BaseControl1>(),
                RowDefinitions = new List<RowDefinition>()
                {
                    new RowDefinition()
                    {
                        Height = "2*"
                    },
                    new RowDefinition()
                    {
                        Height = "Auto"
                    },
                    new RowDefinition()
                    {
                        Height = "2*"
                    },
                    new RowDefinition()
                    {
                        Height = "Auto"
                    },
                    new RowDefinition()
                    {
                        Height = "1*"
                    }
                },
                HorizontalAlignment = "Center",
                VerticalAlignment = "Stretch"
            };

            // Children are added after construction, and each one's Row property (1 for grid, 3
            // for stackPanel) decides where it sits.
            mainGrid.Items.Add(grid);
            mainGrid.Items.Add(stackPanel);

            return CreatePage(mainGrid);
        }
    }
}
