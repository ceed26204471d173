/*
 * Builds a thermostat screen as a tree of control descriptions whose text, selection and item
 * lists are given as "@Device..." paths wrapped by Json rather than as fixed values. BuildPage is
 * the entry point. It calls one helper per section (humidity, cooling and heating steppers,
 * preset, hold, mode, fan), each returning a fresh subtree. It then places them in a status grid
 * and a horizontal modes panel inside an outer grid, which it passes to CreateControlsPage. Most
 * sections carry a visibility condition on "@Device.Capabilities", so they appear only for devices
 * that report that capability. No fields are kept, so repeated calls share no state.
 */
using System.Collections.Generic;
using AlveMex.Data;

sealed class ThermostatPage : ControlFactoryBase
{
    public ThermostatPage()
    {
    }

    /// <summary>
    /// Wraps a selector in an 80×96 tile with an icon above a caption. The selector spans both rows
    /// (RowSpan 2) and the icon and label sit on top of it with hit testing off, so taps go through
    /// to the selector underneath. When propertyMapping is null, the icon stays the fixed icon
    /// string passed in.
    /// </summary>
    private BaseControl1 CreateInnerControl(
        string label,
        string icon,
        BaseControl1 control,
        string propertyName,
        Dictionary<string, FontSymbol> propertyMapping
    )
    {
        control.RowSpan = 2;
        var icon1 = new IconElement();
        icon1.Foreground = ThemeResourceHelper.ToStaticResource("ForegroundBrush");
        icon1.Icon = icon;
        icon1.Margin = Thickness(0, 13, 0, 0);
        icon1.HorizontalAlignment = "Stretch";
        icon1.VerticalAlignment = "Center";
        icon1.IsHitTestVisible = "False";
        icon1.Row = 0;
        icon1.IconSize = "39";
        // For each mapping pair, a setter switches the icon to that symbol when the value at
        // propertyName equals the pair's key. With "@Device.ThermostatMode" and a mode of "Heat",
        // for example, the icon becomes FIRE. A value matching no key leaves the icon as the
        // argument given, which is null for the mode tile.
        if (propertyMapping != null)
        {
            foreach (var pair in propertyMapping)
            {
                BindingHelper.AddItemSetter(icon1, propertyName, pair.Key, false, new Setter
                {
                    Property = "Icon",
                    Value = pair.Value.ToString()
                });
            }
        }
        var label1 = new Label();
        label1.FontSize = DpValue(15);
        label1.Text = label;
        label1.HorizontalAlignment = "Center";
        label1.VerticalAlignment = "Center";
        label1.IsHitTestVisible = "False";
        label1.Row = 1;
        var grid = new Grid();
        grid.Items = new List<BaseControl1>();
        grid.Items.Add(control);
        grid.Items.Add(icon1);
        grid.Items.Add(label1);
        BindingHelper.SetWidth(grid, 80);
        BindingHelper.SetHeight(grid, 96);
        grid.VerticalAlignment = "Center";
        grid.HorizontalAlignment = "Center";
        // Row 0 is sized to the icon (Auto) and row 1 takes the remaining height for the caption,
        // which is why icon1 uses Row 0 and label1 uses Row 1.
        grid.RowDefinitions = new List<RowDefinition>();
        grid.RowDefinitions.Add(new RowDefinition
        {
            Height = "Auto"
        });
        grid.RowDefinitions.Add(new RowDefinition
        {
            Height = "*"
        });
        return grid;
    }

    /// <summary>
    /// Cooling stepper shown under two conditions: the device capabilities match
    /// "ThermostatCoolingSetpoint", and the value at visibilityVariable matches the pattern
    /// "^Cool$|^Auto$|^$", that is exactly Cool, exactly Auto, or empty.
    /// </summary>
    protected BaseControl1 CreateCoolingSetpoint(string label, string visibilityVariable)
    {
        var control = CreateSetpointStepper(label, "#2EB8E7");
        BindingHelper.VisibilityCondition(control, new List<VisibilityCondition>
        {
            new VisibilityCondition
            {
                Variable = "@Device.Capabilities",
                VisibleValue = "ThermostatCoolingSetpoint"
            },
            new VisibilityCondition
            {
                Variable = visibilityVariable,
                VisibleValue = "^Cool$|^Auto$|^$"
            }
        });
        return control;
    }

