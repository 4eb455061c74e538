/*
 * Provides a ribbon gallery of multilevel list styles and the wrapper that serves as its items and
 * command values. A wrapper is either one of three shared, locked "none" entries, one per list
 * type, or it holds a DocumentListStyle. Equality and hashing compare formatting, so two wrappers
 * built from matching styles count as the same item.
 */
using System;
using System.Windows;
using ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using DevExpress.XtraRichEdit.API.Native;
using Ralbevio.LannoRex.Dna.UI.Commands;

namespace Ralbevio.LannoRex.Dna.UI {
	internal class MultilevelListStyleGallery : ListStyleGallery {
		/// <summary>
		/// Registers SetSpecificMultilevelListStyle as the default Command for this gallery type,
		/// so every instance issues it without setting Command.
		/// </summary>
		static MultilevelListStyleGallery() {
			ItemsControlBase.CommandProperty.AddOwner(typeof(MultilevelListStyleGallery), new FrameworkPropertyMetadata(DocumentCommands.SetSpecificMultilevelListStyle));
		}

		public MultilevelListStyleGallery()
			: base(ListType.Multilevel) {
			this.InitialColumnCount = 3;
		}
	}

	/// <summary>
	/// Represents a value command parameter wrapper for a class whose constructor does not accept arguments.
	/// </summary>
	internal class ListStyleWrapperValueCommandParameter : ValueCommandParameter<ListStyleWrapper> { }

	internal class ListStyleWrapper : IEquatable<ListStyleWrapper> {
		/// <summary>
		/// Shared "none" entries, created and locked in the static constructor, so their Style can
		/// never be set.
		/// </summary>
		private static readonly ListStyleWrapper mBulletNone;
		private static readonly ListStyleWrapper mNumberingNone;
		private static readonly ListStyleWrapper mMultilevelNone;

		private ListType mNoneType;
		private bool mIsLocked;
		private DocumentListStyle mStyle;

		public static ListStyleWrapper BulletNone {
			get { return mBulletNone; }
		}

		public static ListStyleWrapper NumberingNone {
			get { return mNumberingNone; }
		}

		public static ListStyleWrapper MultilevelNone {
			get { return mMultilevelNone; }
		}

		static ListStyleWrapper() {
			mBulletNone = new ListStyleWrapper();
			mBulletNone.mNoneType = ListType.Bullet;
			mBulletNone.Lock();

			mNumberingNone = new ListStyleWrapper();
			mNumberingNone.mNoneType = ListType.Numbered;
			mNumberingNone.Lock();

			mMultilevelNone = new ListStyleWrapper();
			mMultilevelNone.mNoneType = ListType.Multilevel;
			mMultilevelNone.Lock();
		}

		public ListStyleWrapper() { }

		public ListType NoneType {
			get { return mNoneType; }
		}

		public DocumentListStyle Style {
			get { return mStyle; }
			set {
				// A locked wrapper rejects style changes, which keeps shared instances and their
				// hash codes fixed.
				if (mIsLocked)
					throw new InvalidOperationException(Properties.Resources.InvalidOperationException_WrapperLocked);

				mStyle = value;
			}
		}

		public bool IsLocked {
			get { return mIsLocked; }
		}

		public void Lock() {
			mIsLocked = true;
		}

		/// <summary>
		/// None entries hash by their type in the top bits; other wrappers mix IsSimpleList with
		/// Level0's type, numbering style and bullet. Styles that Matches treats as equal must
		/// agree on these fields, or equal wrappers would land in different hash buckets.
		/// </summary>
		public override int GetHashCode() {
			if (this.NoneType != ListType.None) {
				return (int)NoneType << 29;
			}
			else if (Style != null && Style.Formatting != null) {
				ListStyleInfo style = Style.Formatting;
				return ((style.IsSimpleList == true ? 1 : 0) << 28)
					   ^ ((int)style.Level0.Type << 26)
					   ^ ((int)style.Level0.NumberingStyle << 10)
					   ^ ((int)style.Level0.Bullet);
			}
			return 0;
		}

		public override bool Equals(object obj) {
			ListStyleWrapper wrapper = (obj as ListStyleWrapper);
			if (wrapper == null) {
				return false;
			}
			return this.Equals(wrapper);
		}

		public bool Equals(ListStyleWrapper other) {
			if (other == null) {
				return false;
			}
			// When either wrapper is a none entry only the none types are compared; otherwise both
			// styles must be null, or both must have null formatting, or the other's formatting
			// must match this one's.
			if (this.NoneType != ListType.None || other.mNoneType != ListType.None) {
				return (other.mNoneType == mNoneType);
			}
			else {
				if ((this.Style == null) != (other.Style == null)) {
					return false;
				}
				if (this.Style != null) {
					if ((Style.Formatting == null) != (other.Style.Formatting == null)) {
						return false;
					}
					if ((Style.Formatting != null) && (!other.Style.Formatting.Matches(this.Style.Formatting))) {
						return false;
					}
				}
			}
			return true;
		}
	}
}
