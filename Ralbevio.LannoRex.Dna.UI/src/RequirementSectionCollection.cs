/*
 * Keeps a read-only observable list of the project's sections whose DefinedRequirements contain
 * one requirement, and keeps it current by listening through weak event managers, so the watched
 * collections don't hold this object alive. Every project section is tracked either as a visible
 * item in Items or in the mOtherSections lookup. Changes to the project's section list go through
 * checkNewSection and checkOldSection. Changes to a section's requirements move that section
 * between the two places.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI
{
    /// <summary>
    /// A collection of all sections defining a requirement.
    /// </summary>
    class RequirementSectionCollection : ReadOnlyObservableCollection<Section>, IWeakEventListener
    {
        private Requirement mRequirement;
        /// <summary>
        /// Non-matching sections, keyed by their DefinedRequirements collection so that a change
        /// event's sender finds its section directly; matching sections are found by scanning Items
        /// instead.
        /// </summary>
        private Dictionary<ReferenceTargetCollection<Section, Requirement>, Section> mOtherSections;

        public RequirementSectionCollection(Requirement requirement)
            :base(new ObservableCollection<Section>())
        {
            if (requirement == null)
            {
                throw new System.ArgumentNullException("requirement");
            }
            mRequirement = requirement;
            mOtherSections = new Dictionary<ReferenceTargetCollection<Section, Requirement>, Section>();
            foreach (Section section in requirement.Project.Sections)
            {
                checkNewSection(section);
            }
            // Subscribes only after the initial pass over the sections, so the starting list is
            // built before any change events are handled.
            CollectionChangedEventManager.AddListener(requirement.Project.Sections, this);
        }

        private void checkNewSection(Section section)
        {
            // A listener is registered for every section, matching or not, so a later change to
            // its requirements can move it between the two places.
            CollectionChangedEventManager.AddListener(section.DefinedRequirements, this);
            if (section.DefinedRequirements.Contains(mRequirement))
            {
                Items.Add(section);
            }
            else
            {
                mOtherSections.Add(section.DefinedRequirements, section);
            }
        }

        private void checkOldSection(Section section)
        {
            CollectionChangedEventManager.RemoveListener(section.DefinedRequirements, this);
            // Remove returns false when the section wasn't a non-matching one, which means it sits
            // in Items.
            if (!mOtherSections.Remove(section.DefinedRequirements))
            {
                Items.Remove(section);
            }
        }

        private void handleSectionListChange(NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
            {
                foreach (Section section in e.OldItems)
                {
                    checkOldSection(section);
                }
            }
            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
            {
                foreach (Section section in e.NewItems)
                {
                    checkNewSection(section);
                }
            }
            // Reset gives no old or new items, so all listeners are dropped and both places are
            // rebuilt from the project's current sections.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (Section section in mOtherSections.Values)
                {
                    CollectionChangedEventManager.RemoveListener(section.DefinedRequirements, this);
                }
                mOtherSections.Clear();
                foreach (Section section in Items)
                {
                    CollectionChangedEventManager.RemoveListener(section.DefinedRequirements, this);
                }
                Items.Clear();
                foreach (Section section in mRequirement.Project.Sections)
                {
                    checkNewSection(section);
                }
            }
        }

        private void handleRequirementListChange(ReferenceTargetCollection<Section, Requirement> list)
        {
            Section section;
            // A newly matching section is appended to the end of Items, so the order of Items
            // follows when sections began matching rather than project order.
            if (mOtherSections.TryGetValue(list, out section))
            {
                if (section.DefinedRequirements.Contains(mRequirement))
                {
                    mOtherSections.Remove(list);
                    Items.Add(section);
                }
            }
            else
            {
                int i;
                // Scans from the end; if no item owns the list, the loop leaves i at -1 and
                // nothing changes.
                for (i = Items.Count - 1; i >= 0; --i)
                {
                    section = Items[i];
                    if (section.DefinedRequirements == list)
                    {
                        break;
                    }
                }
                // Only a visible section that no longer contains the requirement is moved back to
                // the lookup; other edits to its requirements leave it in place.
                if (i >= 0 && !section.DefinedRequirements.Contains(mRequirement))
                {
                    mOtherSections.Add(section.DefinedRequirements, section);
                    Items.RemoveAt(i);
                }
            }
        }

        #region IWeakEventListener メンバ

        public bool ReceiveWeakEvent(System.Type managerType, object sender, System.EventArgs e)
        {
            if (managerType == typeof(CollectionChangedEventManager))
            {
                NotifyCollectionChangedEventArgs collectionEventArgs = e as NotifyCollectionChangedEventArgs;
                if (collectionEventArgs != null)
                {
                    // Compares by reference to tell the project's section list apart from a
                    // section's requirement list.
                    if (sender == mRequirement.Project.Sections)
                    {
                        handleSectionListChange(collectionEventArgs);
                    }
                    else
                    {
                        ReferenceTargetCollection<Section, Requirement> list = sender as ReferenceTargetCollection<Section, Requirement>;
                        if (list != null)
                        {
                            handleRequirementListChange(list);
                        }
                    }
                }
                // Reports any CollectionChangedEventManager event as handled, even one with
                // unexpected arguments; events from other managers return false.
                return true;
            }
            return false;
        }

        #endregion
    }
}