    /// <summary>
    /// Same as the cooling stepper, but with the heating capability and the pattern
    /// "^Heat$|^Auto$|^$". In Auto mode, or when the mode is empty, both steppers qualify at once.
    /// </summary>
    protected BaseControl1 CreateHeatingSetpoint(string label, string visibilityVariable)
    {
        var control = CreateSetpointStepper(label, "#F78D20");
        BindingHelper.VisibilityCondition(control, new List<VisibilityCondition>
        {
            new VisibilityCondition
            {
                Variable = "@Device.Capabilities",
                VisibleValue = "ThermostatHeatingSetpoint"
            },
            new VisibilityCondition
            {
                Variable = visibilityVariable,
                VisibleValue = "^Heat$|^Auto$|^$"
            }
        });
        return control;
    }

    /// <summary>
    /// Picks the stepper increment. A comma decimal separator alone counts as metric. Otherwise the
    /// current region's IsMetric decides, and any exception from RegionInfo.CurrentRegion yields
    /// false, so the step falls back to 1.
    /// </summary>
    private bool UseMetricSystem()
    {
        if(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",")
        {
            return true;
        }

        try
        {
            return System.Globalization.RegionInfo.CurrentRegion.IsMetric;
        }
        catch
        {
            return false;
        }
    }

    protected BaseControl1 CreateSetpointStepper(string variable, string color)
    {
        var step = UseMetricSystem() ? ".5" : "1";
        var leftButton = CreateSetpointButton(FontSymbol.PLUSCIRCLE, variable, step, "+=");
        leftButton.IconSize = "28";
        leftButton.Width = "62";
        leftButton.Height = "62";
        leftButton.VerticalAlignment = "Center";
        leftButton.BorderThickness = "1";
        // A corner radius of 31 is half of the 62 width and height, so the button is drawn as a
        // circle. Keep the three values in step if the size changes.
        leftButton.CornerRadius = "31";
        leftButton.Border = color;
        leftButton.Foreground = color;
        var label = new Label();
        label.FontSize = DpValue(27);
        label.Foreground = color;
        label.Text = Json(variable + ".Value");
        label.HorizontalAlignment = "Center";
        label.VerticalAlignment = "Center";
        label.TextAlignment = "Center";
        BindingHelper.SetWidth(label, 66);
        var rightButton = CreateSetpointButton(FontSymbol.MINUSCIRCLE, variable, step, "-=");
        rightButton.IconSize = "28";
        rightButton.Width = "62";
        rightButton.Height = "62";
        rightButton.VerticalAlignment = "Center";
        rightButton.BorderThickness = "1";
        rightButton.CornerRadius = "31";
        rightButton.Border = color;
        rightButton.Foreground = color;
        // leftButton holds the plus symbol but is added last, and rightButton holds minus but is
        // added first. On screen the order is minus, value, plus, from left to right.
        var panel = new StackPanel();
        panel.Items = new List<BaseControl1>();
        panel.Items.Add(rightButton);
        panel.Items.Add(label);
        panel.Items.Add(leftButton);
        panel.HorizontalAlignment = "Center";
        panel.VerticalAlignment = "Center";
        panel.Orientation = "Horizontal";
        return panel;
    }

