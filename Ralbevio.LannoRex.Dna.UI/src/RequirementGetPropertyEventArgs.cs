/*
 * Event data for getting a requirement value: handlers may fill in Value and set IsHandled so that
 * the caller uses the supplied value.
 */
namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Defines event data for events that deal with get operations on requirement attributes.
	/// </summary>
	/// <remarks>
	/// Use this when you want to allow some caller to supply the property value.
	/// </remarks>
	internal class RequirementGetPropertyEventArgs : System.EventArgs
	{
		private IRequirementInfo mRequirement;
		private object mValue;
		private bool mIsHandled;

		public RequirementGetPropertyEventArgs( IRequirementInfo requirement )
			: this( requirement, null )
		{ }
		public RequirementGetPropertyEventArgs( IRequirementInfo requirement, object value )
		{
			this.mRequirement = requirement;
			this.mValue = value;
		}
		public IRequirementInfo Requirement { get { return mRequirement; } }
		/// <summary>
		/// Settable so that a handler can supply the value, which starts as null or as the value
		/// passed in.
		/// </summary>
		public object Value { get { return mValue; } set { mValue = value; } }
		public bool IsHandled { get { return mIsHandled; } set { mIsHandled = value; } }
	}
}
