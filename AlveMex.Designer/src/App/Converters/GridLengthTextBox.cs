using ICSharpCode.WpfDesign.PropertyGrid;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Converters
{
    [TypeEditor(typeof(GridLength))]
    public sealed class GridLengthTextBox : System.Windows.Controls.TextBox, System.Windows.Markup.IComponentConnector
    {
        private bool contentLoaded;

        public GridLengthTextBox()
        {
            SetResourceReference(StyleProperty, typeof(System.Windows.Controls.TextBox));
            InitializeComponent();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Subtract)
            {
                EditorKeyHandler.InsertHyphen(this, e);
            }
        }

        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "5.0.9.0")]
        [System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (contentLoaded)
            {
                return;
            }

            contentLoaded = true;
            System.Uri resourceLocator = new System.Uri(StringTable.GetString(1892171073), System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocator);
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "5.0.9.0")]
        [System.Diagnostics.DebuggerNonUserCode]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            contentLoaded = true;
        }
    }
}
