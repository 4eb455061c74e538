/*
 * Immutable value for a height type and amount, laid out like TableWidth. Equals, == and !=
 * compare the type and the exact float amount.
 */
using DevExpress.XtraRichEdit.API.Native;

namespace Ralbevio.LannoRex.Dna.UI
{
	internal struct TableHeight {
		private HeightType mType;
		private float mAmount;

		public TableHeight(HeightType type, float amount) {
			mType = type;
			mAmount = amount;
		}

		public HeightType Type {
			get { return mType; }
		}

		public float Amount {
			get { return mAmount; }
		}

		public bool Equals(TableHeight other) {
			return other.mType == mType && other.mAmount == mAmount;
		}

		public override bool Equals(object obj) {
			return (obj is TableHeight) && Equals((TableHeight)obj);
		}

		/// <summary>
		/// XORs the amount hash with the type hash shifted left 20 bits, the same scheme TableWidth
		/// uses.
		/// </summary>
		public override int GetHashCode() {
			return mAmount.GetHashCode() ^ (mType.GetHashCode() << 20);
		}

		public static bool operator ==(TableHeight x, TableHeight y) {
			return x.Equals(y);
		}

		public static bool operator !=(TableHeight x, TableHeight y) {
			return !x.Equals(y);
		}
	}
}
