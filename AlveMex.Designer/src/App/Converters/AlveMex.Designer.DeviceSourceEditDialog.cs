using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;
using AlveMex.Data;
using AlveMex;
using Button = System.Windows.Controls.Button;

namespace App.Converters {
    public sealed class DeviceSourceEditDialog : ToolWindowBase, IComponentConnector {
        private BaseDeviceSource source;
        private bool isNewSource;
        private ISourceInfo sourceInfo;

        internal System.Windows.Controls.TextBox nameTextBox;
        internal SourceListView sourceListView;
        internal ProgressBar progressBar;
        internal Button okButton;
        internal Button cancelButton;

        private bool contentLoaded;

        public DeviceSourceEditDialog() {
        }

        public DeviceSourceEditDialog(string title, ISourceInfo info) {
            this.SetResourceReference(FrameworkElement.StyleProperty, typeof(Window));
            InitializeComponent();
            SetIsNewSource(false);
            Title = title;
            SetSourceInfo(info);
            this.SetTargetType(info.GetType());
        }

        public BaseDeviceSource GetDeviceSource() {
            return source;
        }

        public void SetDeviceSource(BaseDeviceSource a) {
            source = a;
        }

        public bool GetIsNewSource() {
            return isNewSource;
        }

        public void SetIsNewSource(bool a) {
            isNewSource = a;
        }

        public ISourceInfo GetSourceInfo() {
            return sourceInfo;
        }

        private void SetSourceInfo(ISourceInfo a) {
            sourceInfo = a;
        }

        public bool? ShowForSource(BaseDeviceSource a) {
            SetIsNewSource(true);
            SetDeviceSource(a);
            LoadSource(a);
            return ShowDialog();
        }

        protected void LoadSource(BaseDeviceSource a) {
            nameTextBox.Text = GetDeviceSource().Name;
            sourceListView.ItemsSource = new List<BaseDeviceSource>() { a };
            sourceListView.SelectedItem = a;
        }

        private void okButton_Click(object sender, RoutedEventArgs e) {
            if (!AppViewModel.Current.ValidateDeviceSourceName(GetDeviceSource(), nameTextBox.Text, GetIsNewSource(), false)) {
                return;
            }
            
            if (sourceListView.SelectedItem != null) {
                SetDeviceSource((BaseDeviceSource)sourceListView.SelectedItem);
                GetDeviceSource().Name = nameTextBox.Text;
                AppViewModel.Current.IsFileDirty = true;
                DialogResult = true;
            } else {
                System.Windows.MessageBox.Show(this, StringTable.qt(1892165628), StringTable.qt(1892158397), MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e) {
            DialogResult = false;
        }

        private async void ShowWarning(object sender, EventArgs e) {
            System.Windows.MessageBox.Show(this, StringTable.qt(1892165608), StringTable.qt(1892158397), MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        [GeneratedCode("PresentationBuildTasks", "5.0.9.0"), System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent() {
            if (contentLoaded) {
                return;
            }
            contentLoaded = true;
            Uri resourceLocater = new Uri(StringTable.qt(1892165598), System.UriKind.Relative);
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
                this.nameTextBox = ((System.Windows.Controls.TextBox)(target));
                return;
            case 2:
                this.sourceListView = ((SourceListView)(target));
                return;
            case 3:
                this.progressBar = ((System.Windows.Controls.ProgressBar)(target));
                return;
            case 4:
                this.okButton = ((System.Windows.Controls.Button)(target));
                this.okButton.Click += new RoutedEventHandler(this.okButton_Click);
                return;
            case 5:
                this.cancelButton = ((System.Windows.Controls.Button)(target));
                this.cancelButton.Click += new RoutedEventHandler(this.cancelButton_Click);
                return;
            default:
                this.contentLoaded = true;
                return;
            }
        }
    }
}
