using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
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

namespace App.Converters {
    public sealed class InfoWindow : Window, IComponentConnector {
        private bool contentLoaded;

        public InfoWindow() {
            InitializeComponent();
        }

        [GeneratedCode("PresentationBuildTasks", "5.0.9.0"), System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent() {
            if (contentLoaded) {
                return;
            }
            contentLoaded = true;

            Uri resourceLocater = new Uri(StringTable.qt(1892167390), System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [GeneratedCode("PresentationBuildTasks", "5.0.9.0"), System.Diagnostics.DebuggerNonUserCode, EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target) {
            this.contentLoaded = true;
        }
    }
}
