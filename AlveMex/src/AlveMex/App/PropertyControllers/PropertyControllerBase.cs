/*
 * Keeps one bindable property of a Xamarin.Forms object fed from one source at a time: a plain
 * value, a named device variable, a multi-binding, or another property controller. SetOwner must
 * run before Initialize, which subscribes to the owner's PropertyChanged, applies the stored
 * default unless the property is read-only, and raises ValueChanged. Every switch of source first
 * detaches the other sources, so their change handlers stop writing to the property. Values pass
 * through Convert on the way in and ConvertBack on the way out, and a null result is replaced by
 * TargetNullValue.
 */
using AlveMex.App.Interactivity;
using System;
using Xamarin.Forms;
using MultiBinding = AlveMex.App.Interactivity.MultiBinding;

namespace AlveMex.App.PropertyControllers {
    internal abstract class PropertyControllerBase {
        public event EventHandler ValueChanged;

        private BindableObject _owner;
        private BindableProperty _property;
        private object _defaultValue;
        private ElementController _viewController;
        private Variable _bindingController;
        private MultiBindingController _multiBindingController;
        private PropertyControllerBase _propertyBindingController;
        public object DefaultValue => _defaultValue;
        /// <summary>
        /// The property's own default, after ConvertBack, so that writing it back through Convert
        /// restores that default.
        /// </summary>
        public virtual object TargetNullValue => ConvertBack(_property.DefaultValue);
        public BindableProperty BindableProperty => _property;
        /// <summary>
        /// GetValue dereferences _owner, so SetValueOrBinding checks this before reading a source
        /// controller.
        /// </summary>
        public bool CanGetValue => _owner != null;
        public bool ForceValueVariable { get; }

        public PropertyControllerBase(BindableProperty property, bool forceValueVariable = true) {
            ForceValueVariable = forceValueVariable;
            _property = property;
            _bindingController = new Variable(null, forceValueVariable);
            _multiBindingController = new MultiBindingController();
        }

        public void SetOwner(ElementController controller, BindableObject obj) {
            _viewController = controller;
            _owner = obj;
        }

