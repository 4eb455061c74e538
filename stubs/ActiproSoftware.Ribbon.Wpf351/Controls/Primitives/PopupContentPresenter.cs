/*
 * Stands in for Actipro's PopupContentPresenter (ActiproSoftware.Windows.Controls.Ribbon.Controls.
 * Primitives): the presenter of a ribbon control's popup content, inside that control's template.
 */
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives
{
	/// <summary>Presents the content of a ribbon control's popup.</summary>
	public class PopupContentPresenter : ContentPresenter
	{
	}
}
