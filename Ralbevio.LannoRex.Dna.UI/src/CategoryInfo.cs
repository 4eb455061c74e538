/*
 * Builds a category's display name from its own name and its ancestors and keeps it current. Weak
 * property-change listeners on the category watch its name and parent, and each ancestor is
 * wrapped in its own CategoryInfo whose DisplayName changes are watched too. The name is computed
 * on first read and cleared whenever something it depends on changes, with a DisplayName
 * notification so bindings read it again. Dispose detaches the listeners and disposes the whole
 * parent chain.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Provides extended information about a category.
	/// </summary>
	internal class CategoryInfo : NotifyPropertyChanged, IWeakEventListener, IDisposable
	{

		private Category mCategory;
		private CategoryInfo mParent;
		private string mDisplayName;

		/// <summary>
		/// Initializes a new instance of <see cref="CategoryInfo" />.
		/// </summary>
		public CategoryInfo(Category category)
		{
			this.mCategory = category;
			// A null category is accepted; it has no listeners or parent and its display name is
			// an empty string.
			if (mCategory != null)
			{
				PropertyChangedEventManager.AddListener(mCategory, this, "CategoryName");
				PropertyChangedEventManager.AddListener(mCategory, this, "ParentCategory");
			}
			// Wraps the parent, which in turn wraps its own parent, so one CategoryInfo exists per
			// ancestor.
			resetParent();
		}

		#region Public Properties

		/// <summary>
		/// Gets the display name.
		/// </summary>
		/// <value>A <see cref="string" /> representing the display name.</value>
		public string DisplayName
		{
			get
			{
				if (mDisplayName == null)
					generateDisplayName();
				return mDisplayName;
			}
		}

		#endregion

		#region IWeakEventListener implementation

		/// <summary>
		/// Receives events from the centralized event manager.
		/// </summary>
		/// <param name="managerType">The type of the <see cref="WeakEventManager" /> calling this method.</param>
		/// <param name="sender">Object that originated the event.</param>
		/// <param name="e">Event data.</param>
		public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			if (managerType == typeof(PropertyChangedEventManager))
			{
				switch ((e as PropertyChangedEventArgs)?.PropertyName)
				{
					// ParentCategory comes from the category; DisplayName comes from the parent
					// wrapper, so a rename anywhere up the chain clears this name too.
					case "ParentCategory":
						resetParent();
						break;
					case "CategoryName":
					case "DisplayName":
						resetDisplayName();
						break;
					// An empty or null property name, meaning all properties changed, rebuilds the
					// parent, which also clears the display name.
					default:
						resetParent();
						break;
				}
				return true;
			}
			return false;
		}
		#endregion

		#region IDisposable implementation

		/// <summary>
		/// Releases all resources used by this object.
		/// </summary>
		public void Dispose()
		{
			if (mCategory != null)
			{
				PropertyChangedEventManager.RemoveListener(mCategory, this, "CategoryName");
				PropertyChangedEventManager.RemoveListener(mCategory, this, "ParentCategory");
			}
			clearParent();

			GC.SuppressFinalize(this);
		}

		#endregion

		#region Private Members

		/// <summary>
		/// Regenerates the display name.
		/// </summary>
		private void generateDisplayName()
		{
			StringBuilder sb = new StringBuilder();
			// Nests recursively: for root, mid and leaf, leaf formats mid's display name, which
			// already formats root's, with its own CategoryName using the parent-child resource
			// format.
			if (mParent != null)
				sb.AppendFormat(CultureInfo.CurrentCulture, Resources.Category_ParentChildPathFormat, mParent.DisplayName, mCategory.CategoryName);
			else if (mCategory != null)
				sb.Append(mCategory.CategoryName);
			// Always non-null, even as an empty string, so the getter does not regenerate it until
			// resetDisplayName clears it.
			mDisplayName = sb.ToString();
		}

		/// <summary>
		/// Updates the display name.
		/// </summary>
		private void resetDisplayName()
		{
			mDisplayName = null;
			OnPropertyChanged("DisplayName");
		}

		/// <summary>
		/// Updates the parent.
		/// </summary>
		private void resetParent()
		{
			clearParent();
			if (mCategory != null)
			{
				if (mCategory.ParentCategory != null)
				{
					mParent = new CategoryInfo(mCategory.ParentCategory);
					PropertyChangedEventManager.AddListener(mParent, this, "DisplayName");
				}
			}
			resetDisplayName();
		}

		/// <summary>
		/// Clears the parent.
		/// </summary>
		private void clearParent()
		{
			if (mParent != null)
			{
				// The listener is removed before disposal so the old parent's events no longer
				// reach this object.
				PropertyChangedEventManager.RemoveListener(mParent, this, "DisplayName");
				mParent.Dispose();
				mParent = null;
			}
		}

		#endregion
	}
}
