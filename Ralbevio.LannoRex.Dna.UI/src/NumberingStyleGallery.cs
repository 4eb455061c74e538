/*
 * Ribbon gallery of numbered-list styles. It is built on ListStyleGallery with the numbered list
 * type and starts with three columns, and its default command applies a specific numbering style.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using DevExpress.XtraRichEdit.API.Native;

namespace Ralbevio.LannoRex.Dna.UI
{
    internal class NumberingStyleGallery : ListStyleGallery
    {
        #region initialize
        static NumberingStyleGallery()
        {
            // Overriding the inherited Command default here gives every instance this command
            // unless a command is set explicitly.
            CommandProperty.AddOwner(typeof(NumberingStyleGallery),
                new FrameworkPropertyMetadata(Commands.DocumentCommands.SetSpecificNumberingStyle));
        }

        /// <summary>
        /// Initializes a new instance of the numbering style gallery.
        /// </summary>
        public NumberingStyleGallery()
            : base(ListType.Numbered)
        {
            this.InitialColumnCount = 3;
        }
        #endregion
    }
}
