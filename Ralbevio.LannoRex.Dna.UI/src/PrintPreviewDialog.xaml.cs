/*
 * Shows a read-only XPS print preview in a document viewer that swallows hyperlink navigation, and
 * keeps the window's size and position between sessions. The document comes either as an
 * XpsDocument the caller keeps, or as raw bytes wrapped in an XpsContainer that this window owns
 * and releases in Dispose. Once the window handle exists, a Base64 placement stored in user
 * settings is decoded into a WINDOWPLACEMENT and applied. On closing, the current placement is
 * encoded and saved back under the same setting key.
 */
namespace Ralbevio.LannoRex.Dna.UI
{
    using System;

    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Interop;
    using System.Windows.Navigation;
    using System.Windows.Xps.Packaging;


    /// <summary>
    /// Interaction logic for PrintPreviewDialog.xaml
    /// </summary>
    partial class PrintPreviewDialog : Window, IDisposable
    {
        #region Fields
        /// <summary>
        /// Only set by the byte-array constructor. It stays null when the caller passes an
        /// XpsDocument, and Dispose then leaves that document alone.
        /// </summary>
        private XpsContainer mContainer;
        #endregion // Fields

        #region Constructors
        /// <summary>
        /// The handler is attached to the viewer for RequestNavigate, so link clicks inside the
        /// preview reach viewer_RequestNavigate.
        /// </summary>
        public PrintPreviewDialog(ApplicationContext context, XpsDocument document)
        {
            WindowUtility.HideIcon(this);
            InitializeComponent();
            ContentPane.SetContext(viewer, context);
            viewer.AddHandler(Hyperlink.RequestNavigateEvent, new RequestNavigateEventHandler(viewer_RequestNavigate));
            viewer.Document = XpsContainer.GetValidFixedDocumentSequence(document);
        }

        public PrintPreviewDialog(ApplicationContext context, byte[] xpsDocument)
        {
            WindowUtility.HideIcon(this);
            InitializeComponent();
            ContentPane.SetContext(viewer, context);
            viewer.AddHandler(Hyperlink.RequestNavigateEvent, new RequestNavigateEventHandler(viewer_RequestNavigate));
            // The container built from the bytes is kept in a field so it outlives the constructor
            // and can be disposed together with the window.
            mContainer = new XpsContainer(xpsDocument);
            viewer.Document = XpsContainer.GetValidFixedDocumentSequence(mContainer.Document);
        }
        #endregion // Constructors
        
        #region Event Handlers

        /// <summary>
        /// Override event handler to prevent any external link being navigated to.
        /// </summary>
        /// <param name="sender">Event parameter.</param>
        /// <param name="e">Event parameter.</param>
        private void viewer_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Marking the routed event handled keeps handlers further along the route from acting
            // on it, so clicking a link in the preview goes nowhere.
            e.Handled = true;
        }

