/*
 * Provides a TextBlock that owns the DataGridInfo assigned to it: whenever GridInfo is replaced or
 * cleared, the previous object is disposed.
 */
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
  /// <summary>
  /// A helper class for a DataGrid-related TextBlock.
  /// </summary>
  internal class DataGridTextBlock : System.Windows.Controls.TextBlock
  {
    /// <summary>
    /// Identifies the <see cref="DataGridTextBlock.GridInfo"/> dependency property.
    /// </summary>
    public static DependencyProperty GridInfoProperty = DependencyProperty.Register(
      "GridInfo", typeof(DataGridInfo), typeof(DataGridTextBlock), new FrameworkPropertyMetadata(null, OnGridInfoChanged));

    /// <summary>
    /// WPF calls this only when the value actually changes, so reassigning the same instance does
    /// not dispose it. The new value is never touched here; it is disposed only once it in turn is
    /// replaced.
    /// </summary>
    private static void OnGridInfoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      DataGridInfo oldInfo = e.OldValue as DataGridInfo;
      // A null old value means nothing was assigned before, so there is nothing to dispose.
      if (oldInfo != null) {
        oldInfo.Dispose();
      }
    }

    /// <summary>
    /// Gets or sets the <see cref="DataGridInfo"/> to which this <see cref="DataGridTextBlock"/> belongs.
    /// </summary>
    /// <value>The <see cref="DataGridInfo" /> to which this <see cref="DataGridTextBlock" /> belongs.</value>
    public DataGridInfo GridInfo
    {
      get { return (DataGridInfo)GetValue(GridInfoProperty); }
      set { SetValue(GridInfoProperty, value); }
    }
  }
}
