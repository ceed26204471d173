using AlveMex.Data;
using System;
using System.Collections.Generic;

namespace AlveMex.App
{
    /// <summary>
    /// What the designer (006) reaches of the app: page data, the back button, names and the
    /// model reset. The device members are in DesignerExtensions.Devices.cs.
    /// </summary>
    internal static partial class DesignerExtensions
    {
        /// <summary>
        /// The design surface whose page properties the designer binds to.
        /// </summary>
        public static object CurrentDesignSurface { get; set; }

        public static BindableBase GetPageData(string fileName)
        {
            return PageCreator.GetPageData(fileName);
        }

        public static BindableBase GetPageDataFromXaml(string xaml)
        {
            return PageCreator.DeserializePage(xaml);
        }

        public static void SendBackButtonPressed()
        {
            App.Current?.MainPage?.SendBackButtonPressed();
        }

        public static string GetQueryString(string url)
        {
            return System.Net.HttpUtility.GetQueryString(url);
        }

        public static Dictionary<string, string> ParseQueryString(string query)
        {
            return System.Net.HttpUtility.ParseQueryString(query);
        }

        public static string GenerateName(string name, Func<string, bool> isUnusedName)
        {
            return AutoGen.NameGenerator.Generate(name, isUnusedName);
        }

        public static string GenerateName(string name)
        {
            return AutoGen.NameGenerator.Generate(name);
        }

        /// <summary>
        /// Forgets the loaded project (the designer loads another one).
        /// </summary>
        public static void ResetData()
        {
            Groups.Reset();
            Devices.Reset();
            Scenes.Reset();
            Shortcuts.Reset();
            Data.AppSettings.Reset();
            DesignerSettings.Reset();
            PageReferences.Reset();
            PageCreator.InitializeCache(null);
        }
    }
}
