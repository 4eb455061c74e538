/*
 * Pairs a piece of original text with the value it maps to, plus a case-sensitivity flag, and
 * reports a change to any of them through property notifications.
 */
using System;

namespace Ralbevio.LannoRex.Dna.UI.Importing
{
	public class ValueMapping : NotifyPropertyChanged
	{
		private bool mIsCaseSensitive;
		private string mOriginalData;
		private object mMappedValue;

		public ValueMapping()
		{
		}

		public bool IsCaseSensitive
		{
			get { return mIsCaseSensitive; }
			set
			{
				if (mIsCaseSensitive != value)
				{
					mIsCaseSensitive = value;
					OnPropertyChanged("IsCaseSensitive");
				}
			}
		}

		public string OriginalData
		{
			get { return mOriginalData; }
			set
			{
				if (mOriginalData != value)
				{
					mOriginalData = value;
					OnPropertyChanged("OriginalData");
				}
			}
		}

		public object MappedValue
		{
			get { return mMappedValue; }
			set
			{
				if (mMappedValue != value)
				{
					// The changing event fires before the field is stored, so handlers still read
					// the old MappedValue and find the new one in the event args.
					OnMappedValueChanging(new MappedValueChangingEventArgs(value));
					mMappedValue = value;
					OnPropertyChanged("MappedValue");
				}
			}
		}

		internal ValueMapping Clone()
		{
			// The fields are set directly, so the copy raises no events while it is built and
			// starts with no MappedValueChanging handlers.
			return new ValueMapping
			{
				mIsCaseSensitive = mIsCaseSensitive,
				mOriginalData = mOriginalData,
				mMappedValue = mMappedValue
			};
		}

		private void OnMappedValueChanging(MappedValueChangingEventArgs e)
		{
			var handler = MappedValueChanging;

			if (handler != null) 
				handler(this, e);
		}

		internal event EventHandler<MappedValueChangingEventArgs> MappedValueChanging;
	}
}
