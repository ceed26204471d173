// Stand-in for Xamarin.Forms.Platform.WPF: Forms.Init sets the WPF platform services and registers the [assembly: ExportRenderer] renderers of the given assemblies.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.WPF;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(IEnumerable<Assembly> rendererAssemblies)
        {
            // The platform comes first: Application and DependencyService need it.
            Device.PlatformServices = new WPFPlatformServices(System.Windows.Threading.Dispatcher.CurrentDispatcher);
            Device.Info = new WPFDeviceInfo();
            Device.SetIdiom(TargetIdiom.Desktop);
            DependencyService.Register<ISystemResourcesProvider, AlveMex.HeadlessHost.SystemResourcesProvider>();
            var handlers = rendererAssemblies
                .SelectMany(assembly => assembly.GetCustomAttributes<ExportRendererAttribute>())
                .Cast<HandlerAttribute>()
                .ToArray();
            Registrar.RegisterRenderers(handlers);
        }
    }
}

namespace Xamarin.Forms.Platform.WPF
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}