        /// <summary>
        /// Needs SetOwner first, because it subscribes to _owner.PropertyChanged. The final
        /// ValueChanged lets controllers bound to this one read the new value.
        /// </summary>
        public void Initialize(IDeviceContextController pageViewController) {
            _bindingController.Initialize(pageViewController);
            _multiBindingController.Initialize(pageViewController);
            _owner.PropertyChanged += _owner_PropertyChanged;
            if (!_property.IsReadOnly)
                SetValueOrBinding(_defaultValue);
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        public void SetDefaultValue(PropertyValue value) {
            // The converted default may itself be a binding object, which SetValueOrBinding
            // interprets when Initialize runs.
            _defaultValue = ConvertPropertyValue(value);
        }

        /// <summary>
        /// Only strings go through ConvertFromXamlString; binding objects and other values are
        /// returned unchanged.
        /// </summary>
        public object ConvertPropertyValue(PropertyValue value) {
            if (value == null)
                return null;
            if (value.Value is string)
                return ConvertFromXamlString((string)value.Value);
            return value.Value;
        }

        protected virtual object Convert(object value) => value;
        protected virtual object ConvertBack(object value) => value;

        public object GetValue() => ConvertBack(_owner.GetValue(_property));

        public void SetValue(object value) {
            _owner.SetValue(_property, Convert(value));
        }

        /// <summary>
        /// Unlike SetValueFromAction, this also replaces the default that Initialize would apply.
        /// It skips the null check, so null reaches Convert directly instead of becoming
        /// TargetNullValue.
        /// </summary>
        public void SetValueFromScript(object value) {
            _defaultValue = value;
            RemoveMultiBinding();
            RemoveBinding();
            RemovePropertyBinding();
            SetValue(value);
        }

        private void RemoveBinding() {
            // Unsubscribing before the switch keeps the handler from firing while the variable is
            // cleared.
            _bindingController.VariableChanged -= _bindingVariable_VariableChanged;
            if (_bindingController.VariableName != null) {
                _bindingController.Switch(null);
            }
        }

        private void RemoveMultiBinding() {
            _multiBindingController.ValueChanged -= _multiBindingController_ValueChanged;
            _multiBindingController.Switch(null);
        }

        private void RemovePropertyBinding() {
            if (_propertyBindingController != null)
                _propertyBindingController.ValueChanged -= _propertyBindingController_ValueChanged;
            _propertyBindingController = null;
        }

        private void _propertyBindingController_ValueChanged(object sender, EventArgs e) {
            // The source's GetValue has already applied its own ConvertBack.
            SetValueWithNullCheck(_propertyBindingController.GetValue());
        }

        private void _owner_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            // The owner raises PropertyChanged for all of its properties, so only changes to this
            // one are forwarded.
            if (e.PropertyName == BindableProperty.PropertyName)
                ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        private void _bindingVariable_VariableChanged(object sender, string e) {
            SetValueFromVariable();
        }

        private void SetValueFromVariable() {
            // Any exception from the conversion or the write is swallowed, so the property keeps
            // its previous value.
            try {
                var value = ConvertFromVariable(_bindingController.BaseVariable);
                SetValueWithNullCheck(value);
            }
            catch { }
        }

        private void _multiBindingController_ValueChanged(object sender, EventArgs e) {
            SetValueWithNullCheck(_multiBindingController.Value);
        }

        /// <summary>
        /// For example, a null from a variable becomes TargetNullValue, the property default after
        /// ConvertBack, which SetValue then passes back through Convert.
        /// </summary>
        private void SetValueWithNullCheck(object value) {
            if (value != null)
                SetValue(value);
            else
                SetValue(TargetNullValue);
        }

        public void SetVariable(string value, bool waitAndCheck = true) {
            // Does nothing unless a variable binding is active.
            if (_bindingController.VariableName != null)
                _bindingController.SetVariableValue(value, waitAndCheck);
        }

        /// <summary>
        /// Looks up the target element by name among the context's children, then the named
        /// property on it. Returns null if either is missing or the context has no controller or
        /// children.
        /// </summary>
        internal static PropertyControllerBase GetPropertyController(ContextControllerBase context, PropertyBinding propertyBinding) {
            ElementController elem = null;
            PropertyControllerBase result = null;
            if (context.ContextController?.Children?.TryGetValue(propertyBinding.TargetName, out elem) == true
                && elem.Properties.TryGetValue(propertyBinding.Property, out result))
                return result;
            return null;
        }

        public void SetValueOrBinding(object value) {
            if (value is VariableBinding) {
                RemoveMultiBinding();
                RemovePropertyBinding();
                VariableBinding variable = (VariableBinding)value;
                // Rebinding the variable that was already requested keeps the existing
                // subscription and does not rewrite the value.
                if (variable.Variable != _bindingController.RequestedVariableName) {
                    RemoveBinding();
                    _bindingController.Switch(variable.Variable);
                    SetValueFromVariable();
                    // Subscribing after the first read means that read does not also go through
                    // the change handler.
                    _bindingController.VariableChanged += _bindingVariable_VariableChanged;
                }
            }
            else if (value is MultiBinding) {
                RemoveBinding();
                RemovePropertyBinding();
                MultiBinding multiBinding = (MultiBinding)value;
                // This is a reference comparison, so passing the same MultiBinding instance again
                // does nothing.
                if ((object)multiBinding != (object)_multiBindingController.MultiBinding) {
                    RemoveMultiBinding();
                    _multiBindingController.Switch(multiBinding);
                    SetValueWithNullCheck(_multiBindingController.Value);
                    _multiBindingController.ValueChanged += _multiBindingController_ValueChanged;
                }
            }
            else if (value is PropertyBinding) {
                RemoveMultiBinding();
                RemoveBinding();
                var controller = GetPropertyController(_viewController.ContextController, (PropertyBinding)value);
                // If no controller is found, val stays null, and the property receives
                // TargetNullValue.
                if (controller != _propertyBindingController) {
                    object val = null;
                    RemovePropertyBinding();
                    _propertyBindingController = controller;
                    if (_propertyBindingController != null) {
                        _propertyBindingController.ValueChanged += _propertyBindingController_ValueChanged;
                        // A source controller without an owner yields null instead of throwing.
                        if (_propertyBindingController.CanGetValue)
                            val = _propertyBindingController.GetValue();
                    }
                    SetValueWithNullCheck(val);
                }
            }
            else {
                RemoveMultiBinding();
                RemoveBinding();
                RemovePropertyBinding();
                SetValueWithNullCheck(value);
            }
        }

        /// <summary>
        /// Detaches all sources like SetValueFromScript but keeps the stored default and applies
        /// the null check.
        /// </summary>
        public void SetValueFromAction(object value) {
            RemoveMultiBinding();
            RemoveBinding();
            RemovePropertyBinding();
            SetValueWithNullCheck(value);
        }

        public virtual object ConvertFromXamlString(string value) {
            return value;
        }

        public virtual object ConvertFromVariable(AlveMex.Communication.BaseDeviceVariable variable) {
            // A null variable passes null on to the string conversion.
            return ConvertFromVariableString(variable?.VariableValue);
        }

        protected virtual object ConvertFromVariableString(string value) {
            return value;
        }
    }
}
