/*
 * Builds undoable property-change actions for online reviews; here only the title. Title captures
 * the review's Id and the new value. The PropertyAction<OnlineReview, string> base then uses
 * GetTarget, GetValue and SetValue on the nested classes to apply and revert the change. The
 * review is looked up by Id each time rather than held as a reference.
 */
using System;
using Ralbevio.LannoRex.Dna.Ors;
using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna.Actions
{
	/// <summary>
	///     Contains invokable objects that perform actions on <see cref="OnlineReview"/>
	///     objects. Each public property is a separate action.
	/// </summary>
	public static class OnlineReviewActions
	{
		#region public methods -----------------------------------------------------------------

		/// <summary>
		///   Gets an action that changes the value of the <see cref="OnlineReview.Title"/>
		///   property.
		/// </summary>
		/// <param name="review">
		///   The <see cref="OnlineReview"/> on which the action will be performed.
		/// </param>
		/// <param name="value">
		///   The new review title to assign.
		/// </param>
		/// <returns>An action that performs the transformation.</returns>
		public static ISystemAction Title(OnlineReview review, string value)
		{
			if (review == null)
				throw new ArgumentNullException("review");

			var action = new TitleAction()
						 {
							 TargetItemId = review.Id,
							 NewValue = value,
						 };

			return action;
		}

		#endregion

		#region private classes -----------------------------------------------------------------

		private abstract class OnlineReviewPropertyAction<TValue> : PropertyAction<OnlineReview, TValue>
		{
			protected override OnlineReview GetTarget(ActionContext context, bool failIfNotFound)
			{
				OnlineReview target;
				// Returns null when no review has TargetItemId; GetValue then reports an empty
				// string and SetValue does nothing.
				if (context.Project.OnlineReviews.TryGetById(TargetItemId, out target) == false)
					return null;
				return target;
			}
		}

		private class TitleAction : OnlineReviewPropertyAction<string>
		{
			public override string Description
			{
				get
				{
					// NewValue is formatted into the localized description with the current
					// culture.
					return string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.OnlineReview_ChangeTitleAction, NewValue);
				}
			}

			protected override string GetValue(OnlineReview target)
			{
				if (target != null)
					return target.Title;
				return string.Empty;
			}

			protected override void SetValue(OnlineReview target, string value)
			{
				if (target != null)
					target.Title = value;
			}

			protected override bool CanMergeCore(ISystemAction actionToMerge)
			{
				return IsSamePropertyAction(actionToMerge);
			}

			protected override void MergeCore(ISystemAction actionToMerge)
			{
				// The cast holds only for actions that CanMergeCore accepted; the merged action's
				// NewValue replaces this one's.
				ReplaceNewValue(((TitleAction)actionToMerge).NewValue);
			}
		}

		#endregion
	}
}
