/*
 * Shows a tree node's label as text that can turn into an edit box, and commits the edited name
 * back to the data item. A left-click on a node that is already selected and editable starts a 500
 * ms timer. When the timer fires, IsInEditMode is set at once or on the next mouse-up, and a
 * double click stops the timer. When the edit box appears it takes focus and records its starting
 * text. Enter or focus loss runs Rename, and Escape restores the recorded text. Rename calls the
 * view model's rename or validation for the item's kind, pushes the text to the binding source,
 * and leaves edit mode only if nothing threw.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using AlveMex;
using AlveMex.Data;
using TextBox = System.Windows.Controls.TextBox;

namespace App.Converters
{
    public sealed class EditableTreeItem : Control
    {
        public static readonly DependencyProperty GenericTagProperty = DependencyProperty.Register(StringTable.Get(1892161145), typeof(object), typeof(EditableTreeItem));
        public static readonly DependencyProperty CollapsedIconProperty = DependencyProperty.Register(StringTable.Get(1892161096), typeof(ImageSource), typeof(EditableTreeItem));
        public static readonly DependencyProperty ExpandedIconProperty = DependencyProperty.Register(StringTable.Get(1892161116), typeof(ImageSource), typeof(EditableTreeItem));
        /// <summary>
        /// Text defaults to an empty string rather than null.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(StringTable.Get(1892159690), typeof(string), typeof(EditableTreeItem), new PropertyMetadata(string.Empty));
        private TextBlock PART_DisplayTextBlock;
        private TextBox PART_EditTextBox;
        /// <summary>
        /// Created on the first qualifying mouse-down and reused for every later click.
        /// </summary>
        private DispatcherTimer _timer;
        public static readonly DependencyProperty IsInEditModeProperty = DependencyProperty.Register(StringTable.Get(1892161057), typeof(bool), typeof(EditableTreeItem));
        /// <summary>
        /// Set each time the edit box becomes visible, so Escape can restore the text the box
        /// started with.
        /// </summary>
        private string originalText = null;
        /// <summary>
        /// Time of the last failed rename. Its default is DateTime.MinValue, so the first Rename
        /// always passes the 500 ms check.
        /// </summary>
        private DateTime lastBlur;
        /// <summary>
        /// True while the left button is held on the label. shouldBeginEdit records that the timer
        /// fired during that press, so mouse-up should enter edit mode.
        /// </summary>
        bool startedEditing;
        bool shouldBeginEdit;

        static EditableTreeItem()
        {
            // Points the default style lookup at this type, so the template comes from a style
            // keyed by EditableTreeItem.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(EditableTreeItem), new FrameworkPropertyMetadata(typeof(EditableTreeItem)));
        }

        public object GenericTag
        {
            get => GetValue(GenericTagProperty);
            set => SetValue(GenericTagProperty, value);
        }

        public ImageSource CollapsedIcon
        {
            get => (ImageSource)GetValue(CollapsedIconProperty);
            set => SetValue(CollapsedIconProperty, value);
        }

        public ImageSource ExpandedIcon
        {
            get => (ImageSource)GetValue(ExpandedIconProperty);
            set => SetValue(ExpandedIconProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Both template parts are looked up by name each time a template is applied, and their
            // handlers are attached then.
            PART_DisplayTextBlock = GetTemplateChild(StringTable.Get(1892161078)) as TextBlock;
            PART_DisplayTextBlock.MouseLeftButtonDown += DisplayTextBlock_MouseLeftButtonDown;
            PART_DisplayTextBlock.MouseLeftButtonUp += DisplayTextBlock_MouseLeftButtonUp;
            PART_EditTextBox = GetTemplateChild(StringTable.Get(1892161048)) as TextBox;
            PART_EditTextBox.PreviewLostKeyboardFocus += PART_EditTextBox_PreviewLostKeyboardFocus;
            PART_EditTextBox.IsVisibleChanged += TextBox_IsVisibleChanged;
            PART_EditTextBox.KeyDown += PART_EditTextBox_KeyDown;
            PART_EditTextBox.PreviewMouseDoubleClick += PART_EditTextBox_PreviewMouseDoubleClick;
        }

        private void PART_EditTextBox_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Marking the double-click handled keeps it from reaching outer handlers, and the
            // whole text is selected instead of one word.
            e.Handled = true;
            PART_EditTextBox.SelectAll();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped on its first tick, so it fires once per click. For example,
            // press and release at 100 ms: the tick at 500 ms enters edit mode. Hold until 800 ms:
            // the tick at 500 ms only sets shouldBeginEdit, and mouse-up at 800 ms enters edit
            // mode.
            _timer.Stop();

            if (!startedEditing)
                IsInEditMode = true;
            else
                shouldBeginEdit = true;
        }

        private void DisplayTextBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Mouse-up ends the press, and edit mode starts here only if the timer fired while the
            // button was down.
            startedEditing = false;

            if (shouldBeginEdit)
            {
                shouldBeginEdit = false;
                IsInEditMode = true;
            }
        }

        private void DisplayTextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Each press clears a pending edit left over from an earlier press before deciding
            // again.
            shouldBeginEdit = false;
            startedEditing = true;

            // The click's source is walked up to its TreeViewItem. Editing can only start on an
            // item that is already selected, so the first click on an item just selects it.
            var visualItem = VisualUpwardSearch(e.OriginalSource as DependencyObject);

            if (visualItem.IsSelected && CanEdit())
            {
                if (_timer is null)
                {
                    _timer = new DispatcherTimer();
                    _timer.Interval = TimeSpan.FromMilliseconds(500);
                    _timer.Tick += Timer_Tick;
                }

                // The second click of a double click arrives with ClickCount 2 and stops the
                // timer, so a double click never opens the edit box.
                if (e.ClickCount == 1)
                    _timer.Start();
                else
                    _timer.Stop();
            }
        }

        public bool IsInEditMode
        {
            get => (bool)GetValue(IsInEditModeProperty);
            set => SetValue(IsInEditModeProperty, value);
        }

        private void TextBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var textBox = sender as TextBox;

            // when the text box receives visibility, set focus
            if (textBox is object && textBox.IsVisible)
            {
                // Focus plus full selection lets typing replace the whole name at once.
                textBox.Focus();
                textBox.SelectAll();

                originalText = textBox.Text;
            }
        }

        private void PART_EditTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // pressing enter will accept edit
            if (e.Key == Key.Return)
            {
                // Enter commits through Rename. If the rename fails, the box stays in edit mode.
                Rename();
                e.Handled = true;
            }

            // pressing escape will cancel edit
            if (e.Key == Key.Escape)
            {
                var el = sender as TextBox;
                // Escape restores the starting text and leaves edit mode without calling Rename.
                // With IsInEditMode false, a later Rename from focus loss returns without
                // committing.
                el.Text = originalText;
                IsInEditMode = false;
            }
        }

        private void PART_EditTextBox_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // when texbox loses focus, if the edit was not cancelled with escape, accept edit
            Rename();
            // Handling PreviewLostKeyboardFocus cancels the focus change. While IsInEditMode is
            // still true (failed rename, no binding, or within 500 ms of a failure), the edit box
            // keeps keyboard focus.
            e.Handled = IsInEditMode;
        }

        private static TreeViewItem VisualUpwardSearch(DependencyObject source)
        {
            // Returns null when the source has no TreeViewItem ancestor.
            while (source is object && !(source is TreeViewItem))
                source = VisualTreeHelper.GetParent(source);

            return source as TreeViewItem;
        }

        public bool CanEdit()
        {
            return IsEditableItem(this.DataContext);
        }

        public static bool IsEditableItem(object obj)
        {
            // A PageReference is editable unless its FileName equals one string table entry. Each
            // other listed type is editable whatever it holds.
            if (obj is PageReference)
                return ((PageReference)obj).FileName != StringTable.Get(1892158287);

            return obj is BaseDeviceSource ||
                   obj is BaseDeviceVariable ||
                   obj is Device ||
                   obj is ImageItem ||
                   obj is PageFolder ||
                   obj is PageReference ||
                   obj is GroupCollection ||
                   obj is Group ||
                   obj is Scene ||
                   obj is FileLocation ||
                   obj is Shortcut ||
                   obj is VoiceCommand;
        }

        private void Rename()
        {
            if (IsInEditMode)
            {
                var current = System.DateTime.Now;

                // Calls within 500 ms of the last failed rename do nothing. For example, a rename
                // fails and the error box is closed; a focus loss 200 ms later returns here
                // without retrying, and edit mode stays on.
                if (current.Subtract(lastBlur).TotalMilliseconds > 500)
                {
                    // Without a binding on the edit box's Text there is nothing to commit, and
                    // edit mode stays on.
                    var eb = BindingOperations.GetBindingExpressionBase(PART_EditTextBox, TextBox.TextProperty);

                    if (eb is object)
                    {
                        try
                        {
                            Action action = null;

                            if (this.DataContext is PageReference)
                            {
                                // The old name is read from the data item before UpdateSource
                                // writes the edited text to the source. If the rename throws,
                                // UpdateSource and the list refresh are skipped.
                                AppViewModel.Current.RenamePageFileName(((PageReference)this.DataContext).FileName, PART_EditTextBox.Text);
                                eb.UpdateSource();
                                AppViewModel.Current.RefreshNavigatePagesList();
                            }
                            else if (this.DataContext is FileLocation)
                            {
                                AppViewModel.Current.RenameScript(((FileLocation)this.DataContext).FileName, PART_EditTextBox.Text);
                                eb.UpdateSource();
                                AppViewModel.Current.RefreshPluginsList();
                            }
                            else if (this.DataContext is ImageItem)
                            {
                                AppViewModel.Current.RenameImage(((ImageItem)this.DataContext).ImageName, PART_EditTextBox.Text);
                                eb.UpdateSource();
                                AppViewModel.Current.RefreshImageList();
                            }
                            else
                            {
                                // Other item kinds go through ValidateName. It may return an
                                // action, which runs only after the source is updated. If
                                // ValidateName throws, the source is left unchanged.
                                action = AppViewModel.Current.ValidateName(this.DataContext, PART_EditTextBox.Text);
                                eb.UpdateSource();

                                if (action is object)
                                {
                                    action();
                                }
                            }

                            // Reached only when every step above completed without throwing.
                            IsInEditMode = false;
                        }
                        catch (Exception ex)
                        {
                            // A failure shows an error box over the main window. Edit mode stays
                            // on, and lastBlur starts the 500 ms window.
                            MessageBox.Show(Application.Current.MainWindow, ex.Message, StringTable.Get(1892158397), MessageBoxButton.OK, MessageBoxImage.Error);
                            lastBlur = System.DateTime.Now;
                        }
                    }
                }
            }
        }
    }
}
