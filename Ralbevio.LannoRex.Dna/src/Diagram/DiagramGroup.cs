/*
 * Group item that holds its members only as a list of item ids, shows no text and reports itself
 * as a group. Both internal constructors create an empty observable id list, so SubitemIds is
 * non-null unless a caller assigns null.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna.Diagram
{
  /// <summary>
  /// Represents the grouped items.
  /// </summary>
  public class DiagramGroup : DiagramItem
  {
    #region Protected Constructor

    internal DiagramGroup()
    {
      mSubitemIds = new ObservableCollection<long>();
    }

    #endregion



    #region Konstruktoren

    internal DiagramGroup(DiagramInfo diagramInfo, bool isNew)
      : base(diagramInfo, isNew)
    {
      mSubitemIds = new ObservableCollection<long>();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Ralbevio.LannoRex.Dna.Diagram.DiagramGroup"/> class.
    /// </summary>
    public DiagramGroup(DiagramInfo diagramInfo)
      : this(diagramInfo, true)
    {
    }

    #endregion



    #region Overrides

    /// <inheritdoc/>
    public override bool IsGroup
    {
      get { return true; }
    }

    #endregion



    #region  IItemWithSubitems Members

    [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    public override IList<long> SubitemIds
    {
      get
      {
        return mSubitemIds;
      }
      set
      {
        // Replaces the whole list through ChangeProperty. Adding or removing ids on the returned
        // collection changes it in place without passing through this setter.
        ChangeProperty<IList<long>>("SubitemIds", ref mSubitemIds, value);
      }
    }

    #endregion

    /// <inheritdoc/>
    public override TextSupportModes TextSupport
    {
      // A group carries no text of its own.
      get { return TextSupportModes.None; }
    }



    #region Member

    private const char Separator = ',';

    private IList<long> mSubitemIds;

    #endregion
  }
}
