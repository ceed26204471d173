using AlveMex.Communication;
using System;
using Xamarin.Forms;

namespace AlveMex.App.Interactivity
{
    /// <summary>
    /// A subscription to one variable of the comm service. The name is resolved through the
    /// device context ("@Device.Power" becomes "&lt;device&gt;.Power") and resolved again when
    /// the context changes. VariableChanged is raised on the main thread with the new value.
    /// </summary>
    internal class Variable
    {
        private readonly bool _forceValueVariable;
        private IDeviceContextController _contextController;
        private long _identity = -1L;

        public event EventHandler<string> VariableChanged;

        /// <summary>
        /// The name as written in the page.
        /// </summary>
        public string RequestedVariableName { get; private set; }

        /// <summary>
        /// The resolved name that is subscribed, or null.
        /// </summary>
        public string VariableName { get; private set; }

        public BaseDeviceVariable BaseVariable => VariableName != null ? App.CommService.GetVariable(VariableName) : null;

        public string VariableValue => BaseVariable?.VariableValue;

        public Variable(string variableName, bool forceValueVariable)
        {
            RequestedVariableName = variableName;
            _forceValueVariable = forceValueVariable;
        }

        public void Initialize(IDeviceContextController contextController)
        {
            if (_contextController != null)
                _contextController.DeviceContextChanged -= ContextController_DeviceContextChanged;

            _contextController = contextController;

            if (_contextController != null)
                _contextController.DeviceContextChanged += ContextController_DeviceContextChanged;

            Switch(RequestedVariableName);
        }

        public void Switch(string variableName)
        {
            Unsubscribe();
            RequestedVariableName = variableName;
            Subscribe();
        }

        private void ContextController_DeviceContextChanged(object sender, EventArgs e)
        {
            Switch(RequestedVariableName);
            VariableChanged?.Invoke(this, VariableValue);
        }

        private void Subscribe()
        {
            string name = RequestedVariableName;

            if (name == null)
                return;

            if (_contextController is ContextControllerBase contextController)
                name = contextController.GetVariableName(name);

            // Attribute-state variables are watched through their ".Value" member.
            if (_forceValueVariable && App.CommService.IsAttributeStateVariable(name))
                name = name + ".Value";

            VariableName = name;
            _identity = App.CommService.GenerateSubscribeId();
            App.CommService.AddVariableChanged(name, OnVariableChanged);
            App.CommService.SubscribeVariable(_identity, name);
        }

        private void Unsubscribe()
        {
            if (VariableName != null)
            {
                App.CommService.RemoveVariableChanged(VariableName, OnVariableChanged);
                App.CommService.UnsubscribeVariable(_identity, VariableName);
                VariableName = null;
            }
        }

        private void OnVariableChanged(object sender, VariableChangedArgs e)
        {
            if (e.Name == VariableName)
            {
                // A variable added after the subscription (Add Device) that turns out to be an
                // attribute-state one is watched through its ".Value" member from then on, as
                // Subscribe does; raising invokes a snapshot of the handlers, so switching is safe.
                if (_forceValueVariable && sender is AttributeStateVariable)
                    Device.BeginInvokeOnMainThread(() => { if (e.Name == VariableName) { Switch(RequestedVariableName); VariableChanged?.Invoke(this, VariableValue); } });
                else
                    Device.BeginInvokeOnMainThread(() => VariableChanged?.Invoke(this, e.Value));
            }
        }

        /// <summary>
        /// Writes the value; with waitAndCheck the write waits for the device's answer.
        /// </summary>
        public async void SetVariableValue(string value, bool waitAndCheck)
        {
            try
            {
                await App.CommService.SetVariableValueAsync(VariableName, value, !waitAndCheck);
            }
            catch (Exception ex)
            {
                AppManagerBase.Current.ShowToast(ex.Message);
            }
        }
    }
}