    /// <summary>
    /// Shows a drop symbol next to the humidity value, only when the capabilities match
    /// "RelativeHumidityMeasurement".
    /// </summary>
    BaseControl1 CreateHumidityInformation()
    {
        var symbol = new IconElement();
        symbol.Icon = FontSymbol.TINT.ToString();
        symbol.IconSize = "11";
        symbol.HorizontalAlignment = "Center";
        symbol.VerticalAlignment = "Center";
        symbol.Margin = "0,2,0,0";
        var label = new Label();
        label.FontSize = DpValue(15);
        label.Text = Json("@Device.Humidity");
        label.HorizontalAlignment = "Center";
        label.TextAlignment = "Center";
        label.VerticalAlignment = "Center";
        label.Margin = Thickness(5, 0, 0, 0);
        var panel = new StackPanel();
        panel.Items = new List<BaseControl1>();
        panel.Items.Add(symbol);
        panel.Items.Add(label);
        panel.HorizontalAlignment = "Center";
        panel.VerticalAlignment = "Center";
        panel.Orientation = "Horizontal";
        BindingHelper.VisibilityCondition(panel, "@Device.Capabilities", "RelativeHumidityMeasurement", true);
        return panel;
    }

    /// <summary>
    /// Builds a hold selector: a ComboBox with a read-only text overlay laid over it in the same
    /// grid. The overlay shows the current hold state, and the combo underneath receives taps
    /// because the overlay panel has hit testing off.
    /// </summary>
    BaseControl1 CreateHoldControl()
    {
        // These items only drive the overlay text and are never added to the combo. "HoldUntil"
        // and "TemporaryHold" both map to the translated "Hold until", so either state reads the
        // same.
        var items = new List<TextSelectorItem>();
        items.Add(new TextSelectorItem
        {
            Value = "HoldUntil",
            Text = Translate("Hold until")
        });
        items.Add(new TextSelectorItem
        {
            Value = "NoHold",
            Text = Translate("Follow schedule")
        });
        items.Add(new TextSelectorItem
        {
            Value = "PermanentHold",
            Text = Translate("Hold permanently")
        });
        items.Add(new TextSelectorItem
        {
            Value = "TemporaryHold",
            Text = Translate("Hold until")
        });
        var label1 = new Label();
        label1.FontSize = DpValue(15);
        // "--" stays as the text when "@Device.ThermostatHoldState" matches none of the four item
        // values.
        label1.Text = "--";
        foreach (var item in items)
        {
            BindingHelper.AddItemSetter(label1, "@Device.ThermostatHoldState", item.Value, false, new Setter
            {
                Property = "Text",
                Value = item.Text
            });
        }
        var label2 = new Label();
        label2.FontSize = DpValue(15);
        label2.MultiBindingText = Format(" {0}", new string[] { "@Device.ThermostatHoldEndTime" });
        // The end time is appended after a leading space only for the two "hold until" states. For
        // example, "TemporaryHold" reads as "Hold until" followed by the end time, while
        // "PermanentHold" shows no time.
        BindingHelper.VisibilityCondition(label2, "@Device.ThermostatHoldState", "HoldUntil|TemporaryHold", true);
        var panel = new StackPanel();
        panel.Items = new List<BaseControl1>();
        panel.Orientation = "Horizontal";
        panel.Items.Add(label1);
        panel.Items.Add(label2);
        panel.VerticalAlignment = "Center";
        panel.HorizontalAlignment = "Center";
        panel.IsHitTestVisible = "False";
        var combo = new ComboBox();
        combo.ItemHeight = "48";
        combo.HorizontalContentAlignment = "Center";
        combo.VerticalContentAlignment = "Center";
        combo.Items = new List<ListItem>();
        combo.FontSize = "15";
        combo.BorderThickness = "1";
        combo.Border = ThemeResourceHelper.ToStaticResource("ForegroundBrush");
        // #00FFFFFF has alpha 00, so the combo's own selected text is fully transparent and only
        // the overlay text is visible. The selected-item background uses the same value further
        // down.
        combo.Foreground = "#00FFFFFF";
        combo.SelectedValue = Json("@Device.ThermostatHoldState");
        // The combo offers three choices only. "HoldUntil" can be shown by the overlay when the
        // device reports it, but it cannot be picked here.
        combo.Items.Add(new ComboBoxItem
        {
            Value = "TemporaryHold",
            Text = "Hold until next period"
        });
        combo.Items.Add(new ComboBoxItem
        {
            Value = "PermanentHold",
            Text = "Hold permanently"
        });
        combo.Items.Add(new ComboBoxItem
        {
            Value = "NoHold",
            Text = "No hold"
        });
        combo.SelectedItemForeground = ThemeResourceHelper.ToStaticResource("AccentBrush");
        combo.SelectedItemBackground = "#00FFFFFF";
        var grid = new Grid();
        grid.Items = new List<BaseControl1>();
        grid.Items.Add(combo);
        grid.Items.Add(panel);
        BindingHelper.SetHeight(grid, 39);
        BindingHelper.SetWidth(grid, 225);
        grid.HorizontalAlignment = "Center";
        BindingHelper.VisibilityCondition(grid, "@Device.Capabilities", "ThermostatHold", true);
        return grid;
    }

