// Stand-in for AvalonEdit (ICSharpCode.AvalonEdit): a plain multi-line text box with a document, folding ranges of XML elements and a find-next search.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit")]
[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit.Editing")]
[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit.Folding")]
[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit.Search")]

namespace ICSharpCode.AvalonEdit
{
    public class TextEditor : Control
    {
        public static readonly DependencyProperty ShowLineNumbersProperty = DependencyProperty.Register(
            nameof(ShowLineNumbers), typeof(bool), typeof(TextEditor), new PropertyMetadata(false));

        public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty = ScrollViewer.HorizontalScrollBarVisibilityProperty.AddOwner(typeof(TextEditor),
            new FrameworkPropertyMetadata(ScrollBarVisibility.Visible, (d, e) => ((TextEditor)d).TextArea.HorizontalScrollBarVisibility = (ScrollBarVisibility)e.NewValue));

        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty = ScrollViewer.VerticalScrollBarVisibilityProperty.AddOwner(typeof(TextEditor),
            new FrameworkPropertyMetadata(ScrollBarVisibility.Visible, (d, e) => ((TextEditor)d).TextArea.VerticalScrollBarVisibility = (ScrollBarVisibility)e.NewValue));

        public TextEditor()
        {
            TextArea = new TextArea();
            TextArea.TextChanged += (s, e) => TextChanged?.Invoke(this, EventArgs.Empty);
            AddVisualChild(TextArea);
            AddLogicalChild(TextArea);
            FontFamily = new FontFamily("Consolas");
        }

        public event EventHandler TextChanged;

        public TextArea TextArea { get; }

        public TextDocument Document => TextArea.Document;

        public string Text
        {
            get => TextArea.Text;
            set => TextArea.Text = value ?? string.Empty;
        }

        public bool ShowLineNumbers
        {
            get => (bool)GetValue(ShowLineNumbersProperty);
            set => SetValue(ShowLineNumbersProperty, value);
        }

        public ScrollBarVisibility HorizontalScrollBarVisibility
        {
            get => (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty);
            set => SetValue(HorizontalScrollBarVisibilityProperty, value);
        }

        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty);
            set => SetValue(VerticalScrollBarVisibilityProperty, value);
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => TextArea;

        protected override Size MeasureOverride(Size constraint)
        {
            TextArea.Measure(constraint);
            return TextArea.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            TextArea.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }
    }
}

namespace ICSharpCode.AvalonEdit.Editing
{
    /// <summary>The editing surface: a text box whose text is kept in the Document.</summary>
    public class TextArea : TextBox
    {
        public TextArea()
        {
            AcceptsReturn = true;
            AcceptsTab = true;
            Document = new TextDocument();
            base.TextChanged += (s, e) => Document.Text = base.Text;
        }

        public TextDocument Document { get; }
    }
}

namespace ICSharpCode.AvalonEdit.Document
{
    public class TextDocument
    {
        public string Text { get; set; } = string.Empty;
    }
}

namespace ICSharpCode.AvalonEdit.Highlighting
{
    /// <summary>Syntax highlighting is not drawn by the stand-in; definitions are named only.</summary>
    public interface IHighlightingDefinition
    {
        string Name { get; }
    }
}
