// Stand-in for ICSharpCode.WpfDesign.XamlDom: XAML is read with the WPF XamlReader into live objects; each object is kept with its parent and document.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;
using System.Xml;
using System.Xml.Linq;

namespace ICSharpCode.WpfDesign.XamlDom
{
    public class XamlTypeFinder
    {
        readonly List<Assembly> assemblies = new List<Assembly>();

        public IReadOnlyList<Assembly> Assemblies => assemblies;

        public void RegisterAssembly(Assembly assembly)
        {
            if (!assemblies.Contains(assembly))
                assemblies.Add(assembly);
        }
    }

    public class XamlParserSettings
    {
        public XamlTypeFinder TypeFinder { get; set; } = new XamlTypeFinder();
    }

    public class XamlDocument
    {
        internal XamlDocument(XamlParserSettings settings, IDictionary<string, string> namespaces)
        {
            Settings = settings;
            Namespaces = namespaces;
        }

        public XamlParserSettings Settings { get; }

        /// <summary>The xmlns prefixes declared on the root element.</summary>
        public IDictionary<string, string> Namespaces { get; }

        public XamlObject RootElement { get; internal set; }
    }

    public class XamlObject
    {
        public XamlObject(XamlDocument document, XamlObject parent, object instance)
        {
            OwnerDocument = document;
            ParentObject = parent;
            Instance = instance;
        }

        public XamlDocument OwnerDocument { get; }

        public XamlObject ParentObject { get; }

        public object Instance { get; }

        public Type ElementType => Instance.GetType();
    }

    public static class XamlParser
    {
        public static XamlDocument Parse(XmlReader reader, XamlParserSettings settings)
        {
            var xml = XDocument.Load(reader);
            var namespaces = xml.Root.Attributes().Where(a => a.IsNamespaceDeclaration)
                .ToDictionary(a => a.Name.Namespace == XNamespace.None ? string.Empty : a.Name.LocalName, a => a.Value);
            var document = new XamlDocument(settings, namespaces);
            document.RootElement = new XamlObject(document, null, XamlReader.Parse(xml.ToString(), CreateContext(namespaces)));
            return document;
        }

        /// <summary>Reads a XAML fragment with the namespaces of the document that holds root.</summary>
        public static XamlObject ParseSnippet(XamlObject root, string xaml, XamlParserSettings settings)
        {
            var namespaces = root.OwnerDocument?.Namespaces ?? new Dictionary<string, string>();
            return new XamlObject(root.OwnerDocument, root, XamlReader.Parse(xaml, CreateContext(namespaces)));
        }

        static ParserContext CreateContext(IDictionary<string, string> namespaces)
        {
            var context = new ParserContext();
            foreach (var ns in namespaces)
                context.XmlnsDictionary[ns.Key] = ns.Value;
            return context;
        }
    }

    public static class XamlStaticTools
    {
        public static string GetXaml(XamlObject xamlObject) => XamlWriter.Save(xamlObject.Instance);
    }

    public static class NameScopeHelper
    {
        /// <summary>The name scope of the document root that holds the object.</summary>
        public static INameScope GetNameScopeFromObject(XamlObject obj)
        {
            while (obj?.ParentObject != null)
                obj = obj.ParentObject;
            return obj?.Instance is DependencyObject d ? NameScope.GetNameScope(d) : null;
        }
    }

    public static class DesignTimeProperties
    {
        public static readonly DependencyProperty DesignWidthProperty = DependencyProperty.RegisterAttached(
            "DesignWidth", typeof(double), typeof(DesignTimeProperties), new PropertyMetadata(0.0));

        public static readonly DependencyProperty DesignHeightProperty = DependencyProperty.RegisterAttached(
            "DesignHeight", typeof(double), typeof(DesignTimeProperties), new PropertyMetadata(0.0));

        public static double GetDesignWidth(DependencyObject obj) => (double)obj.GetValue(DesignWidthProperty);

        public static double GetDesignHeight(DependencyObject obj) => (double)obj.GetValue(DesignHeightProperty);
    }
}
