/*
 * Lets the user pick which imported column identifies existing items, and stores the choice as the
 * mapper's KeyColumnIndex. OnShowing refills the list from the shared Importer's mapper and
 * restores the stored key. Leaving by Next, Back or Finish writes the selection back, so the
 * choice survives whichever way the page is left.
 */
namespace Ralbevio.LannoRex.Dna.UI.Importing
{
   using System;
   using System.ComponentModel;
   using System.Windows.Controls;
   using System.Linq;

   /// <summary>Page in wizard to select the foreign column/property.</summary>
   internal partial class ForeignKeyPage : WizardPage
   {
      /// <summary>Initializes a new instance of the ForeignKeyPage class.</summary>
      public ForeignKeyPage()
      {
         this.InitializeComponent();
         // Every choice, including no key column, is valid, so Next always applies.
         this.CanMoveToNextPage = true;
      }

      /// <summary>Called when the page is about to be shown to the user.</summary>
      /// <param name="e">Miscellaneous event arguments.</param>
      protected override void OnShowing(EventArgs e)
      {
         base.OnShowing(e);

         var importer = (Importer)this.SharedData["Importer"];

         // Entry 0 is kept as the fixed first item that stands for no key column; only the column
         // entries from the last showing are removed.
         while (this.cboColumns.Items.Count > 1)
         {
            this.cboColumns.Items.RemoveAt(1);
         }

         foreach (var column in importer.Mapper.Columns)
         {
            // Only Name columns and columns mapped to a custom property are offered as keys.
            if (column.ColumnType == ImportColumnTypes.Name || column.ColumnType.CustomPropertyType != null)
            {
               this.cboColumns.Items.Add(column);
            }
         }

         var index = -1;
         // A stored index outside the column list, or one whose column is no longer eligible,
         // falls back to entry 0.
         if (importer.Mapper.KeyColumnIndex != -1 && importer.Mapper.KeyColumnIndex < importer.Mapper.Columns.Count)
         {
            index = this.cboColumns.Items.IndexOf(importer.Mapper.Columns[importer.Mapper.KeyColumnIndex]);
         }

         if (index == -1)
         {
            index = 0;
         }

         this.cboColumns.SelectedIndex = index;
         this.DataContext = importer.Mapper;
      }

      /// <summary>Called when the wizard is finishing.</summary>
      /// <param name="e">Additional event arguments.</param>
      protected override void OnFinishing(CancelEventArgs e)
      {
         base.OnFinishing(e);
         this.updateKeyColumnIndex();
      }

      /// <summary>Called when the wizard is preparing to move to the previous page.</summary>
      /// <param name="e">Additional event arguments.</param>
      protected override void OnMovingToPreviousPage(EventArgs e)
      {
         base.OnMovingToPreviousPage(e);
         this.updateKeyColumnIndex();
      }

      /// <summary>Called when the wizard is preparing to move to the next page.</summary>
      /// <param name="e">Additional event arguments.</param>
      protected override void OnMovingToNextPage(GetPageEventArgs e)
      {
         base.OnMovingToNextPage(e);
         this.updateKeyColumnIndex();
         e.Page = GetPage<ImportPage>();
      }

      /// <summary>Updates the key column index based on column selection.</summary>
      private void updateKeyColumnIndex()
      {
         var importer = (Importer)this.SharedData["Importer"];
         // Selecting entry 0 clears the key to -1; otherwise the list item is mapped back to its
         // position in Columns. With columns Name, Description, Custom, the list is the fixed
         // entry, Name, Custom: choosing Custom (entry 2) stores 2 and choosing Name (entry 1)
         // stores 0.
         if (this.cboColumns.SelectedIndex <= 0)
         {
            importer.Mapper.KeyColumnIndex = -1;
         }
         else if(this.cboColumns.SelectedIndex >=0 && this.cboColumns.SelectedIndex < this.cboColumns.Items.Count && cboColumns.Items[this.cboColumns.SelectedIndex] != null)
         {
            importer.Mapper.KeyColumnIndex = importer.Mapper.Columns.IndexOf(this.cboColumns.Items[this.cboColumns.SelectedIndex] as ImportColumn);
         }
      }
   }
}
