/*
 * Builds undoable property-change actions for snapshots: one for the name and one for the comment.
 * Each factory records the snapshot's Id and the new value. The PropertyAction<Snapshot, string>
 * base then applies and reverts the change through GetTarget, GetValue and SetValue on the nested
 * classes. Snapshots are looked up by Id in the project's Snapshots collection each time; for a
 * missing one, reads return an empty string and writes do nothing.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna.Actions
{
	/// <summary>
	///     Contains invokable objects that perform actions on <see cref="Snapshot"/> objects.
	///     Each public property is a separate action.
	/// </summary>
	public static class SnapshotActions
	{
		#region public methods -----------------------------------------------------------------

		/// <summary>
		///   Gets an action that changes the value of the <see cref="Snapshot.Name"/>
		///   property.
		/// </summary>
		/// <param name="snapshot">
		///   The <see cref="Snapshot"/> on which the action will be performed.
		/// </param>
		/// <param name="value">
		///   The new name to assign.
		/// </param>
		/// <returns>An action that performs the transformation.</returns>
		[SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
		public static ISystemAction Name(Snapshot snapshot, string value)
		{
			if (snapshot == null)
				throw new ArgumentNullException("snapshot");

			// The snapshot is checked for null only so that its Id can be read; value may be null
			// and is passed through as given.
			var action = new NameAction()
						 {
							 TargetItemId = snapshot.Id,
							 NewValue = value,
						 };

			return action;
		}

		/// <summary>
		///   Gets an action that changes the value of the <see cref="Snapshot.Comment"/>
		///   property.
		/// </summary>
		/// <param name="snapshot">
		///   The <see cref="Snapshot"/> on which the action will be performed.
		/// </param>
		/// <param name="value">
		///   The comment to assign.
		/// </param>
		/// <returns>An action that performs the transformation.</returns>
		[SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
		public static ISystemAction Comment(Snapshot snapshot, string value)
		{
			if (snapshot == null)
				throw new ArgumentNullException("snapshot");

			var action = new CommentAction()
						 {
							 TargetItemId = snapshot.Id,
							 NewValue = value,
						 };

			return action;
		}

		#endregion

		#region private classes -----------------------------------------------------------------

		private abstract class SnapshotPropertyAction<TValue> : PropertyAction<Snapshot, TValue>
		{
			[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
			protected override Snapshot GetTarget(ActionContext context, bool failIfNotFound)
			{
				Snapshot target;
				// An unknown Id yields null; GetValue and SetValue below handle that null.
				if (context.Project.Snapshots.TryGetById(TargetItemId, out target) == false)
					return null;
				return target;
			}
		}

		private class NameAction : SnapshotPropertyAction<string>
		{
			public override string Description
			{
				get
				{
					// NewValue is formatted into the localized description with the current
					// culture, so the new name appears in the text.
					return string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.Snapshot_ChangeNameAction, NewValue);
				}
			}

			protected override string GetValue(Snapshot target)
			{
				if (target != null)
					return target.Name;
				return string.Empty;
			}

			protected override void SetValue(Snapshot target, string value)
			{
				if (target != null)
					target.Name = value;
			}

			protected override bool CanMergeCore(ISystemAction actionToMerge)
			{
				// Merging is limited to IsSamePropertyAction matches, and the cast in MergeCore
				// depends on that.
				return IsSamePropertyAction(actionToMerge);
			}

			protected override void MergeCore(ISystemAction actionToMerge)
			{
				// The merged action's value replaces this one's NewValue.
				ReplaceNewValue(((NameAction)actionToMerge).NewValue);
			}
		}

		private class CommentAction : SnapshotPropertyAction<string>
		{
			public override string Description
			{
				get
				{
					return string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.Snapshot_ChangeCommentAction, NewValue);
				}
			}

			protected override string GetValue(Snapshot target)
			{
				if (target != null)
					return target.Comment;
				return string.Empty;
			}

			protected override void SetValue(Snapshot target, string value)
			{
				if (target != null)
					target.Comment = value;
			}

			protected override bool CanMergeCore(ISystemAction actionToMerge)
			{
				return IsSamePropertyAction(actionToMerge);
			}

			protected override void MergeCore(ISystemAction actionToMerge)
			{
				// Same rule as NameAction: the cast needs CanMergeCore to have accepted
				// actionToMerge first, and only its NewValue is taken over.
				ReplaceNewValue(((CommentAction)actionToMerge).NewValue);
			}
		}

		#endregion
	}
}