    BaseControl1 CreatePresetControl()
    {
        var button = new Button();
        button.BorderThickness = DpValue(1);
        button.Text = Json("@Device.ThermostatPreset");
        button.IsHitTestVisible = "False";
        button.BorderThickness = "1";
        button.Border = ThemeResourceHelper.ToStaticResource("ForegroundBrush");
        var presetsSelect = new ComboBox();
        presetsSelect.ItemHeight = "48";
        presetsSelect.HorizontalContentAlignment = "Center";
        presetsSelect.VerticalContentAlignment = "Center";
        presetsSelect.Items = new List<ListItem>();
        presetsSelect.FontSize = "15";
        presetsSelect.Foreground = "#00FFFFFF";
        presetsSelect.SelectedValue = Json("@Device.ThermostatPreset");
        presetsSelect.ItemsSource = Json("@Device.SupportedThermostatPresets");
        presetsSelect.SelectedItemForeground = ThemeResourceHelper.ToStaticResource("AccentBrush");
        presetsSelect.SelectedItemBackground = "#00FFFFFF";
        // The pattern ".*\S.*" needs at least one non-whitespace character, so the combo is hidden
        // when the supported preset list is empty or blank. The button text stays visible in that
        // case.
        BindingHelper.VisibilityCondition(presetsSelect, "@Device.SupportedThermostatPresets", ".*\\S.*", true);
        var grid = new Grid();
        grid.Items = new List<BaseControl1>();
        grid.Items.Add(presetsSelect);
        grid.Items.Add(button);
        BindingHelper.SetHeight(grid, 39);
        BindingHelper.SetWidth(grid, 225);
        grid.HorizontalAlignment = "Center";
        BindingHelper.VisibilityCondition(grid, "@Device.Capabilities", "ThermostatPreset", true);
        return grid;
    }

    BaseControl1 CreateFanControl()
    {
        var fansSelect = new ComboBox();
        fansSelect.ItemHeight = "48";
        fansSelect.HorizontalContentAlignment = "Center";
        fansSelect.VerticalContentAlignment = "Center";
        fansSelect.Items = new List<ListItem>();
        fansSelect.FontSize = "15";
        fansSelect.BorderThickness = "1";
        fansSelect.Border = ThemeResourceHelper.ToStaticResource("ForegroundBrush");
        fansSelect.Foreground = "#00FFFFFF";
        fansSelect.SelectedValue = Json("@Device.ThermostatFanMode");
        fansSelect.ItemsSource = Json("@Device.SupportedThermostatFanModes");
        fansSelect.SelectedItemForeground = ThemeResourceHelper.ToStaticResource("AccentBrush");
        fansSelect.SelectedItemBackground = "#00FFFFFF";
        var control = CreateInnerControl("Fan", FontSymbol.SNOWFLAKEO.ToString(), fansSelect, null, null);
        BindingHelper.VisibilityCondition(control, "@Device.Capabilities", "ThermostatFanMode", true);
        return control;
    }

