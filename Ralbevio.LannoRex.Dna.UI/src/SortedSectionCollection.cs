/*
 * Sorts a wrapped list of sections by each section's pre-order position in the project's section
 * tree, and by case-insensitive name for sections without a position. The constructor maps every
 * project section to its position and adds weak collection-changed listeners on the root
 * subsections and on each section's subsections. Any such change rebuilds the whole table and
 * resorts the list. Dispose removes those listeners before disposing the base.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Collections.Specialized;

namespace Ralbevio.LannoRex.Dna.UI
{
   /// <summary>
   /// A collection that wraps a <see cref="Section"/> collection and sorts it
   /// according to document order.
   /// </summary>
   internal class SortedSectionCollection : SortedWrapperList<Section>, IWeakEventListener
   {
      private Project mProject;
      /// <summary>
      /// Maps each project section to its pre-order position in the tree, or -1 when the tree does
      /// not contain it; its keys also record which Subsections collections are being listened to.
      /// </summary>
      private Dictionary<Section, int> mSortTable;


      /// <summary>
      /// Initializes a new instance of the <see cref="SortedSectionCollection"/> class that
      /// wraps the specified project and inner collection.
      /// </summary>
      /// <param name="project">The project that is being wrapped.</param>
      /// <param name="innerList">The inner collection to wrap and sort.</param> 
      public SortedSectionCollection(Project project, IList<Section> innerList)
         : base(innerList)
      {
         if (project == null)
         {
            throw new ArgumentNullException(@"project");
         }
         mProject = project;
         mSortTable = new Dictionary<Section, int>(project.Sections.Count + 20);
         CollectionChangedEventManager.AddListener(mProject.RootSubsections, this);
         buildSortTable();
      }


      /// <summary>
      /// Releases the resources used by the <see cref="SortedWrapperList{T}"/>.
      /// </summary>
      /// <param name="disposing"><see langword="true" /> to release both managed and unmanaged resources;
      ///    <see langword="false" /> to release only unmanaged resources.</param>
      protected override void Dispose(bool disposing)
      {
         // The finally block disposes the base list even when removing a listener throws.
         try
         {
            CollectionChangedEventManager.RemoveListener(mProject.RootSubsections, this);
            foreach (Section section in mSortTable.Keys)
            {
               CollectionChangedEventManager.RemoveListener(section.Subsections, this);
            }
         }
         finally
         {
            base.Dispose(disposing);
         }
      }


      /// <summary>
      /// Compares two <see cref="Section"/> objects to determine the ordered sequence.
      /// </summary>
      /// <param name="a">The first object to compare.</param>
      /// <param name="b">The second object to compare.</param>
      /// <returns>A signed value specifying the ordered sequence of the two objects.</returns>
      [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
      [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
      protected override int CompareItems(Section a, Section b)
      {
         int aIndex, bIndex;
         // A position is used only when both sections have one of zero or more. If either is
         // missing or -1, or the table does not exist yet, the names decide.
         if ((mSortTable != null) &&
            (mSortTable.TryGetValue(a, out aIndex)) && (mSortTable.TryGetValue(b, out bIndex)) &&
            (aIndex >= 0) && (bIndex >= 0))
         {
            return aIndex.CompareTo(bIndex);
         }
         return String.Compare(a.Name, b.Name, StringComparison.CurrentCultureIgnoreCase);
      }


      private void buildSortTable()
      {
         // Listeners from the previous build are removed first, so a rebuild never adds a second
         // listener to the same collection.
         foreach (Section section in mSortTable.Keys)
         {
            CollectionChangedEventManager.RemoveListener(section.Subsections, this);
         }
         mSortTable.Clear();
         foreach (Section section in mProject.Sections)
         {
            // Add throws if the project lists a section twice. Every section starts at -1, so
            // sections outside the tree sort by name.
            mSortTable.Add(section, -1);
            CollectionChangedEventManager.AddListener(section.Subsections, this);
         }
         int index = 0;
         setSortIndexesRecursive(mProject.RootSubsections, ref index);
         Resort();
      }

      private void setSortIndexesRecursive(ReferenceTargetCollection<Section, Section> subsections, ref int index)
      {
         foreach (Section section in subsections)
         {
            // A parent is numbered before its children. A root A with children A1 and A2, followed
            // by root B, gives A=0, A1=1, A2=2, B=3.
            mSortTable[section] = index++;
            if (section.Subsections.Count > 0)
            {
               setSortIndexesRecursive(section.Subsections, ref index);
            }
         }
      }


      bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
      {
         if (managerType == typeof(CollectionChangedEventManager))
         {
            // Any change in the tree rebuilds the whole table, because one move can shift the
            // positions of all later sections.
            buildSortTable();
            return true;
         }
         return false;
      }
   }
}
