/*
 * Carries, for a JournalChanged event, the kind of journal change and how many actions it covers,
 * and validates both when it is built.
 */
using System;

namespace Ralbevio.LannoRex.Dna {
	internal class ControllerJournalChangedEventArgs : EventArgs {
		/// <summary>
		/// Initializes a new instance of the <see cref="ControllerJournalChangedEventArgs"/> class.
		/// </summary>
		/// <param name="changeType">The type of change which occured.</param>
		public ControllerJournalChangedEventArgs( ControllerJournalChangeType changeType )
			: this( changeType, 1 ) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ControllerJournalChangedEventArgs"/> class.
		/// </summary>
		/// <param name="changeType">The type of change which occured.</param>
		/// <param name="count">The number of actions being reported as changed.</param>
		/// <exception cref="T:System.ComponentModel.InvalidEnumArgumentException">
		/// <paramref name="changeType"/> is not a valid
		/// <see cref="ControllerJournalChangeType"/> value.
		/// </exception>
		///	<exception cref="T:System.ArgumentOutOfRangeException">
		/// <paramref name="count"/> is less than 1.
		/// </exception>
		public ControllerJournalChangedEventArgs( ControllerJournalChangeType changeType, int count ) {
			// Only raw values 0 through 5 are accepted. The check is done on the integer, so any
			// out-of-range value cast to ControllerJournalChangeType is rejected. The count must
			// be at least 1, and the one-argument constructor supplies exactly 1.
			if( (int)changeType < 0
				|| (int)changeType > 5 ) {
				throw new System.ComponentModel.InvalidEnumArgumentException( "changeType", (int)changeType, typeof( ControllerJournalChangeType ) );
			}
			if( count < 1 ) { throw new ArgumentOutOfRangeException( "count", count, Properties.Resources.ArgumentOutOfRangeException_JournalChangeCountMustBePositive ); }
			mChangeType = changeType;
			mCount = count;
		}

		/// <summary>
		/// Gets the type of journal change which produced the event.
		/// </summary>
		public ControllerJournalChangeType ChangeType {
			get { return mChangeType; }
		}

		/// <summary>
		/// Gets how many actions are affected by the change.
		/// </summary>
		public Int32 Count {
			get { return mCount; }
		}

		// The type of change.
		private ControllerJournalChangeType mChangeType;

		// Number of actions affected.
		private Int32 mCount;
	}
}
