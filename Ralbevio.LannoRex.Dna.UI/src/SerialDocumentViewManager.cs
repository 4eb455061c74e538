/*
 * Runs a serial search across sections by building one SerialDocumentView per section: just the
 * active pane's section, or every section in depth-first tree order. It tracks a starting view and
 * position plus a current view and position. Callers call ResetAndGetActiveView first, then
 * MoveToNextDocument whenever the current view is exhausted, and UpdateCurrentPosition after each
 * processed result. Each move re-reads the project's sections and rebuilds the views if their
 * order or membership has changed, reporting Reset. The manager subscribes to every view's
 * TextChanged so that edits shift the stored positions, and the position getters clamp results
 * into the document range.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using DevExpress.XtraRichEdit.API.Native;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Manages all documents that need to be serially searched and edited.
	/// </summary>
	class SerialDocumentViewManager : IDisposable
	{
		#region Variables
		/// <summary>
		/// Application context.
		/// </summary>
		private ApplicationContext mContext = null;

		/// <summary>
		/// Search starting view.
		/// </summary>
		private SerialDocumentView mStartingView = null;

		/// <summary>
		/// Search starting position.
		/// </summary>
		private DocumentPosition mStartingPosition = null;

		/// <summary>
		/// List of current serial documents.
		/// </summary>
		private SerialDocumentView[] mViewList = null;

		/// <summary>
		/// Current view.
		/// </summary>
		private SerialDocumentView mCurrentView = null;

		/// <summary>
		/// Current position.
		/// </summary>
		private DocumentPosition mCurrentPosition = null;

		/// <summary>
		/// Current search mode.
		/// </summary>
		private SerialDocumentSearchMode mMode = SerialDocumentSearchMode.CurrentSection;
		#endregion

		/// <summary>
		/// Create a new serial document view manager.
		/// </summary>
		/// <param name="context">Application context.</param>
		public SerialDocumentViewManager(ApplicationContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			// No views exist until ResetAndGetActiveView succeeds.
			mContext = context;
		}

		#region IDisposable Members

		/// <summary>
		/// Cleans up all manager resources.
		/// </summary>
		public void Dispose()
		{
			if (mViewList != null)
			{
				foreach (SerialDocumentView sectionView in mViewList)
				{
					sectionView.TextChanged -= this.view_TextChanged;
					// Each view is unsubscribed before disposal; views attached to open panes
					// leave those panes' editors alone.
					sectionView.Dispose();
				}
				mViewList = null;
			}
		}

		#endregion

		#region Reset/Move Methods
		/// <summary>
		/// Sets the current search mode and resets text conversions.
		/// </summary>
		/// <returns>
		/// If successful, returns active view which will be the first section ready to search/edit.
		/// If failure, returns null.
		/// </returns>
		public SerialDocumentView ResetAndGetActiveView(SerialDocumentSearchMode mode, ISerialDocumentSearcher editor, DocumentPosition startingPosition)
		{
			// The mode is stored even when the reset below fails.
			mMode = mode;

			SectionEditorPane pane = mContext.ContentPaneManager.ActivePane as SectionEditorPane;
			// Needs a section editor as the active pane and an open project; otherwise it returns
			// null and leaves the previous views untouched.
			if ((pane != null) && (pane.Section != null) && (mContext.Project != null))
			{
				if (this.resetViewList(mode, pane.Section, editor, startingPosition))
				{
					if ((mViewList != null) && (mViewList.Length > 0) && (mCurrentView != null))
					{
						return mCurrentView;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Resets view list for this search operation.
		/// </summary>
		/// <param name="mode">Search mode.</param>
		/// <param name="startingSection">Section where search starting (if method succeeds, this becomes the initial pane).</param>
		/// <param name="startingPosition">
		/// Starting position, or null to indicate using the current position (set by the editor parameter).
		/// </param>
		/// <returns>True if successful, false otherwise.</returns>
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		private bool resetViewList(SerialDocumentSearchMode mode, Section startingSection, ISerialDocumentSearcher editor, DocumentPosition startingPosition)
		{
			SerialDocumentView[] newList;
			SerialDocumentView newStartingView;
			// Current-section mode searches only the section that has the active pane.
			if (mode == SerialDocumentSearchMode.CurrentSection)
			{
				// Single view only
				newStartingView = new SerialDocumentView(mContext, startingSection);
				newList = new SerialDocumentView[] { newStartingView };
			}
			else
			{
				// Multipl views, based on number of sections
				List<SerialDocumentView> list = new List<SerialDocumentView>(mContext.Project.Sections.Count);
				// Pre-order walk: each section comes before its subsections. For example, root A
				// with child A1, then root B, gives A, A1, B.
				this.addSectionsRecursive(list, mContext.Project.RootSubsections);
				if (list.Count > 0)
				{
					newList = list.ToArray();
					newStartingView = null;
					foreach (SerialDocumentView sectionView in newList)
					{
						// There is no break, so if several views share the IdPair the last one
						// wins.
						if (sectionView.IdPair == startingSection.IdPair)
						{
							newStartingView = sectionView;
						}
					}
					if (newStartingView == null)
					{
						// The active section isn't in the tree, so the search starts at the first
						// section.
						newStartingView = list[0];
					}
				}
				else
				{
					return false;
				}
			}

			// Old views are disposed only after the new list is built, so an empty project returns
			// false with the previous list still in place.
			if (mViewList != null)
			{
				foreach (SerialDocumentView sectionView in mViewList)
				{
					sectionView.TextChanged -= this.view_TextChanged;
					sectionView.Dispose();
				}
			}
			mViewList = newList;
			foreach (SerialDocumentView sectionView in mViewList)
			{
				// Every new view reports edits, so stored positions stay valid.
				sectionView.TextChanged += this.view_TextChanged;
			}

			mStartingView = newStartingView;
			if (startingPosition == null)
			{
				// With no explicit start, the searcher picks one from the starting view's cursor
				// position.
				mStartingPosition = editor.GetStartingPosition(mStartingView, mStartingView.CursorPosition);
			}
			else
			{
				mStartingPosition = startingPosition;
			}
			mCurrentView = mStartingView;
			// The current position starts equal to the starting position; TextChanged then adjusts
			// each one separately.
			mCurrentPosition = mStartingPosition;
			return true;
		}

		/// <summary>
		/// Moves from the current view to the back or forwards view.
		/// </summary>
		/// <param name="editor">Serial document editor for this search operation.</param>
		/// <param name="direction">Direction to search.</param>
		/// <returns>
		/// Result of moving to next document.
		/// If failure in searching, nothing happens and failed is returned (i.e. manager awaits reset).
		/// </returns>
		public MoveToNextSerialDocumentResult MoveToNextDocument(ISerialDocumentSearcher editor, SerialDocumentSearchDirection direction)
		{
			// Nothing has been reset yet, so there is nothing to move through.
			if (mViewList == null)
			{
				return MoveToNextSerialDocumentResult.Failed;
			}

			List<Section> list = new List<Section>(mContext.Project.Sections.Count);
			if (mMode == SerialDocumentSearchMode.CurrentSection)
			{
				Section section;
				// In current-section mode the single section must still exist. If it was deleted
				// the list stays empty, which counts as a change and returns Failed.
				if ((mViewList.Length == 1) && (mContext.Project.Sections.TryGetById(mViewList[0].IdPair.Value, out section)))
				{
					list.Add(section);
				}
			}
			else
			{
				this.addSectionsRecursive(list, mContext.Project.RootSubsections);
			}

			// The list counts as changed if its length differs or any IdPair differs at the same
			// index. Both walks use the same order, so the indices line up.
			bool reset = (list.Count != mViewList.Length);
			if (!reset)
			{
				for (int i = 0; i < mViewList.Length; i++)
				{
					if (list[i].IdPair != mViewList[i].IdPair)
					{
						reset = true;
						break;
					}
				}
			}
			if (reset)
			{
				if (list.Count > 0)
				{
					Section startingSection = null;
					// The current section stays the anchor if it still exists; otherwise the first
					// section is used.
					if ((mCurrentView == null) || (!mContext.Project.Sections.TryGetById(mCurrentView.IdPair.Value, out startingSection)))
					{
						startingSection = list[0];
					}

					// A null position makes the searcher recompute the start from the cursor. The
					// reset makes the starting view current, and the code below still steps one
					// view further.
					if (!this.resetViewList(mMode, startingSection, editor, null))
					{
						// Failed to reset
						return MoveToNextSerialDocumentResult.Failed;
					}
				}
				else
				{
					// List is empty, failed
					return MoveToNextSerialDocumentResult.Failed;
				}
			}

			// Find current index
			int currentViewIndex = -1;
			// Looks up the current view by reference in the (possibly rebuilt) list.
			for (int i = 0; i < mViewList.Length; i++)
			{
				if (mViewList[i] == mCurrentView)
				{
					currentViewIndex = i;
					break;
				}
			}

			// Go to next document
			int newViewIndex;
			if (direction == SerialDocumentSearchDirection.Down)
			{
				// Wraps around. For example, with 3 views, moving forwards from index 2 gives
				// (2+1)%3 = 0, and moving backwards from index 0 gives (3+0-1)%3 = 2.
				newViewIndex = (currentViewIndex + 1) % mViewList.Length;
			}
			else
			{
				newViewIndex = (mViewList.Length + currentViewIndex - 1) % mViewList.Length;
			}
			mCurrentView = mViewList[newViewIndex];

			// Set initial editing position to new view
			if (direction == SerialDocumentSearchDirection.Down)
			{
				// A forward search enters a view at its start and a backward search at its end.
				// Both reads create and load an editor if none exists.
				mCurrentPosition = mCurrentView.StartPosition;
			}
			else
			{
				mCurrentPosition = mCurrentView.EndPosition;
			}

			if (reset)
			{
				// Reset tells the caller the moves happened on a rebuilt list, with fresh starting
				// data.
				return MoveToNextSerialDocumentResult.Reset;
			}
			return MoveToNextSerialDocumentResult.Succeeded;
		}

		/// <summary>
		/// Updates the current editing position.
		/// </summary>
		/// <param name="newPosition">New document position.</param>
		/// <remarks>
		/// This method must be called everytime search/edit results are processed, so that current view's position
		/// is updated.
		/// </remarks>
		public void UpdateCurrentPosition(DocumentPosition newPosition)
		{
			// Needed so that later TextChanged adjustments and clamping work on the latest
			// position.
			mCurrentPosition = newPosition;
		}
		#endregion

		#region Serial Document Methods
		/// <summary>
		/// Called every time any of the views in the list changes text.
		/// </summary>
		/// <remarks>
		/// In such an event, adjust all view positions (if necessary).
		/// </remarks>
		private void view_TextChanged(object sender, SerialDocumentTextChangedEventArgs e)
		{
			// The starting and current positions are each adjusted only when the edited view is
			// the view that position belongs to.
			updateViewData(sender as SerialDocumentView, mStartingView, e, ref mStartingPosition);
			updateViewData(sender as SerialDocumentView, mCurrentView, e, ref mCurrentPosition);
		}

		/// <summary>
		/// Changes only a position that lies after the edit start in the same view, and leaves it
		/// alone when the old and new lengths are equal.
		/// </summary>
		private static void updateViewData(SerialDocumentView view, SerialDocumentView referenceView, SerialDocumentTextChangedEventArgs eventArgs, ref DocumentPosition startingPosition)
		{
			// Update view's starting position, if View is the same as reference view, and text being inserted falls before it entirely
			if ((view == referenceView) &&
				(eventArgs.StartPosition < startingPosition))
			{
				int lengthDifference = eventArgs.NewLength - eventArgs.OldLength;
				if ((lengthDifference > 0) &&
					(eventArgs.StartPosition.ToInt() + eventArgs.OldLength <= startingPosition.ToInt()))
				{
					// Insertion case: if the replaced range ends at or before the position, the
					// position moves by the growth. For example, position 50 with old length 2 and
					// new length 5 at 10 gives a difference of 3, and since 10+2 ≤ 50 the position
					// becomes 53.
					startingPosition = view.GetRichEditControl().Document.CreatePosition(startingPosition.ToInt() + lengthDifference);
				}
				else if (lengthDifference < 0)
				{
					// Part or all of text removed occurred before source position, adjust
					int charactersRemoved = Math.Max(0, eventArgs.StartPosition.ToInt() + eventArgs.OldLength - startingPosition.ToInt());
					lengthDifference += charactersRemoved;
					startingPosition = view.GetRichEditControl().Document.CreatePosition(startingPosition.ToInt() + lengthDifference);
				}
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets initial search view.
		/// </summary>
		public SerialDocumentView StartingView
		{
			get
			{
				return mStartingView;
			}
		}

		/// <summary>
		/// Gets initial search position.
		/// </summary>
		public DocumentPosition StartingPosition
		{
			get
			{
				if (mStartingView != null)
				{
					// GetRichEditControl throws InvalidOperationException if the starting view has
					// been closed.
					DocumentRange range = mStartingView.GetRichEditControl().Document.Range;
					if (mStartingPosition < range.Start)
					{
						// Clamps, because stored positions can fall outside the document after
						// edits. For example, 120 in a range ending at 100 returns 100.
						return range.Start;
					}
					else if (mStartingPosition > range.End)
					{
						return range.End;
					}
					return mStartingPosition;
				}
				return null;
			}
		}

		/// <summary>
		/// Gets current flow view.
		/// </summary>
		public SerialDocumentView CurrentView
		{
			get
			{
				return mCurrentView;
			}
		}

		/// <summary>
		/// Gets starting position in current view.
		/// </summary>
		/// <remarks>
		/// This property is to help text searching, to know where the starting position is in the current player.
		/// </remarks>
		public DocumentPosition CurrentViewStartPosition
		{
			get
			{
				if (mCurrentView == null)
				{
					return null;
				}
				// Reading StartPosition creates and loads the editor if the view had none.
				return mCurrentView.StartPosition;
			}
		}

		/// <summary>
		/// Gets end position in current view.
		/// </summary>
		/// <remarks>
		/// This property is to help text searching, to know where the ending position is in the current player.
		/// </remarks>
		public DocumentPosition CurrentViewEndPosition
		{
			get
			{
				if (mCurrentView == null)
				{
					return null;
				}
				return mCurrentView.EndPosition;
			}
		}

		/// <summary>
		/// Gets current flow position.
		/// </summary>
		public DocumentPosition CurrentPosition
		{
			get
			{
				if (mCurrentView != null)
				{
					// Clamped the same way as StartingPosition, and throws in the same way if the
					// current view is closed.
					DocumentRange range = mCurrentView.GetRichEditControl().Document.Range;
					if (mCurrentPosition < range.Start)
					{
						return range.Start;
					}
					else if (mCurrentPosition > range.End)
					{
						return range.End;
					}
					return mCurrentPosition;
				}
				return null;
			}
		}
		#endregion

		#region Private Methods
		private void addSectionsRecursive(List<SerialDocumentView> list, ReferenceTargetCollection<Section, Section> sections)
		{
			foreach (Section section in sections)
			{
				// A view is created for every section, but constructing one only links to an
				// already open pane and loads no body.
				list.Add(new SerialDocumentView(mContext, section));
				this.addSectionsRecursive(list, section.Subsections);
			}
		}

		private void addSectionsRecursive(List<Section> list, ReferenceTargetCollection<Section, Section> sections)
		{
			foreach (Section section in sections)
			{
				// Same walk order as the view overload, so MoveToNextDocument can compare the two
				// lists index by index.
				list.Add(section);
				this.addSectionsRecursive(list, section.Subsections);
			}
		}
		#endregion
	}
}