    BaseControl1 CreateModeControl()
    {
        var modeSelect = new ComboBox();
        modeSelect.ItemHeight = "48";
        modeSelect.Items = new List<ListItem>();
        modeSelect.SelectedValue = Json("@Device.ThermostatMode");
        modeSelect.FontSize = "15";
        modeSelect.BorderThickness = "1";
        modeSelect.Border = ThemeResourceHelper.ToStaticResource("ForegroundBrush");
        modeSelect.Foreground = "#00FFFFFF";
        modeSelect.SelectedItemForeground = ThemeResourceHelper.ToStaticResource("AccentBrush");
        modeSelect.SelectedItemBackground = "#00FFFFFF";
        modeSelect.ItemsSource = Json("@Device.SupportedThermostatModes");
        var icons = new Dictionary<string, FontSymbol>();
        icons.Add("Auto", FontSymbol.EXPEDITEDSSL);
        icons.Add("Cool", FontSymbol.SNOW);
        icons.Add("Heat", FontSymbol.FIRE);
        icons.Add("Off", FontSymbol.POWEROFF);
        var control = CreateInnerControl("Mode", null, modeSelect, "@Device.ThermostatMode", icons);
        BindingHelper.VisibilityCondition(control, "@Device.Capabilities", "ThermostatMode", true);
        return control;
    }

