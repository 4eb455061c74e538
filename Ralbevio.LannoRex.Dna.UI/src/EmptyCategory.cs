/*
 * Stands for "no category" in category lists and in the category picker: the one instance is the
 * first entry of a FlatCategoryCollection that offers it, and the project tree reports it when its
 * root categories node is chosen.
 */
namespace Ralbevio.LannoRex.Dna.UI {
	internal sealed class EmptyCategory {
		public static readonly EmptyCategory Instance = new EmptyCategory();

		private EmptyCategory() {
		}

		public string CategoryName {
			get { return "(None)"; }
		}

		public override string ToString() {
			return CategoryName;
		}
	}
}
