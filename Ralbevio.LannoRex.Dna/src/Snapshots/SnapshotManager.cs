/*
 * Tracks, for each project, the reverse changes needed to rebuild each saved snapshot, and
 * rebuilds snapshots on request. Before an action runs or is undone, its effects become captures
 * in the latest snapshot's set, keyed by CaptureId. The first capture per key holds the oldest
 * state; later ones only cancel it or fill in missing restoration data. If the action then fails,
 * the adjustments recorded in between are rolled back. Removing a snapshot folds its captures into
 * the one before it and keeps enough to reverse that if the snapshot is added back. Rebuilding
 * replays a snapshot's captures, then every later snapshot's, onto a scratch set handed to a
 * Reconstructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralbevio.LannoRex.Dna.Serialization;
using Ralbevio.LannoRex.Dna.Documents;
using System.Diagnostics.CodeAnalysis;

namespace Ralbevio.LannoRex.Dna.Snapshots
{
	/// <summary>
	/// Reads and mutates the Captures dictionaries of the project's snapshots, and calls
	/// NotifyRecordableChange on the project whenever a recordable capture enters, leaves or
	/// changes in a live set.
	/// </summary>
	internal class SnapshotManager
	{
		#region Fields

		/// <summary>
		/// Held weakly so the manager does not keep the project alive; Project returns null once
		/// the project has been collected, and handleActionPerformed checks for that.
		/// </summary>
		private WeakReference mProject;

		//Current snapshot takes care of all of the active tracking of the most recent snapshot.
		private Snapshot mCurrentSnapshot;

		//This is to store the snapshot merge information.
		private List<SnapshotMergeInfo> mSnapshotMergeInfos;

		//This is to store the capture adjustment information while an action is being performed.
		private List<CaptureAdjustmentInfo> mCurrentActionAdjustments;

		#endregion //Fields

		#region Constructor

		//Creates a manager to manage snapshotting for the given project.
		public SnapshotManager( Project project )
		{
			mProject = new WeakReference( project );

			//Connect to the action controller's events for managing snapshots.
			ActionController controller = ActionController.GetProjectController( project );
			// ActionExecuting and ActionUndoing fire before the project changes, so restoration
			// data read there reflects the state being left; the matching completion events close
			// or roll back that work. From here on, the controller's events hold references to
			// this manager.
			controller.ActionExecuting += controller_ActionExecuting;
			controller.ActionUndoing += controller_ActionUndoing;
			controller.ActionExecuted += controller_ActionExecuted;
			controller.ActionUndone += controller_ActionUndone;

			//The snapshot merge info list needs to be able to go back quite a bit.
			//Once more than a couple of snapshots have been removed something will
			//need to be next in chain for those.
			mSnapshotMergeInfos = new List<SnapshotMergeInfo>();
		}

		#endregion //Constructor

		#region Properties

		private Project Project
		{
			get
			{
				return (Project)mProject.Target;
			}
		}

		#endregion //Properties

		#region Methods

		#region Internal Methods

		/// <summary>
		/// Only a snapshot whose id was folded away by ProcessRemovedSnapshot has a merge record.
		/// For it, the first matching record is reversed and dropped, so the preceding snapshot gets
		/// its own captures back; any other snapshot is left untouched.
		/// </summary>
		internal void ProcessAddedSnapshot( Snapshot snapshot )
		{
			foreach( SnapshotMergeInfo info in mSnapshotMergeInfos )
			{
				if( info.MergedSnapshotId == snapshot.Id )
				{
					unmergeSnapshots( info );
					mSnapshotMergeInfos.Remove( info );
					break;
				}
			}
		}

		/// <summary>
		/// Folds the removed snapshot into the nearest earlier one, found by scanning from the end
		/// for the first snapshot with a smaller id. With ids 1 and 4 left after removing 3, the
		/// scan passes 4 and merges into 1. If no earlier snapshot exists, the captures are
		/// dropped, but a merge record with base id 0 is still kept for ProcessAddedSnapshot.
		/// </summary>
		internal void ProcessRemovedSnapshot( Snapshot snapshot )
		{
			Project project = this.Project;
			SnapshotMergeInfo mergeInfo = null;

			if( project.Snapshots.Count > 0 )
			{
				//If there is at least one snapshot then get the last one.
				for( int i = project.Snapshots.Count - 1; i >= 0; i-- )
				{
					if( project.Snapshots[i].Id < snapshot.Id )
					{
						mergeInfo = mergeSnapshots( project.Snapshots[i], snapshot );
						break;
					}
				}
			}

			//If we get here without merge info then no suitable snapshots were found.
			if( mergeInfo == null )
			{
				mergeInfo = mergeSnapshots( null, snapshot );
			}

			mSnapshotMergeInfos.Add( mergeInfo );
		}

		/// <summary>
		/// Replays snapshotToMerge's captures onto the base set the same way later captures are
		/// layered during reconstruction. Keys the base lacks take the merged capture object
		/// itself, opposing add/delete pairs cancel, and a base capture without restoration data
		/// gets the merged capture's data written into it in place. Returns what unmergeSnapshots
		/// needs to reverse this.
		/// </summary>
		private SnapshotMergeInfo mergeSnapshots( Snapshot baseSnapshot, Snapshot snapshotToMerge )
		{
			Project project = this.Project;

			//Store the captures being replaced so they can be restored quickly.
			if( baseSnapshot != null )
			{
				//Copy the set for the base snapshot to be used as a base snapshot for the
				//un-merge later.
				Capture[] originalList = baseSnapshot.Captures.Values.ToArray();

				//Create a list for storing the restored captures.
				var movesUpgradedToFullRestorations = new List< Capture >();

				//Apply each capture of the merged snapshot to the base snapshot's capture set.
				foreach( Capture newCapture in snapshotToMerge.Captures.Values )
				{
					var captureInfo = new CaptureInfo
					{
						CaptureId = newCapture.Id,
						Action = newCapture.Action,
						HasRestorationData = newCapture.RestorationData != null
					};

					//If the capture is a recordable value, notify the project about things going on.
					if(newCapture.IsRecordable)
					{
						// Every recordable capture of the merged snapshot is announced as removed
						// up front; applyCaptureToSet announces it as added again if it lands in
						// the base set, so listeners end up with only the captures that survive.
						project.NotifyRecordableChange( newCapture, RecordableChangeAction.Removed );
					}

					Capture originalCapture;
					// Taken before the apply because the upgrade branch mutates originalCapture in
					// place. It is true when the base capture already had restoration data, so
					// only captures that gain data here count as upgraded.
					var wasMove = baseSnapshot.Captures.TryGetValue( newCapture.Id, out originalCapture ) && originalCapture.RestorationData != null;
					// recordChanges is true because the base snapshot's set stays live. The
					// factory returns the merged snapshot's own capture, so an added key shares
					// that object; in the upgrade branch only its RestorationData is taken.
					applyCaptureToSet( project, captureInfo,
									   baseSnapshot.Captures,
									   ( newInfo, captureWillBeUsed ) => newCapture,
									   true );

					// originalList holds references to the same objects, so restoring it later
					// would not undo this in-place data change. These captures are listed so
					// unmergeSnapshots can clear their data again.
					if( originalCapture != null && !wasMove && originalCapture.RestorationData != null )
					{
						movesUpgradedToFullRestorations.Add( originalCapture );
					}
				}

				return new SnapshotMergeInfo
				{
					BaseSnapshotId = baseSnapshot.Id,
					MergedSnapshotId = snapshotToMerge.Id,
					OriginalList = originalList,
					MovesUpgradedToFullRestorations = movesUpgradedToFullRestorations.ToArray(),
				};
			}

			//If there's no base snapshot just notify a bunch of value removals from the merged snapshot.
			foreach( Capture newCapture in snapshotToMerge.Captures.Values )
			{
				// With no earlier snapshot the merged captures have nowhere to go, so each
				// recordable one is only announced as removed.
				if(newCapture.IsRecordable)
				{
					project.NotifyRecordableChange( newCapture, RecordableChangeAction.Removed );
				}
			}

			// Base id 0 marks this case for unmergeSnapshots, and the empty arrays leave it
			// nothing to restore into a base set.
			return new SnapshotMergeInfo
			{
				BaseSnapshotId = 0,
				MergedSnapshotId = snapshotToMerge.Id,
				OriginalList = new Capture[ 0 ],
				MovesUpgradedToFullRestorations = new Capture[ 0 ],
			};
		}

		/// <summary>
		/// Reverses mergeSnapshots once the merged snapshot exists again. Every recordable capture
		/// now in the base set is announced removed, the set is refilled from OriginalList,
		/// upgraded captures lose their added data, and the merged snapshot's recordable captures
		/// are announced added. For a base id of 0 a new empty dictionary is used as the base set,
		/// and OriginalList is empty, so only the final announcements happen.
		/// </summary>
		private void unmergeSnapshots( SnapshotMergeInfo mergeInfo )
		{
			Snapshot mergedSnapshot = Project.Snapshots.GetById( mergeInfo.MergedSnapshotId );
			Snapshot baseSnapshot;

			IDictionary< CaptureId, Capture > existingCaptures;

			if( mergeInfo.BaseSnapshotId != 0 )
			{
				baseSnapshot = Project.Snapshots.GetById( mergeInfo.BaseSnapshotId );
				existingCaptures = baseSnapshot.Captures;
			}
			else
			{
				baseSnapshot = null;
				existingCaptures = new Dictionary< CaptureId, Capture >();
			}

			Project project = this.Project;

			//Notify recordable deletions for all captures currently in the
			//base snapshot.
			foreach( Capture existingCapture in existingCaptures.Values )
			{
				if( existingCapture.IsRecordable )
				{
					project.NotifyRecordableChange( existingCapture, RecordableChangeAction.Removed );
				}
			}

			//Clean out the snapshot for insertion of the original captures.
			existingCaptures.Clear();

			//Put back all of the original capture data to the lists.
			foreach( Capture capture in mergeInfo.OriginalList )
			{
				// These are the same objects the base held before the merge, so their keys,
				// indexes and data are back as they were, apart from the upgrades handled next.
				baseSnapshot.Captures.Add( capture.Id, capture );

				//Notify recordable insertions for all captures.
				if( capture.IsRecordable )
				{
					project.NotifyRecordableChange( capture, RecordableChangeAction.Added );
				}
			}

			//Put back all of the upgraded moves to just standard moves.
			foreach( Capture upgradedCapture in mergeInfo.MovesUpgradedToFullRestorations )
			{
				//If the restoration data defines a recordable capture notify a removal first
				//to clear any previously assigned values.
				var wasRecordable = upgradedCapture.IsRecordable;

				// Clearing the data returns the capture to its pre-merge state; recordability
				// before and after decides between Changed, Removed and Added.
				upgradedCapture.UpdateRestorationData( null );
				if( wasRecordable )
				{
					if( upgradedCapture.IsRecordable )
					{
						project.NotifyRecordableChange( upgradedCapture, RecordableChangeAction.Changed );
					}
					else
					{
						project.NotifyRecordableChange( upgradedCapture, RecordableChangeAction.Removed );
					}
				}
				else if( upgradedCapture.IsRecordable )
				{
					project.NotifyRecordableChange( upgradedCapture, RecordableChangeAction.Added );
				}
			}

			//Finally notify recordable insertions for all captures in the removed snapshot.
			foreach( Capture capture in mergedSnapshot.Captures.Values )
			{
				// These belong to the re-added snapshot again; they were announced as removed when
				// it was merged, so they are announced as added here.
				if( capture.IsRecordable )
				{
					project.NotifyRecordableChange( capture, RecordableChangeAction.Added );
				}
			}
		}

		/// <summary>
		/// New captures always go into the last snapshot in the project's list. With no snapshots,
		/// mCurrentSnapshot becomes null and handleActionPerforming records nothing until one
		/// exists.
		/// </summary>
		internal void UpdateCurrentSnapshot()
		{
			Project project = this.Project;

			//The current snapshot is the last snapshot of the project, if there is one.
			Snapshot newCurrentSnapshot;
			if( project.Snapshots.Count > 0 )
			{
				newCurrentSnapshot = project.Snapshots[ project.Snapshots.Count - 1 ];
			}
			else
			{
				newCurrentSnapshot = null;
			}

			if( newCurrentSnapshot != mCurrentSnapshot )
			{
				mCurrentSnapshot = newCurrentSnapshot;
			}
		}

		#endregion //Internal Methods

		#region Event Handlers

		private void controller_ActionExecuting( object sender, SystemActionEventArgs e )
		{
			// Runs before the action changes the project, which is when restoration data for the
			// state being left can still be read.
			handleActionPerforming( e.Action, e.Context, false );
		}

		private void controller_ActionUndoing( object sender, SystemActionEventArgs e )
		{
			// Undoing goes through the same path with isUndoing set, so effect types are swapped
			// and their order reversed.
			handleActionPerforming( e.Action, e.Context, true );
		}

		private void controller_ActionUndone( object sender, SystemActionEventArgs e )
		{
			// Both completion events only close the current action: on failure the recorded
			// adjustments are rolled back, otherwise they are dropped.
			handleActionPerformed( e.Error );
		}

		private void controller_ActionExecuted( object sender, SystemActionEventArgs e )
		{
			handleActionPerformed( e.Error );
		}

		#endregion //Event Handlers

		#region Private Methods

		/// <summary>
		/// Turns an action's effects into captures in two passes. First, each effect becomes a
		/// CaptureInfo layered into a scratch dictionary, so effects that cancel within the same
		/// action vanish, and the ordered list keeps only infos whose key survived. Example: Add of
		/// id 5 then Remove of id 5 give a Delete info then an Add info; the Add cancels the
		/// Delete, key 5 leaves the dictionary, and both entries are filtered out. The survivors
		/// are then applied to the live snapshot in effect order.
		/// </summary>
		private void handleActionPerforming( ISystemAction action, ActionContext context, bool isUndoing )
		{
			//If we don't have a current snapshot there is no need to deal with snapshots.
			if( mCurrentSnapshot == null )
			{
				return;
			}

			//Get the effects, and reverse them if this is an undo action.
			List< ActionEffect > effects = new List< ActionEffect >( action.GetEffects( context ) );
			if( effects.Count == 0 )
			{
				//No effects, nothing is going to change, so this would be a pointless snapshot.
				return;
			}
			if( isUndoing )
			{
				// An undo performs the effects in reverse order, so they are replayed that way to
				// keep the first capture per key the oldest state.
				effects.Reverse();
			}

			//Create a List of action captures in the order they are being performed.
			Dictionary< CaptureId, CaptureInfo > outputCaptures = new Dictionary< CaptureId, CaptureInfo >( effects.Count );
			var orderedActionCaptures = new List< CaptureInfo >( effects.Count );
			for( int i = 0; i < effects.Count; ++i )
			{
				ActionEffect effect = effects[i];

				CaptureInfo newCapture = getNewCaptureInfo( effect, isUndoing );

				if( newCapture != null )
				{
					orderedActionCaptures.Add( newCapture );

					applyCaptureToSet( newCapture, outputCaptures );
				}
			}

			//Remove unapplied captures from the ordered list.
			for( int i = orderedActionCaptures.Count - 1; i >= 0; --i )
			{
				if( !outputCaptures.ContainsKey( orderedActionCaptures[i].CaptureId ) )
				{
					orderedActionCaptures.RemoveAt( i );
				}
			}

			// A fresh adjustment list for each action; createAndApplyCaptures fills it, and
			// handleActionPerformed reads and clears it.
			mCurrentActionAdjustments = new List< CaptureAdjustmentInfo >( orderedActionCaptures.Count );
			createAndApplyCaptures( orderedActionCaptures );
		}

		/// <summary>
		/// Rolls back the adjustments made for a failed action, each according to how it was
		/// recorded. A newly added key is removed, an upgraded capture gets its previous
		/// restoration data back, and a capture removed or replaced by cancellation is put back.
		/// The list is cleared in every case, including when no current snapshot existed and it was
		/// never set.
		/// </summary>
		private void handleActionPerformed( Exception error )
		{
			Project project = this.Project;

			//The adjustments are only reverted if the action failed and the project is still available.
			if( error != null && project != null && mCurrentActionAdjustments != null && mCurrentActionAdjustments.Count > 0 )
			{
				foreach( CaptureAdjustmentInfo info in mCurrentActionAdjustments )
				{
					if( info.OldCapture == null )
					{
						//No old capture.  Just need to undo the add.

						//We need the capture so we can get it's recordability.
						Capture capture;
						// The capture is read before removal so its recordability is known; the
						// key was added by createAndApplyCaptures for this action.
						capture = mCurrentSnapshot.Captures[ info.NewCaptureId ];

						//Remove it from the snapshot.
						mCurrentSnapshot.Captures.Remove( info.NewCaptureId );

						//If the capture is a recordable capture notify a removal.
						if( capture.IsRecordable )
						{
							project.NotifyRecordableChange( capture, RecordableChangeAction.Removed );
						}
					}
					else if( info.UpgradedData )
					{
						//Restore the old capture.data
						//It just got updated so we don't need to replace an item in our list.

						//Store the previous recordability state so we know how to notify
						//when we are done.
						var wasRecordable = info.OldCapture.IsRecordable;

						//Update to the new restored data.
						info.OldCapture.UpdateRestorationData( info.OldData );

						//If the capture is a recordable capture notify a changed action
						//unless one or the other recordable states were false, an addition
						//or removal is appropriate.
						if( wasRecordable )
						{
							if( info.OldCapture.IsRecordable )
							{
								project.NotifyRecordableChange( info.OldCapture, RecordableChangeAction.Changed );
							}
							else
							{
								project.NotifyRecordableChange( info.OldCapture, RecordableChangeAction.Removed );
							}
						}
						else if( info.OldCapture.IsRecordable )
						{
							project.NotifyRecordableChange( info.OldCapture, RecordableChangeAction.Added );
						}
					}
					else
					{
						//Old capture exists.  We can just overwrite in the snapshot.
						Capture replacedCapture;
						if( mCurrentSnapshot.Captures.TryGetValue( info.OldCapture.Id, out replacedCapture ) && replacedCapture.IsRecordable )
						{
							project.NotifyRecordableChange( replacedCapture, RecordableChangeAction.Removed );
						}
						mCurrentSnapshot.Captures[ info.OldCapture.Id ] = info.OldCapture;

						//If the capture is a recordable capture notify the addition.
						if( info.OldCapture.IsRecordable )
						{
							project.NotifyRecordableChange( info.OldCapture, RecordableChangeAction.Added );
						}
					}
				}
			}

			mCurrentActionAdjustments = null;
		}

		/// <summary>
		/// Applies capture infos to the live snapshot in order, recording for each change what
		/// handleActionPerformed would need to undo it. Existing restoration data is read before
		/// the apply because the upgrade branch overwrites it in place. Sub-captures are produced
		/// lazily from the project's current state and applied recursively, but only for a capture
		/// that was created or upgraded, so a cancelled or ignored capture brings in no dependents.
		/// </summary>
		private void createAndApplyCaptures( IEnumerable< CaptureInfo > orderedActionCaptures )
		{
			Project project = this.Project;

			//Create the captures in order.
			foreach( CaptureInfo captureInfo in orderedActionCaptures )
			{
				//Get the old restoration data.  Only capture this if we really need to.
				IDnaSerializable oldRestorationData = null;
				Capture existingCapture;
				mCurrentSnapshot.Captures.TryGetValue( captureInfo.CaptureId, out existingCapture );
				if( existingCapture != null )
				{
					oldRestorationData = existingCapture.RestorationData;
				}

				// Non-null means a new capture was added or an existing one took on restoration
				// data; null means the key was cancelled out or nothing changed.
				Capture newCapture = applyCaptureToSet( project, captureInfo, mCurrentSnapshot.Captures, createCaptureFromInfo, true );
				if( newCapture != null )
				{
					//If there is no existing capture then we should record it for deletion on an undo.
					if( existingCapture == null )
					{
						mCurrentActionAdjustments.Add( new CaptureAdjustmentInfo
						{
							NewCaptureId = captureInfo.CaptureId,
						} );
					}
					//If there is an existing capture record its id for un-deletion on an undo.
					//and also note that we updated the data
					else
					{
						// For an existing key only the upgrade branch returns non-null, so the
						// earlier data is all a rollback must put back.
						mCurrentActionAdjustments.Add( new CaptureAdjustmentInfo
						{
							OldCapture = existingCapture,
							UpgradedData = true,
							OldData = oldRestorationData
						} );
					}

					//Apply any sub-captures that are appropriate.
					createAndApplyCaptures( getSubCaptures( captureInfo ) );
				}
				else
				{
					//If this was an add, save this capture.
					Capture currentCapture;
					if( existingCapture != null && ( !mCurrentSnapshot.Captures.TryGetValue( captureInfo.CaptureId, out currentCapture ) || currentCapture != existingCapture ) )
					{
						// The existing capture was removed or replaced by a cancellation; keeping
						// the object lets a rollback put it back under its own key.
						mCurrentActionAdjustments.Add( new CaptureAdjustmentInfo
						{
							OldCapture = existingCapture
						} );
					}
				}
			}
		}

		#region Static Methods

		/// <summary>
		/// Given to captures that are built only to borrow their restoration data, so the project's
		/// own id provider is not advanced for them.
		/// </summary>
		private static readonly SimpleIdProvider ZeroIdProvider = new SimpleIdProvider( 0 );

		/// <summary>
		/// Maps one effect to the capture that would reverse it. An Add effect yields a Delete
		/// capture, and a Remove yields an Add with restoration data, read now while the item still
		/// exists. Moves yield a Change without data; property, document and data changes yield a
		/// Change with data. Related-item effects key on the target plus SecondaryItemId. Effect
		/// types or id-type strings with no mapping return null, and the effect is not captured.
		/// </summary>
		[SuppressMessage( "Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity" )]
		private static CaptureInfo getNewCaptureInfo( ActionEffect effect, bool isUndoing )
		{
			//If it's an undo we need to reverse some things.
			ActionEffectType effectType = effect.EffectType;
			// On undo an add takes the item away and a remove brings it back, so these pairs swap
			// before mapping; the other effect types map the same either way.
			if( isUndoing )
			{
				if( effect.EffectType == ActionEffectType.Add )
				{
					effectType = ActionEffectType.Remove;
				}
				else if( effect.EffectType == ActionEffectType.Remove )
				{
					effectType = ActionEffectType.Add;
				}
				else if( effect.EffectType == ActionEffectType.AddRelatedItem )
				{
					effectType = ActionEffectType.RemoveRelatedItem;
				}
				else if( effect.EffectType == ActionEffectType.RemoveRelatedItem )
				{
					effectType = ActionEffectType.AddRelatedItem;
				}
			}

			//Figure out the target id, first.
			string idType = effect.TargetItemId.IdType;
			CaptureIdType? captureIdType = null;

			//Determine the type of capture operation.
			CaptureAction operation = CaptureAction.Change;
			var restore = false;
			long? sectionId = null;
			switch( effectType )
			{
				case ActionEffectType.Add:
					operation = CaptureAction.Delete;

					switch( idType )
					{
						case "REQ": captureIdType = CaptureIdType.Requirement; break;
						case "SEC": captureIdType = CaptureIdType.SectionData; break;
						case "PRC": captureIdType = CaptureIdType.CustomPropertyDefinition; break;
					}
					break;
				case ActionEffectType.Remove:
					operation = CaptureAction.Add;
					restore = true;

					switch( idType )
					{
						case "REQ": captureIdType = CaptureIdType.Requirement; break;
						case "SEC": captureIdType = CaptureIdType.SectionData; break;
						case "PRC": captureIdType = CaptureIdType.CustomPropertyDefinition; break;
					}
					break;
				case ActionEffectType.Move:
					operation = CaptureAction.Change;

					switch( idType )
					{
						case "REQ": captureIdType = CaptureIdType.Requirement; break;
						case "SEC": captureIdType = CaptureIdType.SectionData; break;
						case "PRC": captureIdType = CaptureIdType.CustomPropertyDefinition; break;
					}
					break;
				case ActionEffectType.ChangeProperties:
					operation = CaptureAction.Change;
					restore = true;

					switch( idType )
					{
						case "REQ": captureIdType = CaptureIdType.Requirement; break;
						case "SEC": captureIdType = CaptureIdType.SectionData; break;
						case "PRC": captureIdType = CaptureIdType.CustomPropertyDefinition; break;
					}
					break;
				case ActionEffectType.ChangeDocument:
					operation = CaptureAction.Change;
					restore = true;

					switch( idType )
					{
						case "SEC": captureIdType = CaptureIdType.SectionBody; break;
					}
					break;
				// ChangeData is only captured for the "REQ" id type; any other leaves
				// captureIdType null and yields no capture.
				case ActionEffectType.ChangeData:
					switch( idType )
					{
						case "REQ":
							captureIdType = CaptureIdType.Requirement;
							operation = CaptureAction.Change;
							restore = true;
							break;
					}
					break;
				case ActionEffectType.AddRelatedItem:
					operation = CaptureAction.Delete;
					// The secondary id becomes the second part of the key, giving one capture per
					// pair of items.
					sectionId = effect.SecondaryItemId.Value;
					
					switch( idType )
					{
						case "SEC": captureIdType = CaptureIdType.SectionDefinedRequirement; break;
					}
					break;
				case ActionEffectType.RemoveRelatedItem:
					operation = CaptureAction.Add;
					sectionId = effect.SecondaryItemId.Value;

					switch( idType )
					{
						case "SEC": captureIdType = CaptureIdType.SectionDefinedRequirement; break;
					}
					break;
				case ActionEffectType.MoveRelatedItem:
					operation = CaptureAction.Change;
					sectionId = effect.SecondaryItemId.Value;

					switch( idType )
					{
						case "SEC": captureIdType = CaptureIdType.SectionDefinedRequirement; break;
					}
					break;
				case ActionEffectType.SetTreePosition:
					switch( idType )
					{
						case "SEC":
							operation = CaptureAction.Change;
							captureIdType = CaptureIdType.SectionPosition;
							restore = true;
							break;
						case "CAT":
							operation = CaptureAction.Change;
							captureIdType = CaptureIdType.CategoryPosition;
							restore = true;
							break;
					}
					break;
			}

			//Now bring it up together.
			if( captureIdType.HasValue )
			{
				// A two-part key is built only for the related-item cases, the ones that set
				// sectionId.
				if( sectionId == null )
				{
					return new CaptureInfo
					{
						CaptureId = new CaptureId( captureIdType.Value, effect.TargetItemId.Value ),
						Action = operation,
						HasRestorationData = restore
					};
				}
				else
				{
					return new CaptureInfo
					{
						CaptureId = new CaptureId( captureIdType.Value, effect.TargetItemId.Value, sectionId.Value ),
						Action = operation,
						HasRestorationData = restore
					};
				}
			}
			else
			{
				return null;
			}
		}


		/// <summary>
		/// Builds a capture from the live project. Delete captures carry only the key. Add and
		/// Change captures also take the item's current index in its collection and, when
		/// HasRestorationData is set, a captured copy of its data. When captureWillBeUsed is false
		/// the capture is only read for its data, so ZeroIdProvider is passed instead of the
		/// project's id provider.
		/// </summary>
		private static Capture createCaptureFromId( Project project, CaptureInfo captureInfo, bool captureWillBeUsed )
		{
			IIdentifierProvider idMaker;
			if( captureWillBeUsed )
			{
				idMaker = project.IdProvider;
			}
			else
			{
				idMaker = ZeroIdProvider;
			}

			if( captureInfo.Action == CaptureAction.Delete )
			{
				return new DeleteCapture( captureInfo.CaptureId, idMaker );
			}
			else
			{
				IDnaSerializable restoreData = null;
				var globalIndex = 0;

				//Try to get the global index.
				switch( captureInfo.CaptureId.CaptureIdType )
				{
					case CaptureIdType.Requirement:
						globalIndex = project.Requirements.IndexOfId( captureInfo.CaptureId.Id );
						if( captureInfo.HasRestorationData )
						{
							restoreData = new CapturedRequirement( project.Requirements.GetById( captureInfo.CaptureId.Id ) );
						}
						break;
					case CaptureIdType.SectionData:
						globalIndex = project.Sections.IndexOfId( captureInfo.CaptureId.Id );
						if( captureInfo.HasRestorationData )
						{
							restoreData = new CapturedSectionData( project.Sections.GetById( captureInfo.CaptureId.Id ) );
						}
						break;
					case CaptureIdType.SectionBody:
						globalIndex = project.Sections.IndexOfId( captureInfo.CaptureId.Id );
						if( captureInfo.HasRestorationData )
						{
							restoreData = new CapturedSectionBody( project.Sections.GetById( captureInfo.CaptureId.Id ) );
						}
						break;
					case CaptureIdType.CustomPropertyDefinition:
						globalIndex = project.CustomPropertyDefinitions.IndexOfId( captureInfo.CaptureId.Id );
						if( captureInfo.HasRestorationData )
						{
							restoreData = new CapturedCustomPropertyDefinition( project.CustomPropertyDefinitions.GetById( captureInfo.CaptureId.Id ) );
						}
						break;
					case CaptureIdType.SectionDefinedRequirement:
						// The index is the requirement's position in the section's
						// DefinedRequirements, with Id naming the section and Id2 the requirement.
						globalIndex = project.Sections.GetById( captureInfo.CaptureId.Id ).DefinedRequirements.IndexOf( project.Requirements.GetById( captureInfo.CaptureId.Id2 ) );
						break;
					case CaptureIdType.SectionPosition:
						Section section;
						project.Sections.TryGetById( captureInfo.CaptureId.Id, out section );

						//Note that it's possible that the section could be 'missing', in which case
						//the project manages the position.
						if( section != null )
						{
							// The index is the section's place among its parent's subsections, and
							// the data records the parent id; together they place it back in the
							// tree.
							globalIndex = section.ParentSectionInternal.Subsections.IndexOf( section );
							if( captureInfo.HasRestorationData )
							{
								restoreData = new CapturedParentId( section.ParentSectionInternal.Id );
							}
						}
						break;
					case CaptureIdType.CategoryPosition:
						Category category;
						project.Categories.TryGetById( captureInfo.CaptureId.Id, out category );

						//Note that it's possible that the category could be 'missing', in which case
						//the project manages the position.
						if( category != null )
						{
							globalIndex = category.ParentCategoryInternal.Subcategories.IndexOf( category );
							if( captureInfo.HasRestorationData )
							{
								restoreData = new CapturedParentId( category.ParentCategoryInternal.Id );
							}
						}
						break;
				}

				if( captureInfo.Action == CaptureAction.Add )
				{
					return new AddCapture( captureInfo.CaptureId, idMaker, globalIndex, restoreData );
				}
				else
				{
					return new ChangeCapture( captureInfo.CaptureId, idMaker, globalIndex, restoreData );
				}
			}
		}

		/// <summary>
		/// Layers one capture onto a set where the first capture per key is kept. Delete then Add
		/// removes the key. Add then Delete removes a one-part key, but turns a two-part key into a
		/// Change without data that keeps the old GlobalIndex and RestorationIndex. A later capture
		/// with data fills in an existing one that has none, in place; anything else leaves the set
		/// unchanged. Returns the added capture or the upgrade's data source, else null.
		/// </summary>
		private static Capture applyCaptureToSet( Project project, CaptureInfo captureInfo, IDictionary< CaptureId, Capture > captureSet, Func< CaptureInfo, bool, Capture > createCapture, bool recordChanges )
		{
			Capture existingCapture;
			if( captureSet.TryGetValue( captureInfo.CaptureId, out existingCapture ) )
			{
				var existing = existingCapture.Action;
				var updating = captureInfo.Action;
				if( existing == CaptureAction.Delete )
				{
					if( updating == CaptureAction.Add )
					{
						//A delete followed by an add cancels out, so remove the capture from the set.
						captureSet.Remove( captureInfo.CaptureId );

						//If the capture is a recordable capture notify a removal.
						if( recordChanges && existingCapture.IsRecordable )
						{
							project.NotifyRecordableChange( existingCapture, RecordableChangeAction.Removed );
						}
					}
				}
				else if( updating == CaptureAction.Delete )
				{
					if( existing == CaptureAction.Add )
					{
						if( existingCapture.Id.IdType2 != null )
						{
							//If this is a sub-capture the add and delete actions cancel so
							//should just be a change capture.
							var newCapture = new ChangeCapture( existingCapture.Id, new SimpleIdProvider( existingCapture.GlobalIndex ), existingCapture.RestorationIndex, null );
							// SimpleIdProvider returns the old GlobalIndex on every call, so the
							// replacement carries that value rather than a new id from the
							// project.
							captureSet[ existingCapture.Id ] = newCapture;

							//Notify a recordable change for the final capture, but remove old one.
							if( recordChanges )
							{
								if(newCapture.IsRecordable)
								{
									project.NotifyRecordableChange( newCapture, RecordableChangeAction.Added );
								}
								if( existingCapture.IsRecordable )
								{
									project.NotifyRecordableChange( existingCapture, RecordableChangeAction.Removed );
								}
							}
						}
						else
						{
							//If this was a top level add capture then remove the item from the set when it's deleted.
							captureSet.Remove( captureInfo.CaptureId );

							//If the capture is a recordable capture notify a removal.
							if( recordChanges && existingCapture.IsRecordable )
							{
								project.NotifyRecordableChange( existingCapture, RecordableChangeAction.Removed );
							}
						}
					}
				}
				else if( captureInfo.HasRestorationData && existingCapture.RestorationData == null )
				{
					//No longer adding the capture, but instead just updating the restoration data.
					//This is so the items IDs remain the same as they were before a merge.
					var wasRecordable = existingCapture.IsRecordable;

					// Built with captureWillBeUsed false only to borrow its RestorationData; this
					// object is returned but never put in the set.
					Capture newCapture = createCapture( captureInfo, false );
					existingCapture.UpdateRestorationData( newCapture.RestorationData );

					// Only a capture that is recordable after the update is announced: Changed if
					// it already was, Added if the new data made it so.
					if( recordChanges && existingCapture.IsRecordable )
					{
						//A changed notification is sufficient unless the recordability changed, change that to add or remove.
						if( wasRecordable )
						{
							project.NotifyRecordableChange( existingCapture, RecordableChangeAction.Changed );
						}
						else
						{
							project.NotifyRecordableChange( existingCapture, RecordableChangeAction.Added );
						}
					}
					
					return newCapture;
				}
			}
			else
			{
				// captureWillBeUsed is true here, so a factory that builds from the project draws
				// a new id from the project's provider.
				Capture newCapture = createCapture( captureInfo, true );
				captureSet.Add( captureInfo.CaptureId, newCapture );

				if( recordChanges && newCapture.IsRecordable )
				{
					project.NotifyRecordableChange( newCapture, RecordableChangeAction.Added );
				}

				return newCapture;
			}

			return null;
		}

		/// <summary>
		/// Same layering rules as the Capture overload, applied to plain infos so
		/// handleActionPerforming can cancel effects within one action before any capture is built
		/// or any notification raised. In the upgrade case only the stored info's flag is set.
		/// </summary>
		private static CaptureInfo applyCaptureToSet( CaptureInfo captureInfo, IDictionary< CaptureId, CaptureInfo > captureSet )
		{
			CaptureInfo existingInfo;
			if( captureSet.TryGetValue( captureInfo.CaptureId, out existingInfo ) )
			{
				var existing = existingInfo.Action;
				var updating = captureInfo.Action;
				if( existing == CaptureAction.Delete )
				{
					if( updating == CaptureAction.Add )
					{
						//A delete followed by an add cancels out, so remove the capture from the set.
						captureSet.Remove( captureInfo.CaptureId );
					}
				}
				else if( updating == CaptureAction.Delete )
				{
					if( existing == CaptureAction.Add )
					{
						if( existingInfo.CaptureId.IdType2 != null )
						{
							//If this is a sub-capture the add and delete actions cancel so
							//should just be a change capture.
							captureSet[ existingInfo.CaptureId ] = new CaptureInfo
							{
								CaptureId = existingInfo.CaptureId,
								Action = CaptureAction.Change,
								HasRestorationData = false
							};
						}
						else
						{
							//If this was a top level add capture then remove the item from the set when it's deleted.
							captureSet.Remove( captureInfo.CaptureId );
						}
					}
				}
				else if( captureInfo.HasRestorationData && !existingInfo.HasRestorationData )
				{
					existingInfo.HasRestorationData |= captureInfo.HasRestorationData;

					return existingInfo;
				}
			}
			else
			{
				captureSet.Add( captureInfo.CaptureId, captureInfo );

				return captureInfo;
			}

			return null;
		}

		/// <summary>
		/// Supplies this manager's Project to createCaptureFromId and serves as the factory for
		/// live captures.
		/// </summary>
		private Capture createCaptureFromInfo( CaptureInfo captureInfo, bool captureWillBeUsed )
		{
			return createCaptureFromId( Project, captureInfo, captureWillBeUsed );
		}

		/// <summary>
		/// Rebuilds the whole specification as it was at the snapshot by replaying the final
		/// capture set, passing null for the section id.
		/// </summary>
		public static ISpecification GenerateSnapshotSpecification( Snapshot snapshot )
		{
			var captureSet = getFinalCaptureSet( snapshot );

			var reconstructor = new Reconstructor( snapshot.Project, null );
			reconstructor.ApplyCaptures( captureSet, null );

			return new SnapshotSpecification( reconstructor, snapshot );
		}

		/// <summary>
		/// Same replay as GenerateSnapshotSpecification, wrapped as project-level information
		/// instead.
		/// </summary>
		public static SnapshotProjectInfo GenerateProjectInfo( Snapshot snapshot )
		{
			var captureSet = getFinalCaptureSet( snapshot );

			var reconstructor = new Reconstructor( snapshot.Project, null );
			reconstructor.ApplyCaptures( captureSet, null );

			return new SnapshotProjectInfo( snapshot, reconstructor );
		}

		/// <summary>
		/// Replays with the section id given to the Reconstructor and reports whether that
		/// section's data is present in the rebuilt version.
		/// </summary>
		public static bool CheckSnapshotHasSection( Snapshot snapshot, long sectionId )
		{
			var captureSet = getFinalCaptureSet( snapshot );

			var reconstructor = new Reconstructor( snapshot.Project, sectionId );
			reconstructor.ApplyCaptures( captureSet, sectionId );

			return reconstructor.SectionDatas.ContainsId( sectionId );
		}

		/// <summary>
		/// Returns the section's document as of the snapshot when both its data and its body
		/// survive the replay; otherwise returns an EmptySectionDocument.
		/// </summary>
		public static IDocumentSource GetSectionBody( Snapshot snapshot, long sectionId )
		{
			var captureSet = getFinalCaptureSet( snapshot );

			var reconstructor = new Reconstructor( snapshot.Project, sectionId );
			reconstructor.ApplyCaptures( captureSet, sectionId );

			IdentifiedData< CapturedSectionData > data;
			IdentifiedData< CapturedSectionBody > body;
			if( reconstructor.SectionDatas.TryGetById( sectionId, out data ) && reconstructor.SectionBodies.TryGetById( sectionId, out body ) )
			{
				return new RestoredSectionDocument( snapshot, data, body.Data, reconstructor.GetSectionBodySourceCapture( sectionId ) );
			}
			else
			{
				return new EmptySectionDocument( sectionId );
			}
		}

		/// <summary>
		/// Collects the captures that rebuild the snapshot from the current project: its own
		/// captures first, then those of every later snapshot in list order. For each key the
		/// earliest capture wins, and later ones only cancel it or fill in missing data. Example:
		/// the snapshot holds a Change for requirement 7 without data and a later snapshot a Change
		/// with data; the result is one capture with the snapshot's index and the later data.
		/// </summary>
		private static Dictionary< CaptureId, Capture > getFinalCaptureSet( Snapshot snapshot )
		{
			if( snapshot == null )
			{
				throw new ArgumentNullException( "snapshot" );
			}

			var project = snapshot.Project;

			//Create the capture set that will be used.
			var captureSet = new Dictionary< CaptureId, Capture >();

			//Apply all the captures in the original list to create the "real" capture list.
			foreach( Capture capture in snapshot.Captures.Values )
			{
				// Captures without data are wrapped because the upgrade branch writes data into
				// the stored object; the wrapper takes that write, so the snapshot's own capture
				// is left as is. Captures that already have data never reach that branch and are
				// used directly.
				if( capture.RestorationData == null )
				{
					captureSet.Add( capture.Id, new ReconstructionCapture( capture ) );
				}
				else
				{
					captureSet.Add( capture.Id, capture );
				}
			}

			//Apply all captures created after the snapshot to create the "real" capture list.
			for( var i = snapshot.Project.Snapshots.IndexOf( snapshot ) + 1; i < snapshot.Project.Snapshots.Count; ++i )
			{
				foreach( var foundCapture in snapshot.Project.Snapshots[ i ].Captures.Values )
				{
					var captureInfo = new CaptureInfo
					{
						CaptureId = foundCapture.Id,
						Action = foundCapture.Action,
						HasRestorationData = foundCapture.RestorationData != null
					};

					// recordChanges is false because this set is a scratch copy; each later
					// capture is wrapped too, so it can be upgraded or cancelled without touching
					// its snapshot.
					applyCaptureToSet( project, captureInfo, captureSet, ( captureInfo2, captureWillBeUsed ) => new ReconstructionCapture( foundCapture ), false );
				}
			}

			return captureSet;
		}

		#endregion //Static Methods

		#endregion //Private Methods

		#endregion //Methods

		#region Helper Classes

		/// <summary>
		/// A capture's key, action and data flag before it is built, so effects can be layered and
		/// cancelled without reading the project; fields are mutated in place by the upgrade rule.
		/// </summary>
		private class CaptureInfo
		{
			public CaptureId CaptureId;
			public CaptureAction Action;
			public bool HasRestorationData;
		}

		/// <summary>
		/// One rollback step. Only NewCaptureId set means a key was added; OldCapture with
		/// UpgradedData means its data was replaced and OldData holds the earlier value; OldCapture
		/// alone means it was removed from the set.
		/// </summary>
		private class CaptureAdjustmentInfo
		{
			public Capture OldCapture;
			public CaptureId NewCaptureId;
			public IDnaSerializable OldData;
			public bool UpgradedData;
		}

		/// <summary>
		/// Holds the base set's capture objects as they were before the merge, plus those whose
		/// data the merge filled in. A BaseSnapshotId of 0 means there was no base.
		/// </summary>
		private class SnapshotMergeInfo
		{
			public long BaseSnapshotId;
			public long MergedSnapshotId;
			public Capture[] OriginalList;
			public Capture[] MovesUpgradedToFullRestorations;
		}

		/// <summary>
		/// Copy of a capture used only in rebuild sets. Key, action, indexes and data come from the
		/// original, with GlobalIndex carried over through SimpleIdProvider, and its restoration
		/// data can be replaced without changing the original. It can also serve a document when
		/// its data is a CapturedDocument.
		/// </summary>
		private class ReconstructionCapture : Capture, IDocumentProvider
		{
			#region Constructor(s)

			public ReconstructionCapture( Capture originalCapture )
				: base( originalCapture.Id, new SimpleIdProvider( originalCapture.GlobalIndex ) )
			{
				mAction = originalCapture.Action;
				mRestorationIndex = originalCapture.RestorationIndex;
				mRestorationData = originalCapture.RestorationData;
			}

			#endregion //Constructor(s)

			#region Fields

			private readonly CaptureAction mAction;
			private readonly int mRestorationIndex;
			private IDnaSerializable mRestorationData;

			#endregion //Fields

			#region Properties

			public override CaptureAction Action
			{
				get
				{
					return mAction;
				}
			}

			public override int RestorationIndex
			{
				get
				{
					return mRestorationIndex;
				}
			}

			public override IDnaSerializable RestorationData
			{
				get
				{
					return mRestorationData;
				}
			}

			/// <summary>
			/// Keyed by "CPT" and the GlobalIndex; any other kind of data throws
			/// NotSupportedException, as does DocumentData below.
			/// </summary>
			IdPair IDocumentProvider.DocumentId
			{
				get
				{
					var data = RestorationData as CapturedDocument;
					if( data != null )
					{
						return new IdPair( "CPT", GlobalIndex );
					}
					else
					{
						throw new NotSupportedException();
					}
				}
			}

			DocumentData IDocumentProvider.DocumentData
			{
				get
				{
					var data = RestorationData as CapturedDocument;
					if( data != null )
					{
						return data.Content;
					}
					else
					{
						throw new NotSupportedException();
					}
				}
			}

			#endregion //Properties

			#region Methods

			//The capture never actually loads itself into a real
			//object, and never writes to the snapshot storage objects,
			//so attempting to serialize it is not supported.
			protected override void SaveCore( Serialization.IDnaSerializationContext context )
			{
				throw new NotSupportedException();
			}

			protected override void LoadCore( Serialization.IDnaDeserializationContext context )
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Writes only to this copy, so upgrades made during a rebuild land here.
			/// </summary>
			internal override void UpdateRestorationData( IDnaSerializable newData )
			{
				mRestorationData = newData;
			}

			#endregion //Methods
		}

		/// <summary>
		/// Hands back the same id for every request and ignores idType; used to give a capture a
		/// chosen GlobalIndex, or 0 for throwaway ones.
		/// </summary>
		private class SimpleIdProvider : IIdentifierProvider
		{
			#region Fields

			private long mId;

			#endregion //Fields

			#region Constructors

			public SimpleIdProvider( long id )
			{
				mId = id;
			}

			#endregion //Constructors

			#region Methods

			public long NewId( string idType )
			{
				//Just return the simple ID every time.
				return mId;
			}

			#endregion //Methods
		}

		/// <summary>
		/// Section document rebuilt from a snapshot. Title and id come from the reconstructed
		/// section data. Content is rebuilt from the captured body against the snapshot's project
		/// on each GetContent call, and LoadContent passes along the capture the body came from.
		/// </summary>
		private class RestoredSectionDocument : IDocumentSource
		{
			#region Fields

			private Snapshot mSnapshot;
			private IdentifiedData< CapturedSectionData > mSectionData;
			private CapturedSectionBody mSectionBody;
			private Capture mSourceCapture;

			#endregion //Fields

			#region Constructor

			public RestoredSectionDocument( Snapshot snapshot, IdentifiedData< CapturedSectionData > sectionData, CapturedSectionBody sectionBody, Capture sourceCapture )
			{
				mSnapshot = snapshot;
				mSectionData = sectionData;
				mSectionBody = sectionBody;
				mSourceCapture = sourceCapture;
			}

			#endregion //Constructor

			#region Properties

			public IdPair IdPair
			{
				get
				{
					return mSectionData.IdPair;
				}
			}

			public string Title
			{
				get
				{
					return mSectionData.Data.Name;
				}
			}

			public bool IsContentLoaded
			{
				get
				{
					return mSectionBody.IsContentLoaded;
				}
			}

			#endregion //Properties

			#region Methods

			public byte[] GetContent()
			{
				return mSectionBody.Content.ReconstructDocument( mSnapshot.Project );
			}

			public void LoadContent( ProjectStorage storage )
			{
				mSectionBody.LoadContent( storage, mSnapshot, mSourceCapture );
			}

			#endregion //Methods
		}

		/// <summary>
		/// Returned when the section is absent from the rebuilt version: it reports its content as
		/// already loaded and has an empty title; GetContent returns null and LoadContent does
		/// nothing.
		/// </summary>
		private class EmptySectionDocument : IDocumentSource
		{
			#region Fields

			private long mId;

			#endregion //Fields

			#region Constructor

			public EmptySectionDocument( long id )
			{
				mId = id;
			}

			#endregion //Constructor

			#region Properties

			public IdPair IdPair
			{
				get
				{
					return new IdPair( "SEC", mId );
				}
			}

			public string Title
			{
				get
				{
					return string.Empty;
				}
			}

			public bool IsContentLoaded
			{
				get
				{
					return true;
				}
			}

			#endregion //Properties

			#region Methods

			public byte[] GetContent()
			{
				return null;
			}

			public void LoadContent( ProjectStorage storage )
			{
			}

			#endregion //Methods
		}

		#endregion //Helper Classes

		#region Sub-Captures

		/// <summary>
		/// Yields the dependent captures a parent capture needs so a rebuilt item comes back with
		/// its links. It is lazy, so the project is read while createAndApplyCaptures iterates,
		/// before the action has changed anything. An Add of a requirement brings one pair capture
		/// per section defining it. An Add of a section brings its position, body, defined
		/// requirements and subsection positions. A Delete of a section brings a Delete of its body
		/// with data.
		/// </summary>
		private IEnumerable< CaptureInfo > getSubCaptures( CaptureInfo captureInfo )
		{
			Project project = this.Project;
			if( captureInfo.Action == CaptureAction.Add )
			{
				// ReSharper disable PossibleUnintendedReferenceComparison
				if( captureInfo.CaptureId.CaptureIdType == CaptureIdType.Requirement )
				{
					//When a requirement is added to a document we need to add each instance of that requirement to the document, since
					//that is how undos will behave.
					Requirement requirement = project.Requirements.GetById( captureInfo.CaptureId.Id );

					//Look through all of the sections.
					foreach( Section section in project.Sections )
					{
						//If this section defines the newly added requirement...
						if( section.DefinedRequirements.Contains( requirement ) )
						{
							//It's a subcapture so is not passed to be executed in this way.
							yield return new CaptureInfo
							{
								CaptureId = new CaptureId( CaptureIdType.SectionDefinedRequirement, section.Id, requirement.Id ),
								Action = CaptureAction.Add,
								HasRestorationData = false
							};
						}
					}
				}
				else if( captureInfo.CaptureId.CaptureIdType == CaptureIdType.Category )
				{
					// The category's own position and each direct subcategory's position are
					// captured with data, so the parent links can be restored.
					var parent = project.Categories.GetById( captureInfo.CaptureId.Id );
					yield return new CaptureInfo
					{
						CaptureId = new CaptureId( CaptureIdType.CategoryPosition, parent.Id ),
						Action = CaptureAction.Change,
						HasRestorationData = true
					};

					foreach( Category category in parent.Subcategories )
					{
						yield return new CaptureInfo
						{
							CaptureId = new CaptureId( CaptureIdType.CategoryPosition, category.Id ),
							Action = CaptureAction.Change,
							HasRestorationData = true
						};
					}
				}
				else if( captureInfo.CaptureId.CaptureIdType == CaptureIdType.SectionData )
				{
					var parent = project.Sections.GetById( captureInfo.CaptureId.Id );
					yield return new CaptureInfo
					{
						CaptureId = new CaptureId( CaptureIdType.SectionPosition, parent.Id ),
						Action = CaptureAction.Change,
						HasRestorationData = true
					};

					//The section body is captured as well.
					yield return new CaptureInfo
					{
						CaptureId = new CaptureId( CaptureIdType.SectionBody, parent.Id ),
						Action = CaptureAction.Add,
						HasRestorationData = true
					};

					//If the section we added has any defined requirements make sure to create that sub-group
					//capture for all of those requirements
					foreach( Requirement requirement in parent.DefinedRequirements )
					{
						//It's a subcapture so is not passed to be executed in this way.
						yield return new CaptureInfo
						{
							CaptureId = new CaptureId( CaptureIdType.SectionDefinedRequirement, parent.Id, requirement.Id ),
							Action = CaptureAction.Add,
							HasRestorationData = false
						};
					}

					//Also, if it has subsections we need a capture from each of those.
					foreach( Section section in parent.Subsections )
					{
						yield return new CaptureInfo
						{
							CaptureId = new CaptureId( CaptureIdType.SectionPosition, section.Id ),
							Action = CaptureAction.Change,
							HasRestorationData = true
						};
					}
				}
			}
			else if( captureInfo.Action == CaptureAction.Delete && captureInfo.CaptureId.CaptureIdType == CaptureIdType.SectionData )
			{
				//This one's pretty simple.  Just create a capture for the section body since it won't
				//be able to recreate that but needs to for an undo operation.
				yield return new CaptureInfo
				{
					CaptureId = new CaptureId( CaptureIdType.SectionBody, captureInfo.CaptureId.Id ),
					Action = CaptureAction.Delete,
					HasRestorationData = true
				};
			}
			// ReSharper restore PossibleUnintendedReferenceComparison
		}

		#endregion //Sub-Captures
	}
}
