/*
 * Holds a project's default page size, margins and orientation in twips, and raises
 * PropertyChanged for each real change. Every setter checks the lock first and then the 0–32760
 * range, so once Lock has been called neither setters nor Load can change the instance. Clone
 * produces an unlocked, editable copy. The serialization members write and read the seven layout
 * values by key and leave the lock flag out.
 */
using System;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
using Ralbevio.LannoRex.Dna.Serialization;
using System.ComponentModel;

namespace Ralbevio.LannoRex.Dna
{
	/// <summary>
	/// Defines the default page setup for a project.
	/// </summary>
	public class PageSetupInfo : INotifyPropertyChanged, IDnaSerializable
	{
		#region Private Members

		/// <summary>
		/// All six measurements start at 0, and IsLandscape starts false, until they are set or
		/// loaded.
		/// </summary>
		int mPageWidth;
		int mPageHeight;
		int mLeftMargin;
		int mTopMargin;
		int mRightMargin;
		int mBottomMargin;
		bool mIsLandscape;
		/// <summary>
		/// One-way: Lock sets it, and nothing in this class clears it.
		/// </summary>
		bool mIsLocked;

		#endregion

		#region Construction

		/// <summary>
		/// Initializes a new page setup definition.
		/// </summary>
		public PageSetupInfo()
		{
		}

		#endregion

		#region Public Members

		/// <summary>
		/// Gets a value indicating whether this object has been locked (marked read-only).
		/// </summary>
		/// <remarks>
		/// After being locked, a PageSetupInfo can no longer be modified.
		/// </remarks>
		public bool IsLocked
		{
			get { return mIsLocked; }
		}

		/// <summary>
		/// Gets or sets the page width of the default page setup.
		/// </summary>
		/// <remarks>
		/// <para>
		/// Page sizes are expressed in twentieths of a point (1/1440 inch).
		/// </para>
		/// <note type="caution">
		/// Setting this value to zero causes Microsoft Word to use a default page size of 8.5 inches.
		/// </note>
		/// </remarks>
		public int PageWidth
		{
			get { return mPageWidth; }
			set
			{
				// The lock check comes before the equality test, so a locked instance throws even
				// when assigned its current value.
				checkLocked();
				if (value != mPageWidth)
				{
					// Bounds are inclusive; 32760 twips is 22.75 inches (32760 / 1440). The range
					// is checked only when the value actually changes.
					checkRange(value, 0, 32760);
					mPageWidth = value;
					OnPropertyChanged("PageWidth");
				}
			}
		}

		/// <summary>
		/// Gets or sets the page height of the default page setup.
		/// </summary>
		/// <remarks>
		/// <para>
		/// Page sizes are expressed in twentieths of a point (1/1440 inch).
		/// </para>
		/// <note type="caution">
		/// Setting this value to zero causes Microsoft Word to use a default page size of 11 inches.
		/// </note>
		/// </remarks>
		public int PageHeight
		{
			get { return mPageHeight; }
			set
			{
				checkLocked();
				if (value != mPageHeight)
				{
					checkRange(value, 0, 32760);
					mPageHeight = value;
					OnPropertyChanged("PageHeight");
				}
			}
		}

		/// <summary>
		/// Gets or sets the left margin of the default page setup.
		/// </summary>
		/// <remarks>
		/// Margins are expressed in twentieths of a point (1/1440 inch).
		/// </remarks>
		public int LeftMargin
		{
			get { return mLeftMargin; }
			set
			{
				checkLocked();
				if (value != mLeftMargin)
				{
					checkRange(value, 0, 32760);
					mLeftMargin = value;
					OnPropertyChanged("LeftMargin");
				}
			}
		}

		/// <summary>
		/// Gets or sets the top margin of the default page setup.
		/// </summary>
		/// <remarks>
		/// Margins are expressed in twentieths of a point (1/1440 inch).
		/// </remarks>
		public int TopMargin
		{
			get { return mTopMargin; }
			set
			{
				checkLocked();
				if (value != mTopMargin)
				{
					checkRange(value, 0, 32760);
					mTopMargin = value;
					OnPropertyChanged("TopMargin");
				}
			}
		}

		/// <summary>
		/// Gets or sets the right margin of the default page setup.
		/// </summary>
		/// <remarks>
		/// Margins are expressed in twentieths of a point (1/1440 inch).
		/// </remarks>
		public int RightMargin
		{
			get { return mRightMargin; }
			set
			{
				checkLocked();
				if (value != mRightMargin)
				{
					checkRange(value, 0, 32760);
					mRightMargin = value;
					OnPropertyChanged("RightMargin");
				}
			}
		}

