#pragma warning disable 1591

namespace Ralbevio.LannoRex.Dna.UI {
    using System;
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
    
    
    /// <summary>
    /// OrsPasswordPromptDialog
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public partial class OrsPasswordPromptDialog : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        
        #pragma warning disable 1823
        
        
        #line 21 "..\..\OrsPasswordPromptDialog.xaml"
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.PasswordBox txtPassword;
        
        #line default
        #line hidden
        
        #pragma warning restore 1823
        
        #pragma warning disable 1823
        
        
        #line 30 "..\..\OrsPasswordPromptDialog.xaml"
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.CheckBox chkPersist;
        
        #line default
        #line hidden
        
        #pragma warning restore 1823
        
        #pragma warning disable 1823
        
        
        #line 43 "..\..\OrsPasswordPromptDialog.xaml"
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.Button btnPasswordRetry;
        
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
            System.Uri resourceLocater = new System.Uri("/Ralbevio.LannoRex.Dna.UI;component/orspasswordpromptdialog.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\OrsPasswordPromptDialog.xaml"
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
            
            #line 4 "..\..\OrsPasswordPromptDialog.xaml"
            ((Ralbevio.LannoRex.Dna.UI.OrsPasswordPromptDialog)(target)).Closed += new System.EventHandler(this.Window_Closed);
            
            #line default
            #line hidden
            return;
            case 2:
            this.txtPassword = ((System.Windows.Controls.PasswordBox)(target));
            return;
            case 3:
            this.chkPersist = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 4:
            this.btnPasswordRetry = ((System.Windows.Controls.Button)(target));
            
            #line 46 "..\..\OrsPasswordPromptDialog.xaml"
            this.btnPasswordRetry.Click += new System.Windows.RoutedEventHandler(this.btnPasswordRetry_Click);
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
    }
}
