using AlveMex.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace AlveMex.App
{
/// <summary>
/// Turns page markup held in a preloaded bundle into Xamarin.Forms pages. Entries start as markup
/// strings and are replaced by their parsed objects on first use.
/// </summary>
static class PageCreator
{
    static Dictionary<string, object> bundles;

    static Dictionary<string, object> GetBundles()
    {
        return bundles;
    }

    static void SetBundles(Dictionary<string, object> value)
    {
        bundles = value;
    }

    /// <summary>
    /// Initialize with precompiled bag
    /// </summary>
    /// <param name="bag">Precompiled bag</param>
    public static void InitializeCache(Dictionary<string, object> bag)
    {
        SetBundles(bag);
    }

    /// <summary>
    /// Parse the specified HRP file to a Page
    /// </summary>
    /// <param name="file">HRP file path</param>
    public static Page CreatePage(string file)
    {
        try
        {
            return CreatePageController(file, null).Page;
        }
        catch (Exception ex)
        {
            // Load failures become a page showing the message rather than an exception for the
            // caller.
            return CreateErrorPage(ex.Message);
        }
    }

    public static PageController CreatePageController(string file, AlveMex.Data.Tab tab)
    {
        PageController newPage;
        var pageControlBase = GetPageData(file) as PageControlBase;

        var tabPage = pageControlBase as AlveMex.Data.TabbedPage;
        if (tabPage != null)
        {
            Xamarin.Forms.TabbedPage native;
            switch (tabPage.TabBarPlacement)
            {
                case TabBarPlacement.Top:
                    native = new TopTabbedPage()
                    {
                        BarIndicatorColor = Theme.AccentColor,
                        SelectedTabColor = Theme.ForegroundColor,
                        UnselectedTabColor = Theme.ForegroundColor.MultiplyAlpha(0.5)
                    };
                    break;
                case TabBarPlacement.Bottom:
                    native = new BottomTabbedPage();
                    native.SelectedTabColor = Theme.AccentColor;

                    // The unselected tab colour is set only on iOS; other platforms keep their
                    // default.
                    if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                    {
                        native.UnselectedTabColor = Theme.ForegroundColor.MultiplyAlpha(0.5);
                    }
                    break;
                default:
                    throw new NotSupportedException();
            }

            newPage = new TabbedPageBuilder(native, tabPage, tab).PageController;
        }
        else
        {
            var page = pageControlBase as AlveMexContentPage;
            if (page != null)
            {
                newPage = new ContentPageBuilder(page, tab).PageController;
            }
            else
            {
                // Only tabbed and content pages can be built; navigation and tile definitions
                // reach this throw.
                throw new NotSupportedException();
            }
        }

        newPage.FileName = file;

        // Return the content
        return newPage;
    }

    internal static Page CreateErrorPage(string message)
    {
        ContentPage page = new ContentPage()
        {
            Title = "Error"
        };

        page.BackgroundColor = Color.Transparent;

        page.Content = new ScrollView
        {
            Content = new ExtendedLabel
            {
                Text = message,
                TextColor = Theme.ForegroundColor,
                FontSize = 15,
                TextWrapping = TextWrapping.Wrap,
                HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center
            }
        };

        return page;
    }

    internal static BindableBase GetPageData(string file)
    {
        object storedValue;
        if (file != null && GetBundles() != null && GetBundles().TryGetValue(file, out storedValue))
        {
            if (storedValue is string)
            {
                BindableBase page;
                try
                {
                    page = DeserializePage(storedValue as string);
                    // Caches the parsed object so later requests skip deserialization; a failed
                    // parse leaves the string in place, to be retried.
                    GetBundles()[file] = page;
                }
                catch (Exception ex)
                {
                    throw new Exception($"Failed to load {file}\n\n{ex.Message}");
                }

                return page;
            }

            // Already-parsed entries return directly; a value that is not a BindableBase yields
            // null here.
            return storedValue as BindableBase;
        }

        // Thrown also when the bundle is uninitialised or file is null.
        throw new FileNotFoundException(null, file);
    }

    /// <summary>
    /// Parse a HRP content
    /// </summary>
    /// <param name="xml">HRP content</param>
    public static BindableBase DeserializePage(string xml)
    {
        using (var reader = new StringReader(xml))
        using (var xmlReader = XmlReader.Create(reader))
        {
            xmlReader.MoveToContent();

            XmlSerializer serializer;

            // Only the root element's namespace and local name pick the serializer; any other root
            // is rejected.
            if (xmlReader.NamespaceURI == "http://schemas.thealvemex.com/winfx/2015/xaml")
            {
                switch (xmlReader.LocalName)
                {
                    case nameof(AlveMex.Data.NavigationPage):
                        serializer = new XmlSerializer(typeof(AlveMex.Data.NavigationPage));
                        break;
                    case nameof(AlveMex.Data.TabbedPage):
                        serializer = new XmlSerializer(typeof(AlveMex.Data.TabbedPage));
                        break;
                    case "ContentPage":
                        serializer = new XmlSerializer(typeof(AlveMexContentPage));
                        break;
                    case "Tile":
                        serializer = new XmlSerializer(typeof(AlveMexTilePage));
                        break;
                    default:
                        throw new NotSupportedException();
                }
            }
            else
            {
                throw new NotSupportedException();
            }

            return (BindableBase)serializer.Deserialize(xmlReader);
        }
    }

    internal static void SavePage(XmlSerializer serializer, string file, BindableBase bindables)
    {
        using (StringWriter writer = new StringWriter())
        {
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            // Fixes the prefixes written for each namespace so saved markup uses the same prefixes
            // as page files.
            ns.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
            ns.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
            ns.Add("hr", "http://schemas.thealvemex.com/winfx/2015/xaml");
            ns.Add("d", "http://schemas.microsoft.com/expression/blend/2008");
            ns.Add("mc", "http://schemas.openxmlformats.org/markup-compatibility/2006");

            serializer.Serialize(writer, bindables, ns);
            // A StringWriter declares encoding="utf-16": the file is written in that encoding, so
            // files read as a stream (Resources.xaml) parse too.
            File.WriteAllText(file, writer.ToString(), System.Text.Encoding.Unicode);
        }
    }
}
}
