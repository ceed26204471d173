/*
 * Sets a property on a named child of the element's context controller. The stored PropertyValue
 * is converted by that property's own controller, so the conversion suits the target type, and
 * then applied with SetValueOrBinding. A property name the child doesn't have throws an exception
 * naming it. The work is synchronous, so an already completed task is returned.
 */
namespace AlveMex.App.Interactivity
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using AlveMex.App.PropertyControllers;
    using Xamarin.Forms;

    internal class PropertyAction : ActionBase
    {
        public string TargetName { get; }
        public string Property { get; }
        public PropertyValue Value { get; }

        public PropertyAction(string targetName, string property, PropertyValue value) 
        {
            this.TargetName = targetName;
            this.Property = property;
            this.Value = value;
        }

        protected override Task InvokeInternal(ElementController elementController, CancellationToken cancellationToken)
        {
            if (elementController.ContextController.Children[this.TargetName].Properties.TryGetValue(this.Property, out var propertyController))
            {
                var value = propertyController.ConvertPropertyValue(this.Value);

                propertyController.SetValueOrBinding(value);
            }
            else
            {
                throw new Exception("Property '" + this.Property + "' not found");
            }

            return Task.FromResult(0);
        }
    }
}
