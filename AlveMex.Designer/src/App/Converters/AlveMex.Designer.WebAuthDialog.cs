using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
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
using Microsoft.Web.WebView2.Core;
using AlveMex.App;
using Xamarin.Forms.Platform.WPF;

namespace App.Converters {
    public sealed class WebAuthDialog : Window, IComponentConnector {
        private string _result;

        private string _baseUrl;

        private string _normalizedUrl;

        internal Microsoft.Web.WebView2.Wpf.WebView2 webView;

        private bool _contentLoaded;

        public WebAuthDialog() {
            InitializeComponent();
            SetResult(StringTable.qt(1892173258));
        }

        public string GetResult() {
            return _result;
        }

        private void SetResult(string a) {
            _result = a;
        }

        public string GetBaseUrl() {
            return _baseUrl;
        }

        public void SetBaseUrl(string a) {
            _baseUrl = a;
        }

        public string GetNormalizedUrl() {
            return _normalizedUrl;
        }

        private void SetNormalizedUrl(string a) {
            _normalizedUrl = a;
        }

        public bool? ShowForUrl(string a) {
            if (!WebView2Helper.IsInstalled()) {
                WebView2Helper.ShowInstallMessage();
                return false;
            }
            SetNormalizedUrl(GetBaseUrl().Replace(StringTable.qt(1892173249), StringTable.qt(1892173267)));
            Owner = System.Windows.Application.Current.MainWindow;
            webView.Source = new Uri(a);
            return ShowDialog();
        }

        private void OnNavigationStarting(object sender, string e) {
            if (e != null) {
                if (e.StartsWith(GetBaseUrl()) || e.StartsWith(GetNormalizedUrl())) {
                    string text = DesignerExtensions.GetQueryString(e);
                    if (text != null) {
                        Dictionary<string, string> dictionary = DesignerExtensions.ParseQueryString(text);
                        if (dictionary.ContainsKey(StringTable.qt(1892173228))) {
                            SetResult(dictionary[StringTable.qt(1892173228)]);
                            Close();
                        }
                    }
                }
            }
        }

        private void WebView_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e) {
            OnNavigationStarting(sender, e.Uri);
        }

        [GeneratedCode("PresentationBuildTasks", "5.0.9.0"), System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            Uri resourceLocater = new Uri(StringTable.qt(1892173241), System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [GeneratedCode("PresentationBuildTasks", "5.0.9.0"), System.Diagnostics.DebuggerNonUserCode, EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target) {
            if (connectionId == 1) {
                webView = (Microsoft.Web.WebView2.Wpf.WebView2)target;
                webView.NavigationStarting += new System.EventHandler<CoreWebView2NavigationStartingEventArgs>(this.WebView_NavigationStarting);
                return;
            }
            _contentLoaded = true;
        }
    }
}
