/*
 * Asks the user for a requirement number and enables OK only for a parsed number the caller
 * permits. The text box is bound two-way to the Id dependency property through a converter between
 * text and a nullable long. A multi-binding over the window and Id feeds ValidIdConverter, which
 * checks the id against mAllowedIds. SetAllowedItems refreshes that binding itself, because the
 * set is a plain field that raises no notification.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Xceed.Wpf.Controls;
using System.Diagnostics.CodeAnalysis;
using System.Collections;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Interaction logic for GoToRequirementDialog.xaml
	/// </summary>
	internal partial class GoToRequirementDialog : Window
	{
		public GoToRequirementDialog()
		{
			WindowUtility.HideIcon(this);

			InitializeComponent();

			Binding idBinding = new Binding("Id");
			idBinding.Source = this;
			idBinding.Converter = new NullableLongToStringConverter();
			// Updating on every keystroke keeps Id, and with it the OK button, current while the
			// user types.
			idBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

			txtId.SetBinding(TextBox.TextProperty, idBinding);

			MultiBinding buttonBinding = new MultiBinding();
			buttonBinding.Converter = new ValidIdConverter();
			// A binding with no path yields the window itself, which gives the converter access to
			// mAllowedIds.
			buttonBinding.Bindings.Add(new Binding() { Source = this });
			buttonBinding.Bindings.Add(new Binding("Id") { Source = this });

			this.btnOK.SetBinding(Button.IsEnabledProperty, buttonBinding);
		}

		public static readonly DependencyProperty IdProperty = DependencyProperty.Register("Id", typeof(long?), typeof(GoToRequirementDialog));
		public long? Id
		{
			get { return (long?)GetValue(IdProperty); }
			set { SetValue(IdProperty, value); }
		}

		/// <summary>
		/// Null means any number is accepted; an empty set means none is.
		/// </summary>
		private HashSet<long> mAllowedIds;

		/// <summary>
		/// Collects ids from Requirement, RequirementFacade or boxed long items and skips anything
		/// else; duplicates collapse in the set. Passing null removes the restriction.
		/// </summary>
		public void SetAllowedItems(IEnumerable allowedItems)
		{
			if (allowedItems != null)
			{
				this.mAllowedIds = new HashSet<long>();

				Requirement r;
				RequirementFacade f;
				long? l;

				foreach (object item in allowedItems)
				{
					r = item as Requirement;
					if (r != null)
					{
						this.mAllowedIds.Add(r.Id);
					}
					else
					{
						f = item as RequirementFacade;
						if (f != null)
						{
							this.mAllowedIds.Add(f.Id);
						}
						else
						{
							l = item as long?;
							if (l != null)
							{
								this.mAllowedIds.Add(l.Value);
							}
						}
					}

				}
			}
			else
			{
				this.mAllowedIds = null;
			}

			BindingExpressionBase expression = BindingOperations.GetBindingExpressionBase(this.btnOK, Button.IsEnabledProperty);
			// The OK button's binding does not track mAllowedIds, so it is re-evaluated here
			// against the new set.
			expression.UpdateTarget();
		}


		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
		}

		private class NullableLongToStringConverter : IValueConverter
		{
			#region IValueConverter Members

			public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				if (value == null)
				{
					return string.Empty;
				}
				else if (value is long)
				{
					return ((long)value).ToString(System.Globalization.CultureInfo.CurrentCulture);
				}
				else
				{
					// Non-null values that are not long leave the text unchanged.
					return Binding.DoNothing;
				}
			}

			/// <summary>
			/// Empty or unparsable text, such as "12a", becomes null, which keeps OK disabled.
			/// NumberStyles.Integer also accepts a leading sign and surrounding whitespace.
			/// </summary>
			public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				string s = value as string;
				if (!string.IsNullOrEmpty(s))
				{
					long result;
					if (long.TryParse(s, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.CurrentCulture, out result))
					{
						return result;
					}

					return null;
				}
				return null;
			}

			#endregion

		}

		private class ValidIdConverter : IMultiValueConverter
		{
			#region IMultiValueConverter Members

			public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				if (values != null && values.Length == 2)
				{
					GoToRequirementDialog window = values[0] as GoToRequirementDialog;
					long? id = values[1] as long?;

					HashSet<long> allowedIds;
					if (window != null)
					{
						allowedIds = window.mAllowedIds;
					}
					else
					{
						allowedIds = null;
					}

					if (id.HasValue)
					{
						// With allowed ids {3, 7}, an Id of 7 gives true and 5 gives false; with
						// no set, any parsed number gives true.
						return allowedIds == null || allowedIds.Contains(id.Value);
					}
					else
					{
						return false;
					}
				}

				return Binding.DoNothing;
			}

			public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
			{
				throw new NotSupportedException(); 
			}

			#endregion
		}


	}
}
