/*
 * Reads a value from a property of another element, named by a target name and a property name,
 * through the property controller that PropertyControllerBase resolves for this binding.
 */
using System;
using AlveMex.App.PropertyControllers;

namespace AlveMex.App.Interactivity
{
internal class PropertyBinding : IBinding
    {
        internal string TargetName { get; }
        internal string Property { get; }

        public PropertyBinding(string targetName, string property)
        {
            TargetName = targetName;
            Property = property;
        }

        /// <summary>
        /// A missing or unreadable property throws a plain Exception rather than returning null.
        /// </summary>
        public object GetValue(ContextControllerBase contextController)
        {
            PropertyControllerBase propertyController = PropertyControllerBase.GetPropertyController(contextController, this);
            if (propertyController == null)
                throw new Exception($"Property '{Property}' not found");
            if (!propertyController.CanGetValue)
                throw new Exception($"Can't get value from '{Property}'");

            return propertyController.GetValue();
        }
    }
}
