// Stand-in for ICSharpCode.WpfDesign (extensions): default initializers, found by [ExtensionFor], fill in a component the designer has just created.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ICSharpCode.WpfDesign.Extensions
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ExtensionForAttribute : Attribute
    {
        public ExtensionForAttribute(Type designedItemType)
        {
            DesignedItemType = designedItemType;
        }

        public Type DesignedItemType { get; }
    }

    public abstract class DefaultInitializer
    {
        public abstract void InitializeDefaults(DesignItem item);

        static readonly List<Assembly> assemblies = new List<Assembly>();

        public static void RegisterAssembly(Assembly assembly)
        {
            if (!assemblies.Contains(assembly))
                assemblies.Add(assembly);
        }

        /// <summary>Runs every registered initializer whose [ExtensionFor] type the item's component is.</summary>
        public static void InitializeAll(DesignItem item)
        {
            foreach (var type in assemblies.SelectMany(a => a.GetTypes()).Where(t => typeof(DefaultInitializer).IsAssignableFrom(t) && !t.IsAbstract))
                if (type.GetCustomAttributes<ExtensionForAttribute>().Any(a => a.DesignedItemType.IsAssignableFrom(item.ComponentType)))
                    ((DefaultInitializer)Activator.CreateInstance(type)).InitializeDefaults(item);
        }
    }
}
