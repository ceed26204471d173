using System.Globalization;
using AlveMex.Data;

namespace AlveMex.AutoGen.Controllers
{
    /// <summary>
    /// Base of the classes that build the page data of a details page: bindings, sizes, icon
    /// buttons and the page itself.
    /// </summary>
    abstract class BaseController
    {
        public static string CreateBinding(string path)
        {
            return DataExtensions.CreateBinding(path);
        }

        public static string CreateBinding(string elementName, string path)
        {
            return DataExtensions.CreateBinding(elementName, path);
        }

        protected static MultiBindingProperty CreateMultibinding(string stringFormat, params string[] paths)
        {
            return DataExtensions.CreateMultibinding(stringFormat, paths);
        }

        /// <summary>
        /// A thickness string "left,top,right,bottom", always with "." as decimal separator.
        /// </summary>
        protected static string GetPadding(double left, double top, double right, double bottom)
        {
            return string.Join(",", GetSizeAsString(left), GetSizeAsString(top), GetSizeAsString(right), GetSizeAsString(bottom));
        }

        protected static string GetSizeAsString(double size)
        {
            return size.ToString(CultureInfo.InvariantCulture);
        }

        protected static string GetTranslation(string text)
        {
            return Data.Translations.Translations.Get(text);
        }

        protected static Button CreateIconButton(FontSymbol symbol, string variable, string onState, string operatorValue = null)
        {
            return DetailsCreator.CreateIconButton(symbol, variable, onState, operatorValue);
        }

        protected static Button CreateIconButton(FontSymbol symbol, ActionBase clickedAction = null)
        {
            return DetailsCreator.CreateIconButton(symbol, clickedAction);
        }

        protected static AlveMexContentPage CreatePage(BaseControl1 content)
        {
            return new AlveMexContentPage() { Content = new ScrollViewer() { Content = content } };
        }

        protected static AlveMexContentPage CreateNonScrollablePage(BaseControl1 content)
        {
            return new AlveMexContentPage() { Content = content };
        }
    }
}
