/*
 * Base class for controllers that own a table of named child controllers and a device context
 * string. FindChild and FindName look names up in Children under a lock. Setting DeviceContext to
 * a new value raises DeviceContextChanged, which page browsers listen to so they can recompute
 * their own context.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using AlveMex.App.PropertyControllers;
using Xamarin.Forms;

namespace AlveMex.App
{
    internal abstract class ContextControllerBase : VisualElementController, IDeviceContextController
    {
        private readonly object _lock = new object();
        private string _deviceContext;

        public event EventHandler DeviceContextChanged;

        public List<ElementController> AllChildren { get; }

        public Dictionary<string, ElementController> Children { get; }

        /// <summary>
        /// A context controller serves as its own context controller.
        /// </summary>
        public override ContextControllerBase ContextController => this;

        [Obfuscation(Feature = "renaming", Exclude = true)]
        public object FindName(string name)
        {
            return FindChild(name);
        }

        public object FindChild(string name)
        {
            lock (_lock)
            {
                // A null name returns null before it reaches ContainsKey, which would throw on a
                // null key.
                if (name != null && Children.ContainsKey(name))
                    return Children[name];
                else
                    return null;
            }
        }

        public string DeviceContext
        {
            get => _deviceContext;
            set
            {
                // Only a real change is stored and announced, so assigning the same string raises
                // no event.
                if (_deviceContext != value)
                {
                    _deviceContext = value;
                    DeviceContextChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Resolves "@Device" at the start of a variable name to the device context.
        /// </summary>
        public string GetVariableName(string name)
        {
            // With DeviceContext "Pump1", "@Device.Speed" becomes "Pump1.Speed". When
            // DeviceContext is null or the prefix is absent, the name comes back unchanged.
            if (name != null && DeviceContext != null && name.StartsWith("@Device"))
                return DeviceContext + name.Substring("@Device".Length);

            return name;
        }

        public ContextControllerBase(VisualElement element)
            : base(element)
        {
            AllChildren = new List<ElementController>();
            Children = new Dictionary<string, ElementController>();
        }
    }
}
