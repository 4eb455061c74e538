/*
 * A control whose command parameter carries its value: UpdateCommandParameter copies the
 * control's value into the parameter before the command table sees it, and ApplyCommandParameter
 * takes the table's answer back into the control afterwards.
 */
namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	internal interface IUseCommandParameter
	{
		void UpdateCommandParameter(object parameter);

		void ApplyCommandParameter(object parameter);
	}
}
