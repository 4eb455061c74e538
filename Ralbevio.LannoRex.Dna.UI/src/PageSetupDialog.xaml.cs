/*
 * Lets the user edit a copy of a page setup. The constructor fills the size combo box with a
 * Custom entry plus the default print queue's media sizes, puts a clone of the given setup in
 * DataContext, and selects the matching size. It also listens weakly for property changes named
 * PageWidth and PageHeight, which re-run the matching. Picking a size with real dimensions
 * writes them into the copy, and callers read PageSetup once DialogResult is true.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Printing;
using System.Windows.Data;
using System.ComponentModel;

namespace Ralbevio.LannoRex.Dna.UI
{
  /// <summary>
  /// Interaction logic for PageSetupDialog.xaml
  /// </summary>
  internal partial class PageSetupDialog : Window, IWeakEventListener
  {
    #region Public interface
    public PageSetupDialog( PageSetupInfo pageSetup )
    {
      WindowUtility.HideIcon( this );

      InitializeComponent();

      // Must run before updateComboBox, which matches against the items added here.
      initSizes();

      // Edits go to the clone, so the caller's object is left untouched if the dialog is
      // cancelled.
      pageSetup = pageSetup.Clone();
      DataContext = pageSetup;

      updateComboBox();

      PropertyChangedEventManager.AddListener( pageSetup, this, "PageWidth" );
      PropertyChangedEventManager.AddListener( pageSetup, this, "PageHeight" );
    }


    public PageSetupInfo PageSetup
    {
      get { return (PageSetupInfo)DataContext; }
    }
    #endregion

    #region Event handlers
    private void btnOK_Click( object sender, RoutedEventArgs e )
    {
      DialogResult = true;
    }


    protected override void OnClosed( EventArgs e )
    {
      base.OnClosed( e );

      udTop.Dispose();
      udBottom.Dispose();
      udLeft.Dispose();
      udRight.Dispose();

      udWidth.Dispose();
      udHeight.Dispose();
    }


    private void cboPageSizes_SelectionChanged( object sender, SelectionChangedEventArgs e )
    {
      PaperSizeInfo paperSize = cboPageSizes.SelectedItem as PaperSizeInfo;

      // The Custom entry, and sizes reported without a dimension, carry 0 here, so selecting them
      // keeps the current page size; that includes the fallback selection made by updateComboBox.
      if( ( paperSize != null ) && ( paperSize.Width != 0 ) && ( paperSize.Height != 0 ) )
      {
        PageSetupInfo pageSetup = (PageSetupInfo)DataContext;

        if( paperSize.Width != 0 )
          pageSetup.PageWidth = paperSize.Width;

        if( paperSize.Height != 0 )
          pageSetup.PageHeight = paperSize.Height;
      }
    }
    #endregion

    #region Private methods
    private void updateComboBox()
    {
      // Starts at 1 to skip the Custom entry at index 0, and the first exact width and height
      // match wins.
      for( int i = 1; i < cboPageSizes.Items.Count; i++ )
      {
        PaperSizeInfo customPaper = (PaperSizeInfo)cboPageSizes.Items[i];

        if( ( customPaper.Width == PageSetup.PageWidth ) && ( customPaper.Height == PageSetup.PageHeight ) )
        {
          cboPageSizes.SelectedIndex = i;
          return;
        }
      }

      cboPageSizes.SelectedIndex = 0;
    }


    private void initSizes()
    {
      DataTemplate dataTemplate = new DataTemplate( typeof( PaperSizeInfo ) );
      FrameworkElementFactory factory = new FrameworkElementFactory( typeof( TextBlock ) );
      Binding textBinding = new Binding( "Name" );
      factory.SetBinding( TextBlock.TextProperty, textBinding );
      dataTemplate.VisualTree = factory;

      cboPageSizes.ItemTemplate = dataTemplate;

      cboPageSizes.Items.Add( new PaperSizeInfo() { Name = Properties.Resources.PaperSize_Custom, Width = 0, Height = 0 } );

      // If any of the caught print-system exceptions is thrown, the list keeps only the Custom
      // entry.
      try
      {
        System.Collections.ObjectModel.ReadOnlyCollection<PageMediaSize> availableSizes = LocalPrintServer.GetDefaultPrintQueue().GetPrintCapabilities().PageMediaSizeCapability;
        foreach( PageMediaSize size in availableSizes )
        {
          // PageMediaSize gives lengths in 1/96 inch. They are rounded to hundredths of an inch,
          // then multiplied by 14.4 into 1/1440 inch units: a width of 816 becomes 850, then
          // 12240.
          cboPageSizes.Items.Add( new PaperSizeInfo() { Name = getPageMediaSizeDisplayName( size.PageMediaSizeName ), Width = size.Width.HasValue ? (int)( (int)Math.Round( size.Width.Value / 96d * 100d ) * 14.4 ) : 0, Height = size.Height.HasValue ? (int)( (int)Math.Round( size.Height.Value / 96d * 100d ) * 14.4 ) : 0 } );
        }
      }
      catch( PrintQueueException )
      {}
      catch( PrintServerException )
      {}
      catch( PrintSystemException )
      {}
    }


    private static string getPageMediaSizeDisplayName( PageMediaSizeName? name )
    {
      // A null name becomes the enum's default value before its name is used.
      name = name.GetValueOrDefault();

      string propertyName = "PaperSize_" + name.Value;
      // Looks up a static, non-public resource property named "PaperSize_" plus the enum member
      // name; if there is none, the Unknown text is used.
      var prop = typeof( Properties.Resources ).GetProperty( propertyName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic );
      string displayName;
      if( prop != null )
      {
        displayName = prop.GetValue( null, null ) as string;
      }
      else
      {
        displayName = null;
      }

      return displayName ?? Properties.Resources.PaperSize_Unknown;
    }
    #endregion

    #region System.Windows.IWeakEventListener members
    public bool ReceiveWeakEvent( Type managerType, object sender, EventArgs e )
    {
      if( managerType == typeof( PropertyChangedEventManager ) )
      {
        updateComboBox();

        // Returning true tells the event manager that the event was handled; other managers get
        // false.
        return true;
      }

      return false;
    }
    #endregion

    #region Private classes
    public class PaperSizeInfo
    {
      public string Name { get; set; }
      public int Width { get; set; }
      public int Height { get; set; }
    }
    #endregion
  }
}
