//===============================================================================
// OrderHelper
//
// Various helper methods and structs for general operations with z-ordering.
//===============================================================================

using System;
using System.Collections.Generic;
using System.Linq;
using Northwoods.GoXam;
using Ralbevio.LannoRex.Dna.Diagram;
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
  internal static class OrderHelper
  {
    /// <summary>
    /// Lines have no grouping, so the rearmost position is index 0 of the diagram's line list once
    /// both arguments pass the null checks.
    /// </summary>
    public static int GetBackLineIndex( DiagramInfo diagram, DiagramLine line )
    {
      if ( diagram == null )
      {
        throw new ArgumentNullException( "diagram" );
      }

      if ( line == null )
      {
        throw new ArgumentNullException( "line" );
      }

      return 0;
    }

    /// <summary>
    /// The frontmost position is the last index of the line list; on an empty list this yields -1.
    /// </summary>
    public static int GetFrontLineIndex( DiagramInfo diagram, DiagramLine line )
    {
      if ( diagram == null )
      {
        throw new ArgumentNullException( "diagram" );
      }

      if ( line == null )
      {
        throw new ArgumentNullException( "line" );
      }

      return diagram.Lines.Count - 1;
    }

    /// <summary>
    /// Steps one place toward the back from the line's current index and stays at 0 when the line
    /// is already rearmost; a line absent from the list (index -1) yields -1.
    /// </summary>
    public static int GetPreviousLineIndex( DiagramInfo diagram, DiagramLine line )
    {
      if ( diagram == null )
      {
        throw new ArgumentNullException( "diagram" );
      }

      if ( line == null )
      {
        throw new ArgumentNullException( "line" );
      }

      int index = diagram.Lines.IndexOf( line );
      if ( index > 0 )
      {
        return index - 1;
      }
      else if ( index == 0 )
      {
        return 0;
      }

      return -1;
    }

    /// <summary>
    /// Steps one place toward the front from the line's current index; a line already at the last
    /// index keeps it. Example: with 5 lines, index 2 returns 3 and index 4 returns 4.
    /// </summary>
    public static int GetNextLineIndex( DiagramInfo diagram, DiagramLine line )
    {
      if ( diagram == null )
      {
        throw new ArgumentNullException( "diagram" );
      }

      if ( line == null )
      {
        throw new ArgumentNullException( "line" );
      }

      int index = diagram.Lines.IndexOf( line );
      if ( index < diagram.Lines.Count - 1 )
      {
        return index + 1;
      }
      else if ( index == diagram.Lines.Count - 1 )
      {
        return index;
      }

      return -1;
    }

    /// <summary>
    /// The four public item lookups first pair the item with its nearest non-DiagramGroup ancestor
    /// through getParentedItem. They then delegate to the same private calculation that moveNodes
    /// uses as its callback.
    /// </summary>
    public static int GetBackItemIndex( DiagramInfo diagram, DiagramItem item )
    {
      return getBackItemIndex( diagram, getParentedItem( diagram, item ) );
    }

    public static int GetFrontItemIndex( DiagramInfo diagram, DiagramItem item )
    {
      return getFrontItemIndex( diagram, getParentedItem( diagram, item ) );
    }

    public static int GetPreviousItemIndex( DiagramInfo diagram, DiagramItem item )
    {
      return getPreviousItemIndex( diagram, getParentedItem( diagram, item ) );
    }

    public static int GetNextItemIndex( DiagramInfo diagram, DiagramItem item )
    {
      return getNextItemIndex( diagram, getParentedItem( diagram, item ) );
    }

    /// <summary>
    /// ParentId here is the nearest non-DiagramGroup ancestor, so an item nested only in
    /// DiagramGroups counts as root level. Example: a parent at index 3 gives 4. The result is -1
    /// when the parent id does not resolve.
    /// </summary>
    private static int getBackItemIndex( DiagramInfo diagram, ParentedItem item )
    {
      if ( diagram == null )
      {
        throw new ArgumentNullException( "diagram" );
      }

      if ( item.Item == null )
      {
        throw new ArgumentException( "item" );
      }

      // Root-level items go to index 0; items inside a group
      // go directly above their parent.
      if ( item.ParentId == 0L )
      {
        // Root-level item.
        return 0;
      }
      else
      {
        // Item at some level of group - set the index one higher than the parent index.
        DiagramItem parent = getItem( diagram, item.ParentId );
        if ( parent != null )
        {
          int newIndex = diagram.Items.IndexOf( parent );
          return newIndex + 1;
        }
      }

      return -1;
    }

    /// <summary>
    /// The front index is the index of the frontmost final descendant among the item's siblings, so
    /// the result lies past every member of a sibling group rather than at the group's own index.
    /// </summary>
    private static int getFrontItemIndex( DiagramInfo diagram, ParentedItem item )
    {
      if ( diagram == null )
      {
        throw new ArgumentNullException( "diagram" );
      }

      if ( item.Item == null )
      {
        throw new ArgumentException( "item" );
      }

      // Items must not be their highest z when any possible group parents are not,
      // so go up through the group hierarchy until you find a parent that should
      // be in front of its current parent.
      if ( item.ParentId == 0L )
      {
        // 0 parent means we should be at the end of diagram items,
        // or, if we're a group, at the end of the last item we contain
        // so the lines line up right.
        DiagramItem furthestGroup = null;
        // bestIndex stays -1 when the item is the only root item, and that -1 is returned.
        int bestIndex = -1;
        foreach ( DiagramItem child in diagram.Items )
        {
          // Only bother with root items - descendants of groups are covered
          // in the final back index calculation.
          if ( child.ParentGroupId == 0L && child != item.Item )
          {
            int i = diagram.Items.IndexOf( child );
            // The test uses the sibling's own index but stores its final descendant's index, so a
            // later sibling wins only if it sits above that descendant. Example: Items [X, A, G,
            // B] with B inside group G; for X, A gives 1, then G gives B's index 3, so the result
            // is 3.
            if ( i > bestIndex )
            {
              furthestGroup = getFinalDescendant( diagram, child );
              bestIndex = diagram.Items.IndexOf( furthestGroup );
            }
          }
        }

        return bestIndex;
      }
      else
      {
        // Grab the top and end indices of the parent's children.
        // Chuck in the last child's subchildren as well, so the order for groups
        // of groups is all right.
        DiagramItem parent = getItem( diagram, item.ParentId );
        if ( parent != null )
        {
          DiagramItem furthestChild = parent;
          // The search starts at the parent's own index, so a parent with no other resolvable
          // children yields the parent's index.
          int bestIndex = diagram.Items.IndexOf( parent );
          foreach ( long childID in parent.SubitemIds )
          {
            DiagramItem child = getItem( diagram, childID );
            if ( child != null && child != item.Item )
            {
              int i = diagram.Items.IndexOf( child );
              if ( i > bestIndex )
              {
                furthestChild = getFinalDescendant( diagram, child );
                bestIndex = diagram.Items.IndexOf( furthestChild );
              }
            }
          }

          // Example: parent at 2, item at 3, a sibling without descendants at 5: 5 exceeds 3, so 5
          // is returned. With the item at 5 and the sibling at 3, 3 is not above 5, so 4 is
          // returned, right after the sibling.
          if ( bestIndex > diagram.Items.IndexOf( item.Item ) )
          {
            return bestIndex;
          }
          else
          {
            return bestIndex + 1;
          }
        }
      }

      // Reached only when the parent id does not resolve.
      return -1;
    }

    /// <summary>
    /// Picks the nearest sibling below the item's current index and returns that sibling's own
    /// index, not its descendant's. At root level the siblings are true root items; otherwise they
    /// are the parent's SubitemIds.
    /// </summary>
    private static int getPreviousItemIndex( DiagramInfo diagram, ParentedItem item )
    {
      if ( diagram == null )
      {
        throw new ArgumentNullException( "diagram" );
      }

      if ( item.Item == null )
      {
        throw new ArgumentException( "item" );
      }

      // When the item is not in Items this is -1, no sibling qualifies, and -1 is returned.
      int currentIndex = diagram.Items.IndexOf( item.Item );

      // Find the child at the front of a group between 0 and the current index.
      if ( item.ParentId == 0L )
      {
        // Root-level item.
        DiagramItem furthestChild = null;
        // int.MinValue lets any qualifying index win the first comparison; later ones win only if
        // closer to the item.
        int bestIndex = int.MinValue;
        foreach ( DiagramItem child in diagram.Items )
        {
          // Only bother with root items - descendants of groups are covered
          // in the final index calculation.
          if ( child.ParentGroupId == 0L && child != item.Item )
          {
            int i = diagram.Items.IndexOf( child );
            // Example: root items at 1 and 4 with the item at 6: 1 and then 4 qualify, so 4 is
            // returned.
            if ( i > bestIndex &&
                 i < currentIndex )
            {
              furthestChild = child;
              bestIndex = i;
            }
          }
        }

        // No sibling below means the item is already rearmost at its level. Returning its own
        // index gives moveNodes a zero offset, so nothing moves.
        if ( furthestChild == null )
        {
          return currentIndex;
        }

        return bestIndex;
      }
      else
      {
        // Item at some level of group - find the parent's child index
        // that is closest to this item's z-position, but isn't the item itself.
        DiagramItem parent = getItem( diagram, item.ParentId );
        if ( parent != null )
        {
          DiagramItem furthestChild = null;
          int bestIndex = int.MinValue;
          foreach ( long childID in parent.SubitemIds )
          {
            DiagramItem child = getItem( diagram, childID );
            if ( child != null && child != item.Item )
            {
              int i = diagram.Items.IndexOf( child );
              if ( i > bestIndex &&
                   i < currentIndex )
              {
                furthestChild = child;
                bestIndex = i;
              }
            }
          }

          if ( furthestChild == null )
          {
            return currentIndex;
          }

          return bestIndex;
        }
      }

      // Reached only when the parent id does not resolve.
      return -1;
    }

    /// <summary>
    /// Mirrors getPreviousItemIndex. It takes the nearest sibling above the current index, then
    /// returns the index of that sibling's final descendant, so the item passes the whole group.
    /// </summary>
    private static int getNextItemIndex( DiagramInfo diagram, ParentedItem item )
    {
      if ( diagram == null )
      {
        throw new ArgumentNullException( "diagram" );
      }

      if ( item.Item == null )
      {
        throw new ArgumentException( "item" );
      }

      int currentIndex = diagram.Items.IndexOf( item.Item );

      // Find the closest child after the current index.
      if ( item.ParentId == 0L )
      {
        // Root-level item.
        DiagramItem furthestChild = null;
        // int.MaxValue lets the first index above currentIndex win; later ones win only if closer
        // to the item.
        int bestIndex = int.MaxValue;
        foreach ( DiagramItem child in diagram.Items )
        {
          // Only bother with root items - descendants of groups are covered
          // in the final index calculation.
          if ( child.ParentGroupId == 0L && child != item.Item )
          {
            int i = diagram.Items.IndexOf( child );
            if ( i < bestIndex &&
                 i > currentIndex )
            {
              furthestChild = child;
              bestIndex = i;
            }
          }
        }

        // Already frontmost at its level: returning currentIndex makes moveNodes compute a zero
        // offset.
        if ( furthestChild == null )
        {
          return currentIndex;
        }

        // If this child is a group, have it target the last child it has
        // so we can "slip" behind it and have it get back to where it should be happily.
        DiagramItem bestChild = getFinalDescendant( diagram, furthestChild );
        // Example: the item at 2, the next sibling a group at 4 whose members sit at 5 and 7; the
        // final descendant is at 7, so 7 is returned.
        bestIndex = diagram.Items.IndexOf( bestChild );

        return bestIndex;
      }
      else
      {
        // Item at some level of group - find the parent's child index
        // that is closest to this item's z-position, but isn't the item itself.
        DiagramItem parent = getItem( diagram, item.ParentId );
        if ( parent != null )
        {
          DiagramItem furthestChild = null;
          int bestIndex = int.MaxValue;
          foreach ( long childID in parent.SubitemIds )
          {
            DiagramItem child = getItem( diagram, childID );
            if ( child != null && child != item.Item )
            {
              int i = diagram.Items.IndexOf( child );
              if ( i < bestIndex &&
                   i > currentIndex )
              {
                furthestChild = child;
                bestIndex = i;
              }
            }
          }

          if ( furthestChild == null )
          {
            // Already frontmost among the parent's children, so the offset in moveNodes becomes
            // zero.
            return currentIndex;
          }

          // If this child is a group, have it target the last child it has
          // so we can "slip" behind it and have it get back to where it should be happily.
          DiagramItem bestChild = getFinalDescendant( diagram, furthestChild );
          bestIndex = diagram.Items.IndexOf( bestChild );

          return bestIndex;
        }
      }

      return -1;
    }

    /// <summary>
    /// Single-item overloads look up the item's Node through the PartManager and reuse the
    /// node-collection overloads, so one item still produces one named compound undo edit.
    /// </summary>
    public static bool BringToFront( DiagramControl diagram, DiagramItem item )
    {
      if ( diagram == null )
      {
        throw new ArgumentNullException( "diagram" );
      }

      return BringToFront( diagram, new Node[] { diagram.PartManager.FindNodeForData( item, diagram.Model ) } );
    }

    public static bool BringForward( DiagramControl diagram, DiagramItem item )
    {
      if ( diagram == null )
      {
        throw new ArgumentNullException( "diagram" );
      }

      return BringForward( diagram, new Node[] { diagram.PartManager.FindNodeForData( item, diagram.Model ) } );
    }

    public static bool SendToBack( DiagramControl diagram, DiagramItem item )
    {
      if ( diagram == null )
      {
        throw new ArgumentNullException( "diagram" );
      }

      return SendToBack( diagram, new Node[] { diagram.PartManager.FindNodeForData( item, diagram.Model ) } );
    }

    public static bool SendBackward( DiagramControl diagram, DiagramItem item )
    {
      if ( diagram == null )
      {
        throw new ArgumentNullException( "diagram" );
      }

      return SendBackward( diagram, new Node[] { diagram.PartManager.FindNodeForData( item, diagram.Model ) } );
    }

    /// <summary>
    /// Line overloads do the same through FindLinkForData and the Link-collection overloads.
    /// </summary>
    public static bool BringForward( DiagramControl diagram, DiagramLine line )
    {
      if ( diagram == null )
      {
        throw new ArgumentNullException( "diagram" );
      }

      return BringForward( diagram, new Link[] { diagram.PartManager.FindLinkForData( line, diagram.Model ) } );
    }

    public static bool BringToFront( DiagramControl diagram, DiagramLine line )
    {
      if ( diagram == null )
      {
        throw new ArgumentNullException( "diagram" );
      }

      return BringToFront( diagram, new Link[] { diagram.PartManager.FindLinkForData( line, diagram.Model ) } );
    }

    public static bool SendBackward( DiagramControl diagram, DiagramLine line )
    {
      if ( diagram == null )
      {
        throw new ArgumentNullException( "diagram" );
      }

      return SendBackward( diagram, new Link[] { diagram.PartManager.FindLinkForData( line, diagram.Model ) } );
    }

    public static bool SendToBack( DiagramControl diagram, DiagramLine line )
    {
      if ( diagram == null )
      {
        throw new ArgumentNullException( "diagram" );
      }

      return SendToBack( diagram, new Link[] { diagram.PartManager.FindLinkForData( line, diagram.Model ) } );
    }

    /// <summary>
    /// Each collection overload pairs a target-index calculation with a resource-based undo name.
    /// forward is true for moves toward the front and sets the sort direction inside moveNodes.
    /// </summary>
    public static bool BringToFront( DiagramControl diagram, IEnumerable<Node> nodes )
    {
      return moveNodes( diagram, nodes, getFrontItemIndex, Resources.DiagramCommands_BringToFront_Name, true );
    }

    public static bool BringForward( DiagramControl diagram, IEnumerable<Node> nodes )
    {
      return moveNodes( diagram, nodes, getNextItemIndex, Resources.DiagramCommands_BringForward_Name, true );
    }

    public static bool SendToBack( DiagramControl diagram, IEnumerable<Node> nodes )
    {
      return moveNodes( diagram, nodes, getBackItemIndex, Resources.DiagramCommands_SendToBack_Name, false );
    }

    public static bool SendBackward( DiagramControl diagram, IEnumerable<Node> nodes )
    {
      return moveNodes( diagram, nodes, getPreviousItemIndex, Resources.DiagramCommands_SendBackward_Name, false );
    }

    /// <summary>
    /// Line moves pass the public line-index methods directly as callbacks, because lines have no
    /// group hierarchy.
    /// </summary>
    public static bool BringToFront( DiagramControl diagram, IEnumerable<Link> links )
    {
      return moveLinks( diagram, links, GetFrontLineIndex, Resources.DiagramCommands_BringToFront_Name, true );
    }

    public static bool BringForward( DiagramControl diagram, IEnumerable<Link> links )
    {
      return moveLinks( diagram, links, GetNextLineIndex, Resources.DiagramCommands_BringForward_Name, true );
    }

    public static bool SendToBack( DiagramControl diagram, IEnumerable<Link> links )
    {
      return moveLinks( diagram, links, GetBackLineIndex, Resources.DiagramCommands_SendToBack_Name, false );
    }

    public static bool SendBackward( DiagramControl diagram, IEnumerable<Link> links )
    {
      return moveLinks( diagram, links, GetPreviousLineIndex, Resources.DiagramCommands_SendBackward_Name, false );
    }

    /// <summary>
    /// The ParentedItem built here drives every item index calculation.
    /// </summary>
    private static ParentedItem getParentedItem( DiagramInfo diagram, DiagramItem item )
    {
      return new ParentedItem( item, getParentId( diagram, item ) );
    }

    /// <summary>
    /// Walks up the ParentGroupId links, passing over DiagramGroup ancestors, and returns the id of
    /// the first ancestor that is not a DiagramGroup. It returns 0 when the chain reaches the root
    /// or an id does not resolve. Example: an item in group G, with G inside item C that is not a
    /// DiagramGroup, returns C's id; with G at root it returns 0.
    /// </summary>
    private static long getParentId( DiagramInfo diagram, DiagramItem item )
    {
      if ( diagram == null )
      {
        throw new ArgumentNullException( "diagram" );
      }

      if ( item == null )
      {
        throw new ArgumentNullException( "item" );
      }

      long parentID;
      while ( (parentID = item.ParentGroupId) != 0L )
      {
        DiagramItem parentItem = getItem( diagram, parentID );
        if ( parentItem != null &&
             parentItem is DiagramGroup )
        {
          // Continue the walk from the group so that nested DiagramGroups are all passed over.
          item = parentItem;
        }
        else if ( parentItem != null )
        {
          return parentID;
        }
        else
        {
          // An unresolved id ends the walk, and the item is treated as root level.
          break;
        }
      }

      return 0L;
    }

    /// <summary>
    /// Moves the nodes as one block. The first item in sorted order gets its target from the
    /// callback, and every other item is shifted by the same offset, which keeps their relative
    /// order. Each move is applied at once and recorded in the UndoManager's current compound edit.
    /// Returns true if at least one move was applied and false for an empty selection.
    /// </summary>
    private static bool moveNodes( DiagramControl diagram, IEnumerable<Node> nodes,
                                   Func<DiagramInfo, ParentedItem, int> callback,
                                   string transactionName, bool forward )
    {
      if ( diagram == null )
      {
        throw new ArgumentNullException( "diagram" );
      }

      if ( nodes == null )
      {
        throw new ArgumentNullException( "nodes" );
      }

      bool ret = false;

      List<DiagramItem> items = new List<DiagramItem>();

      // Prepare a list of unordered diagram items
      // based on the passed-in list of nodes.
      foreach ( Node node in nodes )
      {
        // Node.Data is cast directly, so every node passed in must carry a DiagramItem.
        DiagramItem newItem = (DiagramItem)node.Data;
        DiagramGroup group;

        // A selected DiagramGroup contributes its direct members instead of itself; gatherItems
        // then descends further.
        if ( (group = newItem as DiagramGroup) != null )
        {
          foreach ( long id in group.SubitemIds )
          {
            DiagramItem member = getItem( diagram.DiagramInfo, id );
            if ( member != null )
            {
              items.Add( member );
            }
          }
        }
        else
        {
          items.Add( newItem );
        }
      }

      // Prepare ordered list of items for movement.
      List<KeyValuePair<int, ParentedItem>> itemsToMove =
        new List<KeyValuePair<int, ParentedItem>>();

      foreach ( DiagramItem item in items )
      {
        // ParentId is computed for each member before any move, so all index calculations use the
        // hierarchy as it stands now.
        gatherItems( diagram.DiagramInfo, itemsToMove, new ParentedItem( item, getParentId( diagram.DiagramInfo, item ) ) );
      }

      // Forward moves sort by descending index and backward moves by ascending index, so
      // itemsToMove[0] is the item furthest in the direction of travel and anchors the offset.
      itemsToMove.Sort( ( x, y ) => ( forward ? -1 : 1 ) * x.Key.CompareTo( y.Key ) );

      if ( itemsToMove.Count == 0 )
      {
        return false;
      }

      // Example: items at 2 and 5 brought to front with a front index of 9: the sorted order is 5,
      // 2, the offset is 9 - 5 = 4, and the moves are 5 to 9 and 2 to 6.
      int baseIndex = diagram.DiagramInfo.Items.IndexOf( itemsToMove[ 0 ].Value.Item );
      int firstDestIndex = callback( diagram.DiagramInfo, itemsToMove[ 0 ].Value );
      int destOffset = firstDestIndex - baseIndex;

      for ( int i = 0; i < itemsToMove.Count; i++ )
      {
        // oldIndex is the key captured before any edit ran, not a fresh lookup.
        int oldIndex = itemsToMove[ i ].Key;
        int newIndex = oldIndex + destOffset;
        if ( newIndex != oldIndex )
        {
          // Moves whose source or target falls outside Items are skipped rather than clamped.
          if ( oldIndex >= 0 && newIndex >= 0 &&
               oldIndex < diagram.DiagramInfo.Items.Count && newIndex < diagram.DiagramInfo.Items.Count )
          {
            SetPartOrderEdit edit = new SetPartOrderEdit( diagram, oldIndex, newIndex, false );
            // Redo applies the reorder now; the edit is recorded for undo only afterwards.
            edit.Redo();

            // With no open compound edit, a new one is started under the command's name, so all
            // moves from this call undo together; an open one is extended instead.
            if ( diagram.Model.UndoManager.CurrentEdit == null )
            {
              diagram.Model.UndoManager.CurrentEdit = new Northwoods.GoXam.Model.UndoManager.CompoundEdit() { Name = transactionName };
            }
            diagram.Model.UndoManager.CurrentEdit.Edits.Add( edit );
            ret = true;
          }
        }
      }

      return ret;
    }

    /// <summary>
    /// Uses the same block-move scheme as moveNodes on the diagram's Lines list. Links need no
    /// group expansion, and each key is the line's current index in Lines.
    /// </summary>
    private static bool moveLinks( DiagramControl diagram, IEnumerable<Link> links,
                                   Func<DiagramInfo, DiagramLine, int> callback,
                                   string transactionName, bool forward )
    {
      if ( diagram == null )
      {
        throw new ArgumentNullException( "diagram" );
      }

      if ( links == null )
      {
        throw new ArgumentNullException( "links" );
      }

      bool ret = false;

      List<DiagramLine> lines = new List<DiagramLine>();

      // Prepare a list of unordered diagram lines
      // based on the passed-in list of links.
      foreach ( Link link in links )
      {
        DiagramLine newLine = (DiagramLine)link.Data;

        lines.Add( newLine );
      }

      // Prepare ordered list of lines for movement.
      List<KeyValuePair<int, DiagramLine>> linesToMove =
        new List<KeyValuePair<int, DiagramLine>>();

      foreach ( DiagramLine line in lines )
      {
        linesToMove.Add( new KeyValuePair<int, DiagramLine>( diagram.DiagramInfo.Lines.IndexOf( line ), line ) );
      }

      // Same ordering rule as for nodes: the line furthest in the direction of travel comes first
      // and sets the offset.
      linesToMove.Sort( ( x, y ) => ( forward ? -1 : 1 ) * x.Key.CompareTo( y.Key ) );

      if ( linesToMove.Count == 0 )
      {
        return false;
      }

      int baseIndex = diagram.DiagramInfo.Lines.IndexOf( linesToMove[ 0 ].Value );
      int firstDestIndex = callback( diagram.DiagramInfo, linesToMove[ 0 ].Value );
      int destOffset = firstDestIndex - baseIndex;

      for ( int i = 0; i < linesToMove.Count; i++ )
      {
        int oldIndex = linesToMove[ i ].Key;
        int newIndex = oldIndex + destOffset;
        if ( newIndex != oldIndex )
        {
          // Out-of-range source or target indices are skipped, as for nodes.
          if ( oldIndex >= 0 && newIndex >= 0 &&
               oldIndex < diagram.DiagramInfo.Lines.Count && newIndex < diagram.DiagramInfo.Lines.Count )
          {
            SetPartOrderEdit edit = new SetPartOrderEdit( diagram, oldIndex, newIndex, false );
            edit.Redo();

            // Moves from one call share one compound edit named after the command, so they undo as
            // a unit.
            if ( diagram.Model.UndoManager.CurrentEdit == null )
            {
              diagram.Model.UndoManager.CurrentEdit = new Northwoods.GoXam.Model.UndoManager.CompoundEdit() { Name = transactionName };
            }

            diagram.Model.UndoManager.CurrentEdit.Edits.Add( edit );
            ret = true;
          }
        }
      }

      return ret;
    }

    /// <summary>
    /// Recursively collects the items to move together with their current indices. DiagramGroup
    /// objects are never added themselves, only their members. Any item with IsGroup set is
    /// descended into, and every member inherits the ParentId of the item that gathering started
    /// from.
    /// </summary>
    private static void gatherItems( DiagramInfo diagram, List<KeyValuePair<int, ParentedItem>> itemsToMove, ParentedItem item )
    {
      if ( ( item.Item as DiagramGroup ) == null )
      {
        itemsToMove.Add( new KeyValuePair<int, ParentedItem>( diagram.Items.IndexOf( item.Item ), item ) );
      }

      if ( item.Item.IsGroup )
      {
        foreach ( long id in item.Item.SubitemIds )
        {
          DiagramItem member = getItem( diagram, id );
          if ( member != null )
          {
            gatherItems( diagram, itemsToMove, new ParentedItem( member, item.ParentId ) );
          }
        }
      }
    }

    /// <summary>
    /// Looks up an item by id and returns null for an unknown id, which lets callers skip dangling
    /// references.
    /// </summary>
    private static DiagramItem getItem( DiagramInfo diagram, long id )
    {
      DiagramItem item;
      if ( diagram.Items.TryGetById( id, out item ) )
      {
        return item;
      }

      return null;
    }

    /// <summary>
    /// Recursively finds the item with the highest index among a group and all its descendants, and
    /// returns the group itself when none sits higher; non-groups and null are returned as given.
    /// Example: a group at 3 with members at 4 and 8, where the member at 4 is a group holding an
    /// item at 9, returns the item at 9.
    /// </summary>
    private static DiagramItem getFinalDescendant( DiagramInfo diagram, DiagramItem parent )
    {
      if ( parent != null && parent.IsGroup )
      {
        DiagramItem furthestChild = parent;
        int bestIndex = diagram.Items.IndexOf( parent );
        foreach ( long childID in parent.SubitemIds )
        {
          DiagramItem child = getFinalDescendant( diagram, getItem( diagram, childID ) );
          if ( child != null )
          {
            int i = diagram.Items.IndexOf( child );
            if ( i > bestIndex )
            {
              furthestChild = child;
              bestIndex = i;
            }
          }
        }

        return furthestChild;
      }

      return parent;
    }

    /// <summary>
    /// Pairs an item with the id of its nearest non-DiagramGroup ancestor (0 for root level), as
    /// computed by getParentId; being a struct, it is passed by value.
    /// </summary>
    struct ParentedItem
    {
      public DiagramItem Item;
      public long ParentId;

      public ParentedItem( DiagramItem item, long parentId )
      {
        Item = item;
        ParentId = parentId;
      }
    }
  }
}
