/*
 * Edits the open project's properties. The constructor gives the window the application context,
 * so the two custom-property panes it hosts work on the project, and fills the General tab. OK
 * applies each changed general value as a project action and closes with DialogResult true; the
 * caller shows the dialog inside a held transaction, so everything done in it, the custom
 * property edits included, is kept on OK and undone on Cancel.
 */
using System;
using System.Globalization;
using System.Windows;
using Ralbevio.LannoRex.Dna.Actions;

namespace Ralbevio.LannoRex.Dna.UI {
	internal partial class ProjectPropertiesDialog : Window, IDisposable {
		private ApplicationContext mContext;

		public ProjectPropertiesDialog(ApplicationContext context) {
			if (context == null) throw new ArgumentNullException("context");

			mContext = context;
			WindowUtility.HideIcon(this);
			ContentPane.SetContext(this, context);
			InitializeComponent();

			Project project = context.Project;
			txtName.Text = project.Name;
			txtCompany.Text = project.CompanyName;
			txtAuthor.Text = project.AuthorName;
			txtPriorityWeight.Text = project.PriorityWeight.ToString(CultureInfo.CurrentCulture);
			txtEffortWeight.Text = project.EffortWeight.ToString(CultureInfo.CurrentCulture);
			txtRiskWeight.Text = project.RiskWeight.ToString(CultureInfo.CurrentCulture);
		}

		public void SelectCustomPropertiesTab() {
			tabs.SelectedItem = tabCustomProperties;
		}

		private void btnOK_Click(object sender, RoutedEventArgs e) {
			// Enter presses OK without moving the focus; taking it first makes a limit box of the custom
			// property editor, which passes its text on losing the focus, hand a just typed value over.
			((UIElement)sender).Focus();
			int priorityWeight, effortWeight, riskWeight;
			if (!tryReadWeight(txtPriorityWeight, out priorityWeight) || !tryReadWeight(txtEffortWeight, out effortWeight) || !tryReadWeight(txtRiskWeight, out riskWeight)) {
				return;
			}

			Project project = mContext.Project;
			if (txtName.Text != project.Name) mContext.Controller.Execute(ProjectActions.Name(txtName.Text));
			if (txtCompany.Text != project.CompanyName) mContext.Controller.Execute(ProjectActions.CompanyName(txtCompany.Text));
			if (txtAuthor.Text != project.AuthorName) mContext.Controller.Execute(ProjectActions.AuthorName(txtAuthor.Text));
			if (priorityWeight != project.PriorityWeight) mContext.Controller.Execute(ProjectActions.PriorityWeight(priorityWeight));
			if (effortWeight != project.EffortWeight) mContext.Controller.Execute(ProjectActions.EffortWeight(effortWeight));
			if (riskWeight != project.RiskWeight) mContext.Controller.Execute(ProjectActions.RiskWeight(riskWeight));

			DialogResult = true;
		}

		/// <summary>
		/// A weight that is not a whole number keeps the dialog open with the box selected.
		/// </summary>
		private bool tryReadWeight(System.Windows.Controls.TextBox box, out int value) {
			if (int.TryParse(box.Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out value)) {
				return true;
			}
			tabs.SelectedItem = tabGeneral;
			box.Focus();
			box.SelectAll();
			return false;
		}

		/// <summary>
		/// Called by ApplicationContext.ShowDialog once the window has closed: the hosted panes
		/// save their settings, release their listeners and drop the context.
		/// </summary>
		public void Dispose() {
			customPropertiesList.Close();
			customPropertyEditor.Close();
		}
	}
}
