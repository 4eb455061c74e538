/*
 * Defines the filter value that a FogBugz import selects, with equality and an XML form based on
 * its internal and public names, along with the wizard page that edits the FogBugzSource in shared
 * data. The page restores a password placeholder and the saved filter, fetches filters when the
 * credentials are complete and no filter is chosen, shows read errors below the combo box, and
 * passes the source to the progress page.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;
using Ralbevio.LannoRex.Dna.UI.Properties;
using System.Windows.Input;
using Ralbevio.LannoRex.Dna.UI.Controls;
using System.Windows.Media;
using System.Xml.Serialization;
using System.Xml;

namespace Ralbevio.LannoRex.Dna.UI.Importing
{
	/// <summary>
	/// Two filters are equal when both names match exactly, with null matching null; GetHashCode
	/// XORs the two name hashes, counting null as 0, so equal filters hash alike.
	/// </summary>
	public sealed class FogBugzFilter : IXmlSerializable, IEquatable<FogBugzFilter>
	{
		private string mInternalName;
		private string mPublicName;


		/// <summary>
		/// XmlSerializer needs this parameterless constructor to create the object before ReadXml
		/// fills both names.
		/// </summary>
		public FogBugzFilter()
		{
		}

		public FogBugzFilter(string internalName, string publicName)
		{
			mInternalName = internalName;
			mPublicName = publicName;
		}


		public string InternalName
		{
			get { return mInternalName; }
		}

		public string PublicName
		{
			get { return mPublicName; }
		}


		/// <summary>
		/// The combo box shows this text, so each filter is listed by its public name.
		/// </summary>
		public override string ToString()
		{
			return mPublicName;
		}


		public bool Equals(FogBugzFilter other)
		{
			return (other != null) && (other.mInternalName == mInternalName) && (other.mPublicName == mPublicName);
		}

		public override bool Equals(object obj)
		{
			return (obj is FogBugzFilter) && Equals((FogBugzFilter)obj);
		}

		public override int GetHashCode()
		{
			if (mInternalName != null)
				return mInternalName.GetHashCode() ^ ((mPublicName != null) ? (mPublicName.GetHashCode()) : (0));
			return (mPublicName != null) ? (mPublicName.GetHashCode()) : (0);
		}


		#region IXmlSerializable Members

		System.Xml.Schema.XmlSchema IXmlSerializable.GetSchema()
		{
			return null;
		}

		void IXmlSerializable.WriteXml(XmlWriter writer)
		{
			if (writer == null) throw new ArgumentNullException("writer");

			writer.WriteAttributeString("InternalName", mInternalName);
			writer.WriteAttributeString("PublicName", mPublicName);
		}

		void IXmlSerializable.ReadXml(XmlReader reader)
		{
			if (reader == null) throw new ArgumentNullException("reader");

			// Reads only within the current element: it moves to the first Filter element in the
			// subtree and takes its two attributes (null when absent); then Read moves the outer
			// reader past the element so the caller continues after it.
			using (XmlReader childReader = reader.ReadSubtree())
			{
				childReader.ReadToFollowing("Filter");
				mInternalName = childReader.GetAttribute("InternalName");
				mPublicName = childReader.GetAttribute("PublicName");
			}
			reader.Read();
		}

		#endregion
	}

	internal partial class FogBugzPage : WizardPage
	{
		public FogBugzPage()
		{
			InitializeComponent();

			this.SetBinding(CanMoveToNextPageProperty, new Binding("CanImport"));
		}

		protected override void OnShowing(EventArgs e)
		{
			base.OnShowing(e);

			FogBugzSource source = (FogBugzSource)SharedData["FogBugzSource"];
			DataContext = null;

			// DataContext is null here, so setting the placeholder raises PasswordChanged without
			// reaching SetPassword.
			if (!String.IsNullOrEmpty(source.Password))
				txtPassword.Password = new String(' ', 10);
			else
				txtPassword.Password = String.Empty;

			// The saved filter is added only to an empty combo box, letting its SelectedItem
			// binding show it without a server call.
			if (source.Filter != null && !String.IsNullOrEmpty(source.Filter.PublicName) && cboFilters.Items.Count == 0)
				cboFilters.Items.Add(source.Filter);

			DataContext = source;

			// Filters are fetched automatically only when the address, e-mail and password are all
			// present and no filter has an internal name.
			if (source != null && source.ServerUri != null && !String.IsNullOrEmpty(source.ServerUri.OriginalString) && !String.IsNullOrEmpty(source.EmailAddress) && !String.IsNullOrEmpty(source.Password))
			{
				if (source.Filter == null || String.IsNullOrEmpty(source.Filter.InternalName))
					refreshFilterList();
			}
		}

		protected override void OnMovingToNextPage(GetPageEventArgs e)
		{
			base.OnMovingToNextPage(e);

			SharedData["Operation"] = SharedData["FogBugzSource"];
			e.Page = GetPage<ImportProgressPage>();
		}

		private void txtPassword_PasswordChanged(object sender, RoutedEventArgs e)
		{
			FogBugzSource source = DataContext as FogBugzSource;
			if (source != null)
				source.SetPassword(txtPassword.Password);
		}

		private void btnRefresh_Click(object sender, RoutedEventArgs e)
		{
			refreshFilterList();
		}

		private void refreshFilterList()
		{
			var oldCursor = Mouse.OverrideCursor;
			try
			{
				Mouse.OverrideCursor = Cursors.Wait;

				FogBugzSource source = DataContext as FogBugzSource;
				if (source != null && Visibility == System.Windows.Visibility.Visible && VisualTreeHelper.GetParent(this) != null)
				{
					pnlError.Visibility = System.Windows.Visibility.Collapsed;
					FogBugzFilter savedFilter = source.Filter;
					cboFilters.Items.Clear();
					txError.Text = String.Empty;
					FogBugzFilter[] filters = null;

					try
					{
						filters = source.ReadFilters();
					}
					catch (Exception err)
					{
						// Critical exceptions are rethrown; for any other error the message is
						// shown in the error panel and the list stays empty.
						if (err is OutOfMemoryException || err is StackOverflowException || err is System.Threading.ThreadAbortException)
							throw;
						txError.Text = err.Message;
						pnlError.Visibility = System.Windows.Visibility.Visible;
					}

					if (filters != null)
					{
						foreach (FogBugzFilter filter in filters)
							cboFilters.Items.Add(filter);
						if (filters.Length > 0)
						{
							// A stored filter with an internal name is reselected, matched through
							// Equals; otherwise the first filter is picked and written back
							// through the binding.
							if (savedFilter == null || String.IsNullOrEmpty(savedFilter.InternalName))
								cboFilters.SelectedIndex = 0;
							else
								cboFilters.SelectedItem = savedFilter;
						}
					}
				}
			}
			finally
			{
				Mouse.OverrideCursor = oldCursor;
			}
		}
	}
}
