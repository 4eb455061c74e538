#pragma warning disable 1591

namespace Ralbevio.LannoRex.Dna.UI {
    using System;
    using System.Diagnostics;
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
    using System.Windows.Navigation;
    
    
    /// <summary>
    /// OrsAccessCheckDialog
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    internal partial class OrsAccessCheckDialog : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        
        #pragma warning disable 1823
        
        
        #line 13 "..\..\OrsAccessCheckDialog.xaml"
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.Grid pnlServiceCall;
        
        #line default
        #line hidden
        
        #pragma warning restore 1823
        
        #pragma warning disable 1823
        
        
        #line 56 "..\..\OrsAccessCheckDialog.xaml"
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.Button btnCancel;
        
        #line default
        #line hidden
        
        #pragma warning restore 1823
        
        #pragma warning disable 1823
        
        
        #line 64 "..\..\OrsAccessCheckDialog.xaml"
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.Grid pnlNoAccess;
        
        #line default
        #line hidden
        
        #pragma warning restore 1823
        
        #pragma warning disable 1823
        
        
        #line 118 "..\..\OrsAccessCheckDialog.xaml"
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.Grid pnlPasswordValidationRequired;
        
        #line default
        #line hidden
        
        #pragma warning restore 1823
        
        #pragma warning disable 1823
        
        
        #line 148 "..\..\OrsAccessCheckDialog.xaml"
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.Grid pnlNoPublish;
        
        #line default
        #line hidden
        
        #pragma warning restore 1823
        
        #pragma warning disable 1823
        
        
        #line 154 "..\..\OrsAccessCheckDialog.xaml"
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Documents.Run lblActiveReviewCount;
        
        #line default
        #line hidden
        
        #pragma warning restore 1823
        
        #pragma warning disable 1823
        
        
        #line 173 "..\..\OrsAccessCheckDialog.xaml"
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.Grid pnlExpired;
        
        #line default
        #line hidden
        
        #pragma warning restore 1823
        
        #pragma warning disable 1823
        
        
        #line 211 "..\..\OrsAccessCheckDialog.xaml"
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.Grid pnlError;
        
        #line default
        #line hidden
        
        #pragma warning restore 1823
        
        #pragma warning disable 1823
        
        
        #line 219 "..\..\OrsAccessCheckDialog.xaml"
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Documents.Run lblErrorMessage;
        
        #line default
        #line hidden
        
        #pragma warning restore 1823
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Ralbevio.LannoRex.Dna.UI;component/orsaccesscheckdialog.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\OrsAccessCheckDialog.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            
            #line 4 "..\..\OrsAccessCheckDialog.xaml"
            ((Ralbevio.LannoRex.Dna.UI.OrsAccessCheckDialog)(target)).Loaded += new System.Windows.RoutedEventHandler(this.Window_Loaded);
            
            #line default
            #line hidden
            return;
            case 2:
            this.pnlServiceCall = ((System.Windows.Controls.Grid)(target));
            return;
            case 3:
            this.btnCancel = ((System.Windows.Controls.Button)(target));
            
            #line 59 "..\..\OrsAccessCheckDialog.xaml"
            this.btnCancel.Click += new System.Windows.RoutedEventHandler(this.btnCancel_Click);
            
            #line default
            #line hidden
            return;
            case 4:
            this.pnlNoAccess = ((System.Windows.Controls.Grid)(target));
            return;
            case 5:
            
            #line 99 "..\..\OrsAccessCheckDialog.xaml"
            ((System.Windows.Documents.Hyperlink)(target)).RequestNavigate += new System.Windows.Navigation.RequestNavigateEventHandler(this.Hyperlink_RequestNavigate);
            
            #line default
            #line hidden
            return;
            case 6:
            
            #line 106 "..\..\OrsAccessCheckDialog.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.btnClose_Click);
            
            #line default
            #line hidden
            return;
            case 7:
            this.pnlPasswordValidationRequired = ((System.Windows.Controls.Grid)(target));
            return;
            case 8:
            
            #line 137 "..\..\OrsAccessCheckDialog.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.btnClose_Click);
            
            #line default
            #line hidden
            return;
            case 9:
            this.pnlNoPublish = ((System.Windows.Controls.Grid)(target));
            return;
            case 10:
            this.lblActiveReviewCount = ((System.Windows.Documents.Run)(target));
            return;
            case 11:
            
            #line 161 "..\..\OrsAccessCheckDialog.xaml"
            ((System.Windows.Documents.Hyperlink)(target)).RequestNavigate += new System.Windows.Navigation.RequestNavigateEventHandler(this.Hyperlink_RequestNavigate);
            
            #line default
            #line hidden
            return;
            case 12:
            
            #line 167 "..\..\OrsAccessCheckDialog.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.btnClose_Click);
            
            #line default
            #line hidden
            return;
            case 13:
            this.pnlExpired = ((System.Windows.Controls.Grid)(target));
            return;
            case 14:
            
            #line 200 "..\..\OrsAccessCheckDialog.xaml"
            ((System.Windows.Documents.Hyperlink)(target)).RequestNavigate += new System.Windows.Navigation.RequestNavigateEventHandler(this.Hyperlink_RequestNavigate);
            
            #line default
            #line hidden
            return;
            case 15:
            
            #line 204 "..\..\OrsAccessCheckDialog.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.btnClose_Click);
            
            #line default
            #line hidden
            return;
            case 16:
            this.pnlError = ((System.Windows.Controls.Grid)(target));
            return;
            case 17:
            this.lblErrorMessage = ((System.Windows.Documents.Run)(target));
            return;
            case 18:
            
            #line 231 "..\..\OrsAccessCheckDialog.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.btnClose_Click);
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
    }
}
