using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;
using ICSharpCode.WpfDesign;
using ICSharpCode.WpfDesign.PropertyGrid;

namespace App.Converters {
    public sealed class PropertyEditorDialog : ToolWindowBase, IComponentConnector {
        public static readonly DependencyProperty PropertyNodeProperty = DependencyProperty.Register(StringTable.qt(1892160534), typeof(DesignItemProperty), typeof(PropertyEditorDialog), new PropertyMetadata(null, delegate(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            ((PropertyEditorDialog)o).OnPropertyNodeChanged(e);
        }));

        internal PropertyEditorDialog rootDialog;
        internal TextBox valueTextBox;
        internal DesignItemListBox designItemList;
        internal ICSharpCode.WpfDesign.Designer.PropertyGrid.CompactPropertyGridView propertyGridView;
        internal Button firstButton;
        internal Button secondButton;
        internal Button thirdButton;
        internal Button fourthButton;
        internal Button okButton;
        internal Button cancelButton;

        private bool contentLoaded;

        public PropertyEditorDialog() {
            InitializeComponent();
            this.GetPropertyGrid().CustomFilter = FilterMember;
        }

        public DesignItemProperty PropertyNode {
            get {
                return (DesignItemProperty)this.GetValue(PropertyNodeProperty);
            }
            set {
                this.SetValue(PropertyNodeProperty, value);
            }
        }

        public ICSharpCode.WpfDesign.Designer.PropertyGrid.PropertyGrid GetPropertyGrid() {
            return propertyGridView?.PropertyGrid as ICSharpCode.WpfDesign.Designer.PropertyGrid.PropertyGrid;
        }

        private void OnPropertyNodeChanged(DependencyPropertyChangedEventArgs e) {
            valueTextBox.Text = PropertyNode?.DesignItem?.Properties[StringTable.qt(1892167492)].TextValue;
        }

        public bool FilterMember(MemberDescriptor m) {
            if (m.Name == StringTable.qt(1892161490)) {
                return true;
            }
            return false;
        }

        private void okButton_Click(object sender, RoutedEventArgs e) {
            PropertyNode?.DesignItem?.Properties[StringTable.qt(1892167492)]?.SetValue(valueTextBox.Text);
            DialogResult = true;
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e) {
            DialogResult = false;
        }

        private void firstButton_Click(object sender, RoutedEventArgs e) {
            designItemList.AddItem();
        }

        private void secondButton_Click(object sender, RoutedEventArgs e) {
            designItemList.RemoveSelectedItems();
        }

        private void thirdButton_Click(object sender, RoutedEventArgs e) {
            designItemList.MoveSelectedItemUp();
        }

        private void fourthButton_Click(object sender, RoutedEventArgs e) {
            designItemList.MoveSelectedItemDown();
        }

        private void DesignItemList_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            propertyGridView.PropertyGrid.SelectedItems = designItemList.SelectedItems.Cast<DesignItem>();
        }

        [GeneratedCode("PresentationBuildTasks", "5.0.9.0"), System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent() {
            if (contentLoaded) {
                return;
            }
            contentLoaded = true;
            Uri resourceLocater = new Uri(StringTable.qt(1892167465), System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [GeneratedCode("PresentationBuildTasks", "5.0.9.0"), System.Diagnostics.DebuggerNonUserCode]
        internal System.Delegate CreateDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }

        [GeneratedCode("PresentationBuildTasks", "5.0.9.0"), System.Diagnostics.DebuggerNonUserCode, EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
                case 1:
                    this.rootDialog = ((PropertyEditorDialog)(target));
                    return;
                case 2:
                    this.valueTextBox = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 3:
                    this.designItemList = ((DesignItemListBox)(target));
                    this.designItemList.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.DesignItemList_SelectionChanged);
                    return;
                case 4:
                    this.propertyGridView = ((ICSharpCode.WpfDesign.Designer.PropertyGrid.CompactPropertyGridView)(target));
                    return;
                case 5:
                    this.firstButton = ((System.Windows.Controls.Button)(target));
                    this.firstButton.Click += new System.Windows.RoutedEventHandler(this.firstButton_Click);
                    return;
                case 6:
                    this.secondButton = ((System.Windows.Controls.Button)(target));
                    this.secondButton.Click += new System.Windows.RoutedEventHandler(this.secondButton_Click);
                    return;
                case 7:
                    this.thirdButton = ((System.Windows.Controls.Button)(target));
                    this.thirdButton.Click += new System.Windows.RoutedEventHandler(this.thirdButton_Click);
                    return;
                case 8:
                    this.fourthButton = ((System.Windows.Controls.Button)(target));
                    this.fourthButton.Click += new System.Windows.RoutedEventHandler(this.fourthButton_Click);
                    return;
                case 9:
                    this.okButton = ((System.Windows.Controls.Button)(target));
                    this.okButton.Click += new System.Windows.RoutedEventHandler(this.okButton_Click);
                    return;
                case 10:
                    this.cancelButton = ((System.Windows.Controls.Button)(target));
                    this.cancelButton.Click += new System.Windows.RoutedEventHandler(this.cancelButton_Click);
                    return;
                default:
                    this.contentLoaded = true;
                    return;
            }
        }
    }
}
