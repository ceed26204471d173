using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using AlveMex.Designer;

using AlveMex.Designer.Data;
using AlveMex.Controls;

using ICSharpCode.WpfDesign;
using ICSharpCode.WpfDesign.Designer;

using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Search;
using ICSharpCode.AvalonEdit.Folding;
using AlveMex.Designer.UserControls;
using Microsoft.Win32;

namespace AlveMex
{
    /// <summary>
    /// Interaction logic for XamlDesigner.xaml
    /// </summary>
    public partial class XamlDesigner : UserControl
    {
        #region Properties

        private AppViewModel ViewModel
        {
            get { return AppViewModel.Current; }
        }

        public DesignSurface designer;
        public FoldingManager foldingManager;
        public XmlFoldingStrategy foldingStrategy;

        /// <summary>
        /// Mode in force before the latest DocumentModeChanged. It decides which view gets
        /// refreshed on the next switch.
        /// </summary>
        private DocumentMode previousMode;

        #endregion
        #region ctors

        public XamlDesigner()
        {
            InitializeComponent();

            SearchPanel.Install(TextEditor.TextArea);
            foldingManager = FoldingManager.Install(TextEditor.TextArea);
            foldingStrategy = new XmlFoldingStrategy();

            // The surface is published through the view model so code outside this control can
            // reach it.
            designer = XamlDesignService.GetDesignSurface();
            designer.Margin = new Thickness(0);
            ViewModel.DesignSurface = designer;

            //define the main container where we will load the pages to
            DesignContainer.Current = this.DesignerControl.AppContainer;

            // Add events for handling swapping the WYSIWYG designer and XAML editor
            this.TextEditor.TextChanged += new EventHandler(HandleXamlChanged);
            ViewModel.DesignChanged += new EventHandler(HandleDesignChanged);
            ViewModel.DocumentModeChanged += new EventHandler(HandleDocumentChanged);

            // Make sure to set the layout first so the proper views are updated
            UpdateControlLayoutAndVisibility();
        }

        #endregion
        #region EventHandlers

        /// <summary>
        /// Handle document change to filter updates based on the visiblity of the XAML and design views.
        /// </summary>
        private void HandleDocumentChanged(object sender, EventArgs e)
        {
            // Update the visiblity
            UpdateControlLayoutAndVisibility();

            // Refresh either control based on the new visibility state
            if (previousMode == DocumentMode.Design)
            {
                // Leaving Design mode, the hidden editor's text was not kept current, so it is
                // rebuilt from the designer. This runs after the layout update so the editor is
                // already visible when UpdateXaml checks.
                this.UpdateXaml();
            }
            else if (previousMode == DocumentMode.Xaml)
            {
                // Leaving Xaml mode, the designer is reloaded from the editor text. Switching
                // between the two split modes refreshes neither view, because both were kept in
                // step while visible.
                this.UpdateDesign();
            }

            // Update the run time values
            previousMode = ViewModel.DocumentMode;
        }

        private void HandleDesignChanged(object sender, EventArgs e)
        {
            this.UpdateXaml();
        }

        /// <summary>
        /// Every keystroke reloads the designer, so half-typed, malformed markup is routine.
        /// UpdateDesign ignores it.
        /// </summary>
        private void HandleXamlChanged(object sender, EventArgs e)
        {
            this.UpdateDesign();
        }

        #endregion
        #region Internal methods

