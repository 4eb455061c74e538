/*
 * A list or view of a team site as the SharepointSource stores it: the internal name the web
 * services take and the display name shown to the user. Two items with the same internal name are
 * equal, so a stored choice finds its match among freshly read items.
 */
using System;
using System.Xml.Serialization;

namespace Ralbevio.LannoRex.Dna.UI.Importing
{
	public class SharepointItem
	{
		private string mInternalName;
		private string mDisplayName;

		/// <summary>
		/// An empty item, meaning nothing chosen; also used by XML serialization.
		/// </summary>
		public SharepointItem()
		{
		}

		public SharepointItem(string internalName, string displayName)
		{
			mInternalName = internalName;
			mDisplayName = displayName;
		}

		[XmlAttribute]
		public string InternalName
		{
			get { return mInternalName; }
			set { mInternalName = value; }
		}

		[XmlAttribute]
		public string PublicName
		{
			get { return mDisplayName; }
			set { mDisplayName = value; }
		}

		public override bool Equals(object obj)
		{
			SharepointItem other = obj as SharepointItem;
			return other != null && String.Equals(mInternalName, other.mInternalName, StringComparison.Ordinal);
		}

		public override int GetHashCode()
		{
			return mInternalName == null ? 0 : mInternalName.GetHashCode();
		}

		/// <summary>
		/// The display name, which the combo boxes show.
		/// </summary>
		public override string ToString()
		{
			return mDisplayName ?? mInternalName ?? String.Empty;
		}
	}
}
