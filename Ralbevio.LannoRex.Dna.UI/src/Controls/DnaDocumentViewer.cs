/*
 * Replaces the viewer's print command. It looks for an application context on the viewer, then on
 * its nearest ContentPane ancestor, then on its window. A FixedDocumentSequence with no print
 * ticket is given the enclosing DocumentViewerPane's current ticket, and the document is printed
 * through PrintingHelper.
 */
using System.Windows.Controls;
using System.Windows.Documents;

namespace Ralbevio.LannoRex.Dna.UI.Controls
{
    /// <summary>
    /// Summary description for DocumentViewer.
    /// </summary>
    internal class DnaDocumentViewer : System.Windows.Controls.DocumentViewer
    {
        protected override void OnPrintCommand()
        {
            ApplicationContext context = ContentPane.GetContext(this);

            if (context == null)
            {
                ContentPane contentPane = TreeUtility.FindAncestor<ContentPane>(this);

                if (contentPane != null)
                {
                    context = ContentPane.GetContext(contentPane);
                }
            }

            if (context == null)
            {
                System.Windows.Window window = System.Windows.Window.GetWindow(this);

                if (window != null)
                {
                    context = ContentPane.GetContext(window);
                }
            }

            FixedDocumentSequence fixedDocSeq = Document as FixedDocumentSequence;

            // An existing print ticket is kept; only a missing one is filled in.
            if (fixedDocSeq != null && fixedDocSeq.PrintTicket == null)
            {
                DocumentViewerPane viewerPane = TreeUtility.FindAncestor<DocumentViewerPane>(this);

                if (viewerPane != null)
                {
                    fixedDocSeq.PrintTicket = viewerPane.GetCurrentPrintTicket();
                }
            }

            // The context may still be null here if none of the three lookups found one.
            PrintingHelper.PrintDocument(context, Document, null);
        }
    }
}
