using System;
using System.Linq;
using System.Reflection;

namespace AlveMex.Communication
{
    /// <summary>
    /// Creates the running source for a source of the project. Each runtime source in this
    /// namespace carries the name of its data class and takes it in its constructor
    /// (HueBridge(Data.HueBridge), MqttClient(Data.MqttClient) ...), so the runtime class is found
    /// by name; the generic HttpClient and TcpClient run as HttpClientBase and TcpClientBase, since
    /// their own names mean the System types here. A data type with no runtime class throws
    /// NotSupportedException.
    /// </summary>
    internal static class DeviceFactory
    {
        public static BaseDeviceSource Create(AlveMex.Data.BaseDeviceSource data)
        {
            for (Type dataType = data.GetType(); dataType != typeof(AlveMex.Data.BaseDeviceSource); dataType = dataType.BaseType)
            {
                string name = dataType == typeof(AlveMex.Data.HttpClient) || dataType == typeof(AlveMex.Data.TcpClient) ? dataType.Name + "Base" : dataType.Name;
                Type runtimeType = typeof(DeviceFactory).Assembly.GetType(typeof(DeviceFactory).Namespace + "." + name);
                if (runtimeType != null && typeof(BaseDeviceSource).IsAssignableFrom(runtimeType) && !runtimeType.IsAbstract)
                {
                    foreach (ConstructorInfo constructor in runtimeType.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        // The data is the first argument; further arguments must be optional
                        // (Plugin(Data.Plugin data, string code = null)) and take their defaults.
                        ParameterInfo[] parameters = constructor.GetParameters();
                        if (parameters.Length == 0 || !parameters[0].ParameterType.IsInstanceOfType(data) || !parameters.Skip(1).All(p => p.IsOptional))
                            continue;
                        try
                        {
                            return (BaseDeviceSource)constructor.Invoke(parameters.Select((p, i) => i == 0 ? data : p.DefaultValue).ToArray());
                        }
                        catch (TargetInvocationException ex)
                        {
                            throw ex.InnerException;
                        }
                    }
                }
            }
            throw new NotSupportedException(data.GetType().Name + " is not supported");
        }
    }
}
