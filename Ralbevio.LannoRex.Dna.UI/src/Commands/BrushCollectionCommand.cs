/*
 * Extends the brush command with a most-recent-first list of brushes, capped at MaxItems. Only
 * AddRecentBrush and trimming change the list. It is exposed through a read-only observable
 * wrapper, so bound controls see every change but cannot edit the list.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

using ActiproSoftware.Windows.Controls.Ribbon.Input;

using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI.Commands
{
  /// <summary>
  /// Represents command information for controls that
  /// select a brush and keep a list of recently used brushes.
  /// </summary>
  public partial class BrushCollectionCommand : BrushCommand
  {

    public BrushCollectionCommand(string name, Type ownerType, string label, string imageSourceLarge,
      string imageSourceSmall, string screenTipDescription, SolidColorBrush defaultBrush)
      : this(name, ownerType, label, imageSourceLarge, imageSourceSmall, screenTipDescription,
        defaultBrush, null)
    {
    }

    public BrushCollectionCommand(string name, Type ownerType, string label, string imageSourceLarge,
      string imageSourceSmall, string screenTipDescription, SolidColorBrush defaultBrush,
      InputGestureCollection inputGestures)
      : base(name, ownerType, label, imageSourceLarge, imageSourceSmall, screenTipDescription,
        defaultBrush, inputGestures)
    {
      // The wrapper shares the inner collection, so changes show through it. The cap starts at 10.
      mRecentBrushes = new ObservableCollection<SolidColorBrush>();
      mReadOnlyRecentBrushes = new ReadOnlyObservableCollection<SolidColorBrush>(mRecentBrushes);
      mMaxItems = 10;
    }

    public ReadOnlyObservableCollection<SolidColorBrush> RecentBrushes
    {
      get
      {
        return mReadOnlyRecentBrushes;
      }
    }

    /// <summary>
    /// A value of 0 turns the cap off rather than clearing the list, because limit skips trimming
    /// at 0. Negative values throw. Lowering the cap trims the oldest entries at once.
    /// </summary>
    public int MaxItems
    {
      get
      {
        return mMaxItems;
      }
      set
      {
        if (value < 0)
        {
          throw new ArgumentOutOfRangeException("value", value, Resources.ArgumentOutOfRangeException_MustBeNonNegative);
        }

        if (mMaxItems != value)
        {
          mMaxItems = value;
          limit();
        }
      }
    }

    /// <summary>
    /// Moves a known brush to the front or inserts a new one there, so no brush instance appears
    /// twice. Matching is by reference identity, so two brushes of the same colour are separate
    /// entries. With a cap of 3: adding B to [R,G,B] gives [B,R,G]; adding a new Y then gives
    /// [Y,B,R,G], which is trimmed to [Y,B,R].
    /// </summary>
    public void AddRecentBrush(SolidColorBrush brush)
    {
      var index = mRecentBrushes.IndexOf(brush);
      if (index == 0)
      {
        // do nothing, it's already first
      }
      else if (index > 0)
      {
        // Move keeps the count, so no trimming is needed in this branch.
        mRecentBrushes.Move(index, 0);
      }
      else
      {
        mRecentBrushes.Insert(0, brush);
        limit();
      }
    }

    /// <summary>
    /// Drops entries from the end, where the oldest brushes are.
    /// </summary>
    private void limit()
    {
      if (mMaxItems > 0)
      {
        while (mRecentBrushes.Count > mMaxItems)
        {
          mRecentBrushes.RemoveAt(mRecentBrushes.Count - 1);
        }
      }
    }

    private ObservableCollection<SolidColorBrush> mRecentBrushes;
    private ReadOnlyObservableCollection<SolidColorBrush> mReadOnlyRecentBrushes;
    private int mMaxItems;
  }
}
