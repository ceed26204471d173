using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Data;

namespace AlveMex.Communication
{
sealed class GlobalCacheDeviceEditor : DefaultEditor
{
    readonly GCDevice _Presenter;
    CollectionForEditor _Connectors = new CollectionForEditor();
    CollectionForEditor _Brands = new CollectionForEditor();
    CollectionForEditor _DeviceTypes = new CollectionForEditor();
    CollectionForEditor _Models = new CollectionForEditor();
    GCIRDatabase _IrDb;

    bool _LoggedIn;
    Device _Device;
    IEditorPresenter _Presenter1;
    Task _LoginTask;

    public GlobalCacheDeviceEditor(GCDevice _Presenter, Device device) : base(new GlobalCacheClientDevice())
    {
        this._Presenter = _Presenter;
        _Device = device;
        _IrDb = new GCIRDatabase();

        ((BindableBase)EditObject).PropertyChanged += _GlobalCache_PropertyChanged;
    }

    public override string Title { get { return "Device"; } }

    public GlobalCacheClientDevice GetClientDevice()
    {
        return (GlobalCacheClientDevice)EditObject;
    }

    GCDevice _GetPresenter()
    {
        return _Presenter;
    }

    public override void OnAppearing()
    {
        base.OnAppearing();

        DeviceService.Current.AppManager.IsBusy = true;
        // Runs off the UI thread; the busy flag set above is cleared in _Initialize's finally
        // block, unless the page was closed first.
        Task.Run(() => _Initialize(_Presenter1.CloseCancellationToken));
    }

    public override void OnClose(EditorResult result)
    {
        base.OnClose(result);

        _Presenter1 = null;

        // Sign-out only follows a completed sign-in; any sign-out error is swallowed in
        // _LogoutAsync.
        if (_LoggedIn)
        {
            // The close token is not passed, so closing the page cannot cancel its own sign-out.
            Task.Run(() => _LogoutAsync(CancellationToken.None));
        }
    }

    public override void OnPresented(IEditorPresenter presenter)
    {
        base.OnPresented(presenter);

        _Presenter1 = presenter;
    }

    void _GlobalCache_PropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        // Changes made before the page is presented or after it closes are ignored, since the
        // reload needs the presenter's close token.
        if (_Presenter1 == null) return;

        switch (args.PropertyName)
        {
            // A new brand invalidates the type and model below it, so both are reset before the
            // type list is reloaded.
            case nameof(GlobalCacheClientDevice.Brand):
                GetClientDevice().DeviceType = null;
                GetClientDevice().Model = null;

                if (!String.IsNullOrWhiteSpace(GetClientDevice().Brand))
                {
                    _DeviceTypes.BeginUpdate();
                    _DeviceTypes.Clear();
                    _DeviceTypes.Add(new CollectionForEditorItem("Loading...", "Loading..."));
                    _DeviceTypes.EndUpdate();

                    // The list shows a single "Loading..." entry until the background request
                    // replaces it on the main thread.
                    Task.Run(() => _RegisterDeviceTypesAsync(_Presenter1.CloseCancellationToken));
                }
                else
                    _DeviceTypes.Clear();
                break;

            // A new device type invalidates the chosen model, so it is reset before the model list
            // is reloaded.
            case nameof(GlobalCacheClientDevice.DeviceType):
                GetClientDevice().Model = null;

                if (!String.IsNullOrWhiteSpace(GetClientDevice().DeviceType))
                {
                    _Models.BeginUpdate();
                    _Models.Clear();
                    _Models.Add(new CollectionForEditorItem("Loading...", "Loading..."));
                    _Models.EndUpdate();

                    Task.Run(() => _RegisterModelsAsync(_Presenter1.CloseCancellationToken));
                }
                else
                    _Models.Clear();
                break;
        }
    }

