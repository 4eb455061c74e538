/*
 * Stores what an action did to items in a tree or ordered list: an effect type, the ID of the
 * affected item, and an optional second ID for the other end of a move. All three values are set
 * by a constructor and exposed only through read-only properties, so an instance never changes
 * after it is built. The single-target constructor chains to the full one and fills the second ID
 * with a default IdPair, so a caller can't tell that case apart from a default ID passed
 * explicitly.
 */
using System.Diagnostics.CodeAnalysis;

namespace Ralbevio.LannoRex.Dna
{
	/// <summary>Represents an action affecting the identity or position of up to two items inside another item, which
	/// is commonly used for commands that affect some kind of tree structure or ordered list of items.</summary>
	public class ActionEffect
	{
		ActionEffectType mEffectType;
		IdPair mTargetItemId;
		/// <summary>
		/// Holds the default IdPair when the one-ID constructor was used.
		/// </summary>
		IdPair mSecondaryItemId;

		/// <summary>Creates a new instance of ActionEffect that implies an action with a primary target item.</summary>
		/// <param name="effectType">The type of the action that was executed or is about to execute.</param>
		/// <param name="affectedItemId">The ID of the item that was or is about to be changed.</param>
		public ActionEffect(ActionEffectType effectType, IdPair affectedItemId) :
			this(effectType, affectedItemId, new IdPair()) { }

		/// <summary>Creates a new instance of ActionEffect that implies an action with a primary and
		/// secondary target item.</summary>
		/// <param name="effectType">The type of the action that was executed or is about to execute.</param>
		/// <param name="affectedItemId">The ID of the item that was or is about to be changed.</param>
		/// <param name="secondaryItemId">If the item is moved, this is the ID of the source or destination
		/// of the moved item, depending on whether the action caused the item to be moved or half is about
		/// to be moved.</param>
		public ActionEffect(ActionEffectType effectType, IdPair affectedItemId, IdPair secondaryItemId)
		{
			mEffectType = effectType;
			mTargetItemId = affectedItemId;
			mSecondaryItemId = secondaryItemId;
		}

		/// <summary>Gets the type of the action that was executed or is about to execute.</summary>
		public ActionEffectType EffectType
		{
			get { return mEffectType; }
		}

		/// <summary>Gets the ID of the item that was or is about to be changed.</summary>
		public IdPair TargetItemId
		{
			get { return mTargetItemId; }
		}

		/// <summary>Gets the ID of the item that describes the 'before' state of a Move operation.</summary>
		public IdPair SecondaryItemId
		{
			get { return mSecondaryItemId; }
		}
	}
}
