using AlveMex.App.Interactivity;
using AlveMex.App.PropertyControllers;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace AlveMex.App
{
    /// <summary>
    /// Runtime counterpart of one page element: its named property controllers (the names page
    /// data uses), its triggers and its load state.
    /// </summary>
    internal abstract class ElementController
    {
        private ContextControllerBase _contextController;

        public BindableObject Element { get; }

        public Dictionary<string, PropertyControllerBase> Properties { get; }

        public TriggerCollection Triggers { get; }

        public bool IsLoaded { get; private set; }

        public event EventHandler Loaded;
        public event EventHandler Unloaded;

        protected ElementController(BindableObject element)
        {
            Element = element;
            Properties = new Dictionary<string, PropertyControllerBase>();
            Triggers = new TriggerCollection();
        }

        /// <summary>
        /// The page (or page viewer) whose names and device context this element uses.
        /// </summary>
        public virtual ContextControllerBase ContextController => _contextController;

        internal virtual void SetPageController(ContextControllerBase pageController)
        {
            _contextController = pageController;
        }

        public void AddProperty(string name, PropertyControllerBase propertyController)
        {
            AddProperty(name, propertyController, Element);
        }

        /// <summary>
        /// A property of another bindable object of the element (e.g. its item appearance).
        /// </summary>
        public void AddProperty(string name, PropertyControllerBase propertyController, BindableObject target)
        {
            propertyController.SetOwner(this, target);
            Properties[name] = propertyController;
        }

        public void SetPropertyDefault(string name, PropertyValue value)
        {
            if (Properties.TryGetValue(name, out var propertyController))
                propertyController.SetDefaultValue(value);
        }

        /// <summary>
        /// Applies the defaults and bindings, then starts the triggers.
        /// </summary>
        public virtual void Initialize()
        {
            foreach (var property in Properties.Values)
                property.Initialize(ContextController);

            Triggers.Initialize(this, ContextController);
            FinishedLoadingExtraProperties();
        }

        public virtual void FinishedLoadingExtraProperties()
        {
        }

        internal async void SetIsLoaded(bool isLoaded)
        {
            if (IsLoaded == isLoaded)
                return;

            IsLoaded = isLoaded;

            try
            {
                if (isLoaded)
                {
                    OnLoaded(EventArgs.Empty);
                    await Triggers.RunLoadedEvents();
                }
                else
                {
                    OnUnloaded(EventArgs.Empty);
                    await Triggers.RunUnloadedEvents();
                }
            }
            catch (Exception ex)
            {
                AppManagerBase.Current.ShowToast(ex.Message);
            }
        }

        protected virtual void OnLoaded(EventArgs e)
        {
            Loaded?.Invoke(this, e);
        }

        protected virtual void OnUnloaded(EventArgs e)
        {
            Unloaded?.Invoke(this, e);
        }
    }
}