        #endregion // Event Handlers
        #region IDisposable implementation
        public void Dispose()
        {
            // Detaches the document from the viewer before the container that backs it is
            // disposed.
            viewer.Document = null;
            if (mContainer != null)
            {
                mContainer.Dispose();                
            }
        }
        #endregion // IDisposable implementation

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // In WPF, setting DialogResult on a window opened with ShowDialog closes the window
            // and makes ShowDialog return true.
            DialogResult = true;
        }

        /// <summary>
        /// Copies the bytes into unmanaged memory of the marshalled struct size and marshals a
        /// WINDOWPLACEMENT from there. Null, or an array whose length differs from that size, gives
        /// null instead of a placement. The buffer is freed even if marshalling throws.
        /// </summary>
        private static NativeMethods.WINDOWPLACEMENT? placementFromBytes(byte[] data)
        {
            int size = Marshal.SizeOf(typeof(NativeMethods.WINDOWPLACEMENT));
            if (data == null || data.Length != size)
            {
                return null;
            }
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.Copy(data, 0, buffer, size);
                return (NativeMethods.WINDOWPLACEMENT)Marshal.PtrToStructure(buffer, typeof(NativeMethods.WINDOWPLACEMENT));
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// Inverse of placementFromBytes: marshals the struct into unmanaged memory and copies out
        /// exactly its marshalled size, so the result is an array that placementFromBytes accepts.
        /// </summary>
        private static byte[] placementToBytes(NativeMethods.WINDOWPLACEMENT wp)
        {
            int size = Marshal.SizeOf(typeof(NativeMethods.WINDOWPLACEMENT));
            byte[] data = new byte[size];
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(wp, buffer, false);
                Marshal.Copy(buffer, data, 0, size);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
            return data;
        }

        /// <summary>
        /// Runs once the window has a native handle, which the placement calls need, and before the
        /// window is shown. With an empty setting, the placement is left unchanged.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            string placement = (string)Ralbevio.LannoRex.Dna.UI.Properties.Settings.Default["PrintPreviewDialog_Placement"];
            if (!string.IsNullOrEmpty(placement))
            {
                NativeMethods.WINDOWPLACEMENT? savedPlacement;
                byte[] data = Convert.FromBase64String(placement);
                try
                {
                    savedPlacement = placementFromBytes(data);
                }
                catch (Exception ex)
                {
                    // Out-of-memory, stack-overflow and thread-abort exceptions are rethrown; any
                    // other marshalling failure counts as no saved placement.
                    if (ex is OutOfMemoryException || ex is StackOverflowException || ex is System.Threading.ThreadAbortException)
                    {
                        throw;
                    }
                    savedPlacement = null;
                }
                IntPtr handle = new WindowInteropHelper(this).Handle;
                NativeMethods.WINDOWPLACEMENT wp;
                if (savedPlacement.HasValue)
                {
                    wp = savedPlacement.Value;
                }
                else
                {
                    // When the setting holds bytes of the wrong size, or bytes that fail to
                    // marshal, the window's current placement is read instead and switched to
                    // maximized.
                    wp = new NativeMethods.WINDOWPLACEMENT();
                    NativeMethods.GetWindowPlacement(new HandleRef(this, handle), out wp);
                    wp.showCmd = NativeMethods.ShowWindowCommand.SW_SHOWMAXIMIZED;
                }
                // SetWindowPlacement expects length to be the structure size. Flags are cleared,
                // and any show command other than normal or maximized, such as minimized, becomes
                // normal, so the dialog never reopens minimized.
                wp.length = Marshal.SizeOf(typeof(NativeMethods.WINDOWPLACEMENT));
                wp.flags = 0;
                if (wp.showCmd != NativeMethods.ShowWindowCommand.SW_SHOWNORMAL &&
                    wp.showCmd != NativeMethods.ShowWindowCommand.SW_SHOWMAXIMIZED)
                {
                    wp.showCmd = NativeMethods.ShowWindowCommand.SW_SHOWNORMAL;
                }
                NativeMethods.SetWindowPlacement(new HandleRef(this, handle), ref wp);
            }
        }
        /// <summary>
        /// Stores the current placement as Base64 of its marshalled bytes before closing. Any
        /// exception from Settings.Save is swallowed, so a failed save cannot stop the window from
        /// closing.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override void OnClosing(CancelEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
            
            NativeMethods.WINDOWPLACEMENT wp = new NativeMethods.WINDOWPLACEMENT();
            IntPtr handle = new WindowInteropHelper(this).Handle;
            NativeMethods.GetWindowPlacement(new HandleRef(this, handle), out wp);
            Ralbevio.LannoRex.Dna.UI.Properties.Settings.Default["PrintPreviewDialog_Placement"] = Convert.ToBase64String(placementToBytes(wp));
            try
            {
                Ralbevio.LannoRex.Dna.UI.Properties.Settings.Default.Save();
            }
            catch (Exception ) { }
            base.OnClosing(e);
        }

        }
}
