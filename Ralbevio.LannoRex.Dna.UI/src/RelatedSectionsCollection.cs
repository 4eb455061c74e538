/*
 * The sections related to one section, for the info pane: every other section of the project that
 * defines at least one of the requirements the section defines. It is rebuilt whenever Section
 * changes, a section is added or removed, or any section's defined requirements change, and raises
 * one Reset each time. Dispose stops the listening.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Ralbevio.LannoRex.Dna.UI {
	internal sealed class RelatedSectionsCollection : ObservableCollection<Section>, IDisposable {
		private Project mProject;
		private Section mSection;
		private List<INotifyCollectionChanged> mWatched = new List<INotifyCollectionChanged>();
		private bool mIsDisposed;

		public RelatedSectionsCollection(Project project) {
			if (project == null) throw new ArgumentNullException("project");

			mProject = project;
			((INotifyCollectionChanged)mProject.Sections).CollectionChanged += sections_CollectionChanged;
			watchSections();
		}

		public Section Section {
			get { return mSection; }
			set {
				if (value != mSection) {
					mSection = value;
					rebuild();
				}
			}
		}

		private void sections_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
			watchSections();
			rebuild();
		}

		private void definedRequirements_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
			rebuild();
		}

		private void watchSections() {
			unwatchSections();
			foreach (Section section in mProject.Sections) {
				INotifyCollectionChanged defined = section.DefinedRequirements;
				defined.CollectionChanged += definedRequirements_CollectionChanged;
				mWatched.Add(defined);
			}
		}

		private void unwatchSections() {
			foreach (INotifyCollectionChanged defined in mWatched) {
				defined.CollectionChanged -= definedRequirements_CollectionChanged;
			}
			mWatched.Clear();
		}

		private void rebuild() {
			if (mIsDisposed) return;

			List<Section> related = new List<Section>();
			if (mSection != null) {
				HashSet<Requirement> requirements = new HashSet<Requirement>(mSection.DefinedRequirements);
				foreach (Section section in mProject.Sections) {
					if (section == mSection) continue;
					foreach (Requirement requirement in section.DefinedRequirements) {
						if (requirements.Contains(requirement)) {
							related.Add(section);
							break;
						}
					}
				}
			}

			Items.Clear();
			foreach (Section section in related) {
				Items.Add(section);
			}
			OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Count"));
			OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Item[]"));
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		public void Dispose() {
			if (mIsDisposed) return;
			mIsDisposed = true;
			((INotifyCollectionChanged)mProject.Sections).CollectionChanged -= sections_CollectionChanged;
			unwatchSections();
		}
	}
}
