/*
 * Gives script code name-based access to an ElementController: a read tries the controller's own
 * property controllers, then a public runtime property, then a public instance method returned as
 * a callable Action. Writes use the same first two routes but are posted to the UI thread, and any
 * exception there is shown as a toast rather than thrown. After Dispose drops the reference, reads
 * return null and writes do nothing.
 */
using System;
using System.Reflection;

namespace AlveMex.App
{
    internal class UIObjectWrapper : IDisposable
    {
        private ElementController _actualObject;

        public UIObjectWrapper(ElementController actualObject)
        {
            _actualObject = actualObject;
        }
        [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
        public object this[string propertyName]
        {
            get
            {
                if (_actualObject == null)
                {
                    return null;
                }
                if (_actualObject.Properties.TryGetValue(propertyName, out var controller))
                {
                    return controller.GetValue();
                }

                PropertyInfo pi = _actualObject.GetType().GetRuntimeProperty(propertyName);
                if (pi != null)
                {
                    return pi.GetValue(_actualObject);
                }
                // Only a public instance method matches; the returned Action calls it with no
                // arguments, and the call runs later on the main thread, not on the caller's
                // thread.
                MethodInfo methodInfo = _actualObject.GetType().GetMethod(propertyName,
                    BindingFlags.Instance | BindingFlags.Public);
                if (methodInfo != null)
                {
                    return new Action(() =>
                    {
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                        {
                            try
                            {
                                methodInfo.Invoke(_actualObject, new object[] { });
                            }
                            catch (Exception ex)
                            {
                                App.Current.DisplayToast(ex.Message);
                            }
                        });
                    });
                }

                // A name that matches no controller, property or method is an error on read,
                // whereas the setter silently ignores it.
                throw new NotSupportedException();
            }
            set
            {
                if (_actualObject == null)
                {
                    return;
                }
                // The write is queued, so a read right after setting can still return the old
                // value.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        if (_actualObject.Properties.TryGetValue(propertyName, out var controller))
                        {
                            controller.SetValueFromScript(value);
                        }
                        else
                        {
                            PropertyInfo pi = _actualObject.GetType().GetRuntimeProperty(propertyName);
                            if (pi != null)
                            {
                                pi.SetValue(_actualObject, value);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        App.Current.DisplayToast(ex.Message);
                    }
                });
            }
        }

        public void Dispose()
        {
            _actualObject = null;
        }
    }
}