        private void UpdateDesign()
        {
            if (XamlDesignService.IsLoaded == true)
            {
                try
                {
                    // Parsing comes first, so malformed text throws before the selection is
                    // cleared or the designer is touched. The last valid design stays in place.
                    XDocument designDocument = XDocument.Parse(this.TextEditor.Text, LoadOptions.SetLineInfo);

                    XamlDesignService.ClearSelection();

                    using (XmlReader reader = designDocument.CreateReader())
                    {
                        // Detached during the load so the designer's change notification does not
                        // rewrite the editor text that is being loaded.
                        ViewModel.DesignChanged -= HandleDesignChanged;
                        try
                        {
                            ViewModel.UpdateResources();
                            XamlDesignService.Load(reader);
                        }
                        finally
                        {
                            ViewModel.DesignChanged += HandleDesignChanged;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any exception can happen while parsing the Xaml and loading it into the designer,
                    // so all of them are caught and ignored
                }
            }
        }
        private void UpdateXaml()
        {
            // Serializing is skipped while the editor is hidden (Design mode).
            // HandleDocumentChanged regenerates the text when the editor is shown again.
            if (XamlDesignService.IsLoaded == true && this.TextEditor.Visibility == Visibility.Visible)
            {
                StringBuilder builder = new StringBuilder();
                using (XmlWriter designWriter = XmlWriter.Create(builder, SerializationHelper.CreateXamlWriterSettings()))
                {
                    designer.SaveDesigner(designWriter);
                    // Detached while the text is replaced so the assignment does not call
                    // UpdateDesign and reload the designer from its own output.
                    TextEditor.TextChanged -= HandleXamlChanged;
                    TextEditor.Text = builder.ToString();
                    // Folding ranges are recomputed only here, after a full text replacement.
                    // Typing in the editor does not refresh them in this class.
                    foldingStrategy.UpdateFoldings(foldingManager, TextEditor.Document);
                    TextEditor.TextChanged += HandleXamlChanged;
                }
            }
        }
        /// <summary>
        /// Row 1 and column 1 are Auto-sized and hold the splitters, so a split puts the two views
        /// in rows or columns 0 and 2. A collapsed view keeps whatever cell it had before.
        /// </summary>
        private void UpdateControlLayoutAndVisibility()
        {
            if (ViewModel.DocumentMode == DocumentMode.Design)
            {
                // hide the grid splitter and put the AppDesigner on "desktop" view.
                this.HorizontalSplitter.Visibility = Visibility.Collapsed;
                this.VerticalSplitter.Visibility = Visibility.Collapsed;
                this.TextEditor.Visibility = Visibility.Collapsed;
                this.uxZoom.Visibility = Visibility.Visible;
                // make the AppDesigner span the whole grid
                Grid.SetRow(uxZoom, 0);
                Grid.SetRowSpan(uxZoom, 3);
                Grid.SetColumn(uxZoom, 0);
                Grid.SetColumnSpan(uxZoom, 3);
            }
            else if (ViewModel.DocumentMode == DocumentMode.Xaml)
            {
                // hide the GridSplitter and put the text editor into "desktop" view.
                this.HorizontalSplitter.Visibility = Visibility.Collapsed;
                this.VerticalSplitter.Visibility = Visibility.Collapsed;
                this.uxZoom.Visibility = Visibility.Collapsed;
                this.TextEditor.Visibility = Visibility.Visible;
                // make the text editor span the whole grid.
                Grid.SetRow(TextEditor, 0);
                Grid.SetRowSpan(TextEditor, 3);
                Grid.SetColumn(TextEditor, 0);
                Grid.SetColumnSpan(TextEditor, 3);
            }
            else if (ViewModel.DocumentMode == DocumentMode.HorizontalSplit)
            {
                // hide the vertical splitter
                this.VerticalSplitter.Visibility = Visibility.Collapsed;
                // Show the horizontal splitter and show all views
                this.HorizontalSplitter.Visibility = Visibility.Visible;
                this.uxZoom.Visibility = Visibility.Visible;
                this.TextEditor.Visibility = Visibility.Visible;

                // Put the designer in the top half of the split
                Grid.SetRow(uxZoom, 0);
                Grid.SetRowSpan(uxZoom, 1);
                Grid.SetColumn(uxZoom, 0);
                Grid.SetColumnSpan(uxZoom, 3);

                // Put the text editor in the bottom half of the split
                Grid.SetRow(TextEditor, 2);
                Grid.SetRowSpan(TextEditor, 1);
                Grid.SetColumn(TextEditor, 0);
                Grid.SetColumnSpan(TextEditor, 3);
            }
            else if (ViewModel.DocumentMode == DocumentMode.VerticalSplit)
            {
                // hide the horizontal splitter
                this.HorizontalSplitter.Visibility = Visibility.Collapsed;
                // Show the vertical splitter and show all views
                this.VerticalSplitter.Visibility = Visibility.Visible;
                this.uxZoom.Visibility = Visibility.Visible;
                this.TextEditor.Visibility = Visibility.Visible;

                // Put the designer in the left half of the split
                Grid.SetRow(uxZoom, 0);
                Grid.SetRowSpan(uxZoom, 3);
                Grid.SetColumn(uxZoom, 0);
                Grid.SetColumnSpan(uxZoom, 1);

                // Put the text editor in the right half of the split
                Grid.SetRow(TextEditor, 0);
                Grid.SetRowSpan(TextEditor, 3);
                Grid.SetColumn(TextEditor, 2);
                Grid.SetColumnSpan(TextEditor, 1);
            }
        }

        #endregion
    }

}