    /// <summary>
    /// Assembles the page. statusROGrid holds seven stacked sections, and modesPanel holds the mode
    /// and fan tiles side by side; both are placed into a five-row outer grid. AddToGrid is called
    /// with row, column, row span and column span.
    /// </summary>
    public AlveMexContentPage BuildPage()
    {
        var humidityControl = CreateHumidityInformation();
        var temperatureLabelBeforeComma = new Label();
        temperatureLabelBeforeComma.FontWeight = "Light";
        temperatureLabelBeforeComma.FontSize = DpValue(139);
        temperatureLabelBeforeComma.Text = Json("@Device.Temperature.Value");
        // The negative top margin pulls the large temperature text up into the space above its
        // row.
        temperatureLabelBeforeComma.Margin = "0,-10,0,0";
        var temperatureLabelAfterComma = new Label();
        temperatureLabelAfterComma.FontWeight = "Light";
        temperatureLabelAfterComma.FontSize = DpValue(139);
        // Despite its name, this label only shows the degree sign. It sits in column 2, directly
        // right of the value in column 1.
        temperatureLabelAfterComma.Text = "°";
        temperatureLabelAfterComma.Margin = "0,-10,0,0";
        var activityAndModeLabel = new Label();
        activityAndModeLabel.FontSize = DpValue(15);
        activityAndModeLabel.Text = Json("@Device.ThermostatOperatingState");
        activityAndModeLabel.HorizontalAlignment = "Center";
        activityAndModeLabel.TextAlignment = "Center";
        activityAndModeLabel.VerticalAlignment = "Center";
        activityAndModeLabel.Opacity = ".5";
        activityAndModeLabel.Margin = "0,-10,0,-10";
        var coolingSetpoint = CreateCoolingSetpoint("@Device.CoolingSetpoint", "@Device.ThermostatMode");
        coolingSetpoint.Margin = Thickness(0, 39, 0, 0);
        var heatingSetpoint = CreateHeatingSetpoint("@Device.HeatingSetpoint", "@Device.ThermostatMode");
        heatingSetpoint.Margin = Thickness(0, 39, 0, 0);
        var presetControl = CreatePresetControl();
        presetControl.Margin = Thickness(0, 39, 0, 0);
        var holdControl = CreateHoldControl();
        holdControl.Margin = Thickness(0, 39, 0, 0);
        // The columns are *, Auto, *, so the Auto middle column stays centered with equal flexible
        // space on each side. The temperature value sits in it and the degree sign spills into the
        // right-hand column. Rows 3–6 span all three columns so the steppers, preset and hold
        // controls center on the full width.
        var statusROGrid = new Grid();
        statusROGrid.Items = new List<BaseControl1>();
        statusROGrid.ColumnDefinitions = new List<ColumnDefinition>();
        statusROGrid.ColumnDefinitions.Add(new ColumnDefinition
        {
            Width = "*"
        });
        statusROGrid.ColumnDefinitions.Add(new ColumnDefinition
        {
            Width = "Auto"
        });
        statusROGrid.ColumnDefinitions.Add(new ColumnDefinition
        {
            Width = "*"
        });
        // Seven rows, one per section in order: humidity, temperature, operating state, cooling,
        // heating, preset, hold. Every row is Auto, so a section hidden by its visibility
        // condition can collapse its row instead of leaving a fixed gap.
        statusROGrid.RowDefinitions = new List<RowDefinition>();
        statusROGrid.RowDefinitions.Add(new RowDefinition
        {
            Height = "Auto"
        });
        statusROGrid.RowDefinitions.Add(new RowDefinition
        {
            Height = "Auto"
        });
        statusROGrid.RowDefinitions.Add(new RowDefinition
        {
            Height = "Auto"
        });
        statusROGrid.RowDefinitions.Add(new RowDefinition
        {
            Height = "Auto"
        });
        statusROGrid.RowDefinitions.Add(new RowDefinition
        {
            Height = "Auto"
        });
        statusROGrid.RowDefinitions.Add(new RowDefinition
        {
            Height = "Auto"
        });
        statusROGrid.RowDefinitions.Add(new RowDefinition
        {
            Height = "Auto"
        });
        BindingHelper.AddToGrid(statusROGrid, humidityControl, 0, 1, 1, 1);
        BindingHelper.AddToGrid(statusROGrid, temperatureLabelBeforeComma, 1, 1, 1, 1);
        BindingHelper.AddToGrid(statusROGrid, temperatureLabelAfterComma, 1, 2, 1, 1);
        BindingHelper.AddToGrid(statusROGrid, activityAndModeLabel, 2, 1, 1, 1);
        BindingHelper.AddToGrid(statusROGrid, coolingSetpoint, 3, 0, 1, 3);
        BindingHelper.AddToGrid(statusROGrid, heatingSetpoint, 4, 0, 1, 3);
        BindingHelper.AddToGrid(statusROGrid, presetControl, 5, 0, 1, 3);
        BindingHelper.AddToGrid(statusROGrid, holdControl, 6, 0, 1, 3);
        // Row 1 is one of the outer grid's two Auto rows.
        statusROGrid.Row = 1;
        var tempControl = CreateModeControl();
        // A 48 margin on each side of both tiles leaves 48 + 48 = 96 between the two 80-wide
        // tiles.
        tempControl.Margin = Thickness(48, 0, 48, 0);
        var fanControl = CreateFanControl();
        fanControl.Margin = Thickness(48, 0, 48, 0);
        var modesPanel = new StackPanel();
        modesPanel.Items = new List<BaseControl1>();
        modesPanel.Items.Add(tempControl);
        modesPanel.Items.Add(fanControl);
        modesPanel.Row = 3;
        modesPanel.Margin = Thickness(0, 0, 0, 0);
        modesPanel.Orientation = "Horizontal";
        modesPanel.HorizontalAlignment = "Center";
        // Five rows: 2*, Auto, 2*, Auto, 1*. The status grid goes in row 1 and the modes panel in
        // row 3. The star rows split the leftover height 2:2:1, so with 500 leftover units rows 0,
        // 2 and 4 get 200, 200 and 100.
        var page = new AlveMex.Data.Grid();
        page.Items = new List<BaseControl1>();
        page.RowDefinitions = new List<RowDefinition>();
        page.RowDefinitions.Add(new RowDefinition
        {
            Height = "2*"
        });
        page.RowDefinitions.Add(new RowDefinition
        {
            Height = "Auto"
        });
        page.RowDefinitions.Add(new RowDefinition
        {
            Height = "2*"
        });
        page.RowDefinitions.Add(new RowDefinition
        {
            Height = "Auto"
        });
        page.RowDefinitions.Add(new RowDefinition
        {
            Height = "1*"
        });
        page.HorizontalAlignment = "Center";
        page.VerticalAlignment = "Stretch";
        page.Items.Add(statusROGrid);
        page.Items.Add(modesPanel);
        return CreateControlsPage(page);
    }
}