    public override async Task<bool> Save(CancellationToken cancellationToken)
    {
        if (String.IsNullOrEmpty(GetClientDevice().Connector))
            throw new Exception("Please select a connector.");

        // The connector text is built in _Initialize as "<label> <type>", so index 0 is the port
        // label and index 1 the connector type; a label with its own space would shift the type
        // into the wrong slot.
        var _Connector = GetClientDevice().Connector.Split(' ');
        var _Id = _Connector[0];
        var _Type = _Connector[1];

        switch (_Type)
        {
            case "Relay":
                _Device.DisplayName = "Relay " + _Id;
                _Device.Id = _Id;
                _Device.Capabilities = "Switch";
                _Device.DeviceType = DeviceTypeEnum.Switch.ToString();
                _Device.TileTemplate = DeviceTypeEnum.Switch.ToString() + "Tile.xaml";
                _Device.DetailsTemplate = DeviceTypeEnum.Switch.ToString() + "Details.xaml";
                _Device.DeviceTypeEnum = DeviceTypeEnum.Switch;
                _Device.Icon = FontSymbol.RELAY.ToString();
                break;

            case "Sensor":
                _Device.DisplayName = "Sensor " + _Id;
                _Device.Id = _Id;
                _Device.Capabilities = "ContactSensor";
                _Device.DeviceType = DeviceTypeEnum.ContactSensor.ToString();
                _Device.TileTemplate = DeviceTypeEnum.ContactSensor.ToString() + "Tile.xaml";
                _Device.DetailsTemplate = DeviceTypeEnum.ContactSensor.ToString() + "Details.xaml";
                _Device.DeviceTypeEnum = DeviceTypeEnum.ContactSensor;
                _Device.Icon = FontSymbol.Sensor.ToString();
                break;

            case "IR":
                var globalCache = (GlobalCacheClient)_GetPresenter().Data;

                if (String.IsNullOrEmpty(GetClientDevice().Brand))
                    throw new Exception("Please select a brand.");

                if (String.IsNullOrEmpty(GetClientDevice().DeviceType))
                    throw new Exception("Please select a device type.");

                if (String.IsNullOrEmpty(GetClientDevice().Model))
                    throw new Exception("Please select a model.");

                if (globalCache.CodeSets == null)
                    globalCache.CodeSets = new ObservableCollection<GlobalCacheCodeSet>();

                // The code set is downloaded only once per model name; a second device of the same
                // model reuses the stored set.
                if (!globalCache.CodeSets.Where(_ => _.Name == GetClientDevice().Model).Any())
                {
                    var code = await _IrDb.GetCodeset(GetClientDevice().Model, cancellationToken);

                    globalCache.CodeSets.Add(new GlobalCacheCodeSet { Name = GetClientDevice().Model, Value = code });
                }

                _Device.DisplayName = GetClientDevice().Brand + " " + GetClientDevice().DeviceType;
                // IR devices share the port label, so the model is appended to the id to tell
                // apart devices on the same port.
                _Device.Id = _Id + "," + GetClientDevice().Model;
                _Device.Capabilities = "MediaControl";
                _Device.DeviceType = DeviceTypeEnum.GlobalCache.ToString();
                _Device.TileTemplate = DeviceTypeEnum.GlobalCache.ToString() + "Tile.xaml";
                _Device.DetailsTemplate = DeviceTypeEnum.GlobalCache.ToString() + "Details.xaml";
                _Device.DeviceTypeEnum = DeviceTypeEnum.GlobalCache;
                _Device.Icon = _IrDb.GetTypeSymbol(GetClientDevice().DeviceType).ToString();
                break;

            default:
                throw new NotSupportedException("Unsupported connector type");
        }

        return await base.Save(cancellationToken);
    }

    async void _Initialize(CancellationToken cancellation)
    {
        GCConnector[] connectors = null;

        try
        {
            Exception error = null;

            try
            {
                if (String.IsNullOrEmpty(_GetPresenter().HostName))
                    throw new Exception("Please go back & set the IP address.");

                await _GetPresenter().AuthorizeAndConnect(cancellation);

                try
                {
                    try
                    {
                        connectors = await _GetPresenter().GetConnectors(cancellation);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Failed to connect to '" + _GetPresenter().HostName + "'. The following error was received:\n\n" + ex.Message + "\n\nPlease go back and make sure the IP Address is correct.");
                    }
                }
                finally
                {
                    // Disconnect runs even when the mode change or port query fails, so the
                    // adapter is not left holding the connection.
                    await _GetPresenter().TryDisconnect();
                }

                // Checked after the disconnect so a closed page neither starts the sign-in nor
                // fills lists it no longer shows.
                cancellation.ThrowIfCancellationRequested();

                if (connectors != null)
                {
                    // Sign-in and the brand download happen only when the adapter reports at least
                    // one IR port; without one, _LoginTask stays null.
                    if (connectors.Where(_ => _.ConnectorType == GCConnectorType.IR).Any())
                    {
                        // Started before the brand request so every list request below awaits the
                        // same sign-in instead of signing in again.
                        _LoginTask = _LoginAsync(cancellation);

                        _RegisterBrandsAsync(cancellation);
                    }

                    _InvokeOnMainThread(() =>
                    {
                        _Connectors.BeginUpdate();

                        foreach (var item in connectors)
                        {
                            // Relay and sensor ports already taken by a device of this source are
                            // hidden, while IR ports are always listed because one port can drive
                            // several IR devices.
                            if (item.ConnectorType != GCConnectorType.IR &&
                                _GetPresenter().Data.Devices.Where(_ => _.Id == item.Address).Any())
                                continue;

                            var text = item.Address + " " + item.ConnectorType.ToString();

                            _Connectors.Add(new CollectionForEditorItem(text, text));
                        }

                        _Connectors.EndUpdate();
                    });
                }
            }
            catch (Exception ex)
            {
                error = ex;
            }

            // A failure after the page was closed is not shown, since the user has already left.
            if (error != null && !cancellation.IsCancellationRequested)
                await DeviceService.Current.DisplayAlert(null, error.Message, null, "OK");
        }
        finally
        {
            // When cancelled, the busy flag is left alone because the presenter that would marshal
            // the call is gone.
            if (!cancellation.IsCancellationRequested)
                _InvokeOnMainThread(() => DeviceService.Current.AppManager.IsBusy = false);
        }
    }

