/*
 * Calls a public method by name through reflection, on either the app's event-controller wrapper
 * (target "App") or a named child of the element's context controller. The parameter text is split
 * on CRLF into one string argument per line. The method is then looked up by its name and that
 * many string parameters. Methods declared to return Task are awaited, and any other method is
 * called and its result dropped.
 */
namespace AlveMex.App.Interactivity
{
    using System;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;
    using Xamarin.Forms;

    internal class MethodAction: ActionBase
    {
        public string TargetName { get; set; }
        public string Method { get; set; }
        public PropertyValue Parameters { get; set; }

        public MethodAction(string targetName, string method, PropertyValue parameters)
        {
            this.TargetName = targetName;
            this.Method = method;
            this.Parameters = parameters;
        }

        protected override async Task InvokeInternal(ElementController elementController, CancellationToken cancellationToken)
        {
            object target;

            if (this.TargetName == "App")
            {
                target = AppManagerBase.Current.EventControllerAppWrapper;
            }
            else
            {
                // Any other target name is looked up among the context controller's children, so
                // elementController must be non-null here.
                target = elementController.ContextController.Children[this.TargetName];
            }

            object[] parameters = null;
            var parameterValue = this.Parameters?.GetValueAsString(elementController?.ContextController);

            // RefreshDevice without an explicit argument falls back to the device name read from
            // the variable "<DeviceContext>.Name". Without a device context it is called with no
            // arguments.
            if (this.Method == "RefreshDevice" && string.IsNullOrEmpty(parameterValue))
            {
                if (elementController?.ContextController?.DeviceContext != null)
                {
                    parameterValue = App.CommService.GetVariableValue(elementController.ContextController.DeviceContext + ".Name");
                }
            }

            MethodInfo methodInfo;

            if (!string.IsNullOrEmpty(parameterValue))
            {
                // For example, "a\r\nb" gives two arguments, so the method must take exactly
                // (string, string). A lone "\n" is not a separator.
                parameters = parameterValue.Split(new string[] { "\r\n" }, System.StringSplitOptions.None);

                methodInfo = target.GetType().GetMethod(this.Method, parameters.Select(x => typeof(string)).ToArray());
            }
            else
            {
                parameters = new string[0];

                // With no parameter text, only a parameterless overload matches.
                methodInfo = target.GetType().GetMethod(this.Method, new Type[0]);
            }

            if (methodInfo == null)
            {
                throw new Exception("Method '" + this.Method + "' not found");
            }
           
            // Only a declared return type of exactly Task is awaited. Exceptions thrown by the
            // invoked method arrive wrapped in TargetInvocationException.
            if (methodInfo.ReturnType == typeof(Task))
            {
                var result = methodInfo.Invoke(target, parameters) as Task;

                if (result != null)
                {
                    await result;
                }
            }
            else
            {
                methodInfo.Invoke(target, parameters);
            }
        }
    }
}