		/// <summary>
		/// Gets or sets the bottom margin of the default page setup.
		/// </summary>
		/// <remarks>
		/// Margins are expressed in twentieths of a point (1/1440 inch).
		/// </remarks>
		public int BottomMargin
		{
			get { return mBottomMargin; }
			set
			{
				checkLocked();
				if (value != mBottomMargin)
				{
					checkRange(value, 0, 32760);
					mBottomMargin = value;
					OnPropertyChanged("BottomMargin");
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the default page setup is landscape, rather than portrait, orientation.
		/// </summary>
		public bool IsLandscape
		{
			get { return mIsLandscape; }
			set
			{
				checkLocked();
				if (value != mIsLandscape)
				{
					mIsLandscape = value;
					OnPropertyChanged("IsLandscape");
				}
			}
		}

		/// <summary>
		/// Returns a new instance equivalent to this one.
		/// </summary>
		/// <returns>A new copy of this instance.</returns>
		public PageSetupInfo Clone()
		{
			// The object initializer can set private fields because it runs inside the class; the
			// copy starts unlocked and with no PropertyChanged subscribers.
			return new PageSetupInfo
			{
				mPageWidth = mPageWidth,
				mPageHeight = mPageHeight,
				mLeftMargin = mLeftMargin,
				mTopMargin = mTopMargin,
				mRightMargin = mRightMargin,
				mBottomMargin = mBottomMargin,
				mIsLandscape = mIsLandscape
				// Do *not* copy IsLocked, the value of this property in the cloned instance is always false.
			};
		}

		#endregion

		#region Internal Members

		/// <summary>
		/// Raises the IsLocked change only on the first call; later calls do nothing.
		/// </summary>
		internal void Lock()
		{
			if (!IsLocked)
			{
				mIsLocked = true;
				OnPropertyChanged("IsLocked");
			}
		}

		#endregion

		#region Private Members

		void checkLocked()
		{
			if (mIsLocked)
				throw new InvalidOperationException(Properties.Resources.InvalidOperationException_CannotModifyLockedInfo);
		}

		static void checkRange<T>(T value, T min, T max)
			where T : struct, IComparable<T>
		{
			// Both min and max are themselves accepted; anything outside them throws
			// ArgumentOutOfRangeException, with a message that includes both bounds.
			if (value.CompareTo(min) < 0 || value.CompareTo(max) > 0)
				throw new ArgumentOutOfRangeException("value", value,
					string.Format(CultureInfo.CurrentCulture, Properties.Resources.ArgumentOutOfRangeException_MinMax, min, max));
		}

		#endregion

		#region INotifyPropertyChanged Members

		private void OnPropertyChanged(string propertyName)
		{
			OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
		}

		private void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			// Copying the delegate to a local keeps an unsubscribe on another thread from turning
			// the invocation into a null call after the test.
			var handler = PropertyChanged;
			if (handler != null)
				handler(this, e);
		}

		/// <inheritdoc/>
		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region IDnaSerializable Members

		/// <summary>
		/// Writes each value under a fixed key that Load reads back, so renaming a key on one side
		/// alone breaks round-tripping. The lock flag is not written.
		/// </summary>
		void IDnaSerializable.Save(IDnaSerializationContext context)
		{
			context.WriteData("PageWidth", mPageWidth);

			context.WriteData("PageHeight", mPageHeight);

			context.WriteData("LeftMargin", mLeftMargin);

			context.WriteData("TopMargin", mTopMargin);

			context.WriteData("RightMargin", mRightMargin);

			context.WriteData("BottomMargin", mBottomMargin);

			context.WriteData("IsLandscape", mIsLandscape);
		}

		void IDnaSerializable.Load(IDnaDeserializationContext context)
		{
			// A locked instance refuses to load, just as its setters refuse changes.
			checkLocked();

			// Assigns fields directly, bypassing the setters' range checks and per-property
			// notifications.
			mPageWidth = context.ReadInt32("PageWidth");
			mPageHeight = context.ReadInt32("PageHeight");
			mLeftMargin = context.ReadInt32("LeftMargin");
			mTopMargin = context.ReadInt32("TopMargin");
			mRightMargin = context.ReadInt32("RightMargin");
			mBottomMargin = context.ReadInt32("BottomMargin");
			mIsLandscape = context.ReadBoolean("IsLandscape");
			// An empty property name tells INotifyPropertyChanged listeners that every property
			// may have changed.
			OnPropertyChanged(string.Empty);
		}

		#endregion
	}
}
