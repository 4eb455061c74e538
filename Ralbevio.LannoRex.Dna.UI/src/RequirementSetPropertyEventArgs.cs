/*
 * Event data for setting a value on a requirement: it carries the target facade and a fixed value,
 * and handlers mark it handled so the caller knows the set was taken care of.
 */
namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Defines event data for events which deal with set operations on requirement attributes
	/// </summary>
	/// <remarks>
	/// Appropriate for events that want to propagate their actions to other requirements.
	/// </remarks>
	internal class RequirementSetPropertyEventArgs : System.EventArgs
	{
		RequirementFacade mRequirementFacade;
		object mValue;
		bool mIsHandled;

		public RequirementSetPropertyEventArgs( RequirementFacade requirementFacade )
			: this( requirementFacade, null ) { }
		public RequirementSetPropertyEventArgs( RequirementFacade requirementFacade, object value )
		{
			mRequirementFacade = requirementFacade;
			mValue = value;
		}
		public RequirementFacade RequirementFacade { get { return mRequirementFacade; } }
		public object Value { get { return mValue; } }
		/// <summary>
		/// Settable, unlike Value, so a handler can report that it acted.
		/// </summary>
		public bool IsHandled { get { return mIsHandled; } set { mIsHandled = value; } }
	}
}
