/*
 * Markup extensions that let XAML supply a ContentAlignment, an ArrowheadSetup built from four
 * separately settable parts, or a TabStopLeaderType value. Each one stores what its properties or
 * constructor receive and returns it unchanged from ProvideValue, without using the service
 * provider.
 */
using System;
using System.Linq;
using System.Windows.Markup;
using System.Drawing;
using Ralbevio.LannoRex.Dna.UI.Diagram;

namespace Ralbevio.LannoRex.Dna.UI.MarkupExtensions {
	/// <summary>
	/// Provides a projection that is used for markup.
	/// </summary>
	public class ContentAlignmentExtension : MarkupExtension {
		/// <summary>
		/// Stays default(ContentAlignment) when markup never sets Alignment, and that value is then
		/// what ProvideValue returns.
		/// </summary>
		private ContentAlignment mAlignment = default(ContentAlignment);

		/// <summary>
		/// Initializes a new instance of the <b>ContentAlignmentExtension</b> class.
		/// </summary>
		public ContentAlignmentExtension() {
		}

		/// <summary>
		/// Gets or sets the alignment.
		/// </summary>
		public ContentAlignment Alignment {
			get { return mAlignment; }
			set { mAlignment = value; }
		}

		/// <summary>
		/// When implemented in a derived class, returns an object that is provided as the value of the target property for this markup extension.
		/// </summary>
		/// <param name="serviceProvider">An object that can provide services for the markup extension.</param>
		/// <returns>
		/// The object value to set on the property where the extension is applied.
		/// </returns>
		public override object ProvideValue(IServiceProvider serviceProvider) {
			return mAlignment;
		}
	}

	/// <summary>
	/// Provides a projection that is used for markup.
	/// </summary>
	[MarkupExtensionReturnType(typeof(ArrowheadSetup))]
	public class ArrowheadSetupExtension : MarkupExtension {
		/// <summary>
		/// Holds the setup being assembled. Every property setter replaces it with a new
		/// ArrowheadSetup that carries the other three values over, so attributes may be set in any
		/// order.
		/// </summary>
		private ArrowheadSetup mSetup;

		/// <summary>
		/// Initializes a new instance of the ArrowheadSetupExtension class.
		/// </summary>
		public ArrowheadSetupExtension() {
		}

		/// <summary>
		/// Gets or sets the "from" arrowhead.
		/// </summary>
		public Dna.Diagram.Arrowhead FromArrowhead {
			get { return this.mSetup.FromArrowhead; }
			// Copies ToArrowhead, FromDirection and ToDirection from the current setup and swaps
			// in the new from-arrowhead.
			set { this.mSetup = new ArrowheadSetup(value, this.mSetup.ToArrowhead, this.mSetup.FromDirection, this.mSetup.ToDirection); }
		}

		/// <summary>
		/// Gets or sets the "to" arrowhead.
		/// </summary>
		public Dna.Diagram.Arrowhead ToArrowhead {
			get { return this.mSetup.ToArrowhead; }
			set { this.mSetup = new ArrowheadSetup(this.mSetup.FromArrowhead, value, this.mSetup.FromDirection, this.mSetup.ToDirection); }
		}

		/// <summary>
		/// Gets or sets the "from" direction.
		/// </summary>
		public Dna.Diagram.ArrowDirection FromDirection {
			get { return this.mSetup.FromDirection; }
			// Rebuilds the setup, keeping both arrowheads and ToDirection.
			set { this.mSetup = new ArrowheadSetup(this.mSetup.FromArrowhead, this.mSetup.ToArrowhead, value, this.mSetup.ToDirection); }
		}

		/// <summary>
		/// Gets or sets the "to" direction.
		/// </summary>
		public Dna.Diagram.ArrowDirection ToDirection {
			get { return this.mSetup.ToDirection; }
			set { this.mSetup = new ArrowheadSetup(this.mSetup.FromArrowhead, this.mSetup.ToArrowhead, this.mSetup.FromDirection, value); }
		}

		/// <summary>
		/// When implemented in a derived class, returns an object that is provided as the value of the target property for this markup extension.
		/// </summary>
		/// <param name="serviceProvider">An object that can provide services for the markup extension.</param>
		/// <returns>
		/// The object value to set on the property where the extension is applied.
		/// </returns>
		public override object ProvideValue(IServiceProvider serviceProvider) {
			// Returns whatever the setters last built; if none ran, it is the field's initial
			// value.
			return this.mSetup;
		}
	}

	/// <summary>
	/// Serves as a markup extension for converting a <see cref="TabStopLeaderType"/> value into a WPF markup value.
	/// </summary>
	public class TabStopLeaderTypeExtension : SimpleExtension<TabStopLeaderType> {
		/// <summary>
		/// Initializes a new instance of the <see cref="TabStopLeaderTypeExtension"/> class.
		/// </summary>
		/// <param name="value">The value.</param>
		public TabStopLeaderTypeExtension(TabStopLeaderType value)
			: base(value) {
		}
	}
}