    void _InvokeOnMainThread(Action action)
    {
        // Does nothing after OnClose has cleared the presenter, so late results from background
        // requests are dropped.
        _Presenter1?.InvokeOnMainThread(action);
    }

    async Task _LoginAsync(CancellationToken cancellation)
    {
        await _IrDb.Login(cancellation);

        _LoggedIn = true;
    }

    async void _LogoutAsync(CancellationToken cancellation)
    {
        try
        {
            await _IrDb.Logout(cancellation);
        }
        catch
        {
        }
    }

    async void _RegisterBrandsAsync(CancellationToken cancellation)
    {
        Exception error = null;

        try
        {
            // Waits for the shared sign-in so the request is not sent before the session exists.
            await _LoginTask;

            var brands = await _IrDb.GetBrands(cancellation);

            _InvokeOnMainThread(() =>
            {
                _Brands.BeginUpdate();
                _Brands.Clear();
                _Brands.AddRange(brands.Select(_ => new CollectionForEditorItem(_, _)));
                _Brands.EndUpdate();
            });
        }
        catch (Exception ex)
        {
            error = ex;
        }

        if (error != null && !cancellation.IsCancellationRequested)
            await DeviceService.Current.DisplayAlert(null, error.Message, null, "OK");
    }

    async void _RegisterDeviceTypesAsync(CancellationToken cancellation)
    {
        Exception error = null;

        try
        {
            await _LoginTask;

            var deviceTypes = await _IrDb.GetTypes(GetClientDevice().Brand, cancellation);

            _InvokeOnMainThread(() =>
            {
                _DeviceTypes.BeginUpdate();
                _DeviceTypes.Clear();
                _DeviceTypes.AddRange(deviceTypes.Select(_ => new CollectionForEditorItem(_, _)));
                _DeviceTypes.EndUpdate();
            });
        }
        catch (Exception ex)
        {
            error = ex;
        }

        if (error != null && !cancellation.IsCancellationRequested)
            await DeviceService.Current.DisplayAlert(null, error.Message, null, "OK");
    }

    async void _RegisterModelsAsync(CancellationToken cancellation)
    {
        Exception error = null;

        try
        {
            await _LoginTask;

            var devices = await _IrDb.GetModels(GetClientDevice().Brand, GetClientDevice().DeviceType, cancellation);

            _InvokeOnMainThread(() =>
            {
                _Models.BeginUpdate();
                _Models.Clear();
                // Key is shown as the text and Value is kept as the item value, unlike brands and
                // types where both are the same string.
                _Models.AddRange(devices.Select(_ => new CollectionForEditorItem(_.Key, _.Value)));
                _Models.EndUpdate();
            });
        }
        catch (Exception ex)
        {
            error = ex;
        }

        if (error != null && !cancellation.IsCancellationRequested)
            await DeviceService.Current.DisplayAlert(null, error.Message, null, "OK");
    }

    public override CollectionForEditor GetItemsSource(string propertyName)
    {
        switch (propertyName)
        {
            case nameof(GlobalCacheClientDevice.Connector): return _Connectors;
            case nameof(GlobalCacheClientDevice.Brand): return _Brands;
            case nameof(GlobalCacheClientDevice.DeviceType): return _DeviceTypes;
            case nameof(GlobalCacheClientDevice.Model): return _Models;
        }

        return null;
    }

    public override bool IsVisible(string propertyName, bool value)
    {
        // Relies on the connector text ending in the type name added by _Initialize, as in
        // "<label> IR".
        var hasIR = GetClientDevice().Connector != null && GetClientDevice().Connector.EndsWith(" IR");

        switch (propertyName)
        {
            case nameof(GlobalCacheClientDevice.Connector): return true;
            case nameof(GlobalCacheClientDevice.Brand): return hasIR;
            // Each IR field appears only once the field above it has a value, giving brand, then
            // type, then model.
            case nameof(GlobalCacheClientDevice.DeviceType): return hasIR && !String.IsNullOrEmpty(GetClientDevice().Brand);
            case nameof(GlobalCacheClientDevice.Model): return hasIR && !String.IsNullOrEmpty(GetClientDevice().DeviceType);
        }

        return base.IsVisible(propertyName, value);
    }

    public override bool ValidateName(string name)
    {
        // The device being edited is left out, so keeping its own name still passes.
        return Devices.Current.Sources.SelectMany(_ => _.Devices).Where(_ => _ != _Device).Where(_ => _.Name == name).Count() == 0;
    }
}
}
