/*
 * Packs requirements into a MemoryDataImage for the clipboard and reads typed data out of a
 * Windows Forms data object. When the direct lookup fails, the reader reaches through two nested
 * private innerData fields to a WPF DataObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using System.Reflection;
using System.Security.Permissions;
using Ralbevio.LannoRex.Dna.Serialization;


namespace Ralbevio.LannoRex.Dna.UI
{
	internal static class ClipboardUtility
	{
		public static MemoryDataImage GetRequirementsImage(IEnumerable<Requirement> items)
		{
			// A null sequence throws. Any other sequence, including an empty one, is saved into a
			// new image.
			if (items == null)
				throw new ArgumentNullException("items");
			MemoryDataImage image = new MemoryDataImage();
			image.SaveRequirements(items);
			
			return image;
		}

		#region GetDataWinForms
		/// <summary>
		/// DXClipboard will wrap any non win forms data with no public
		/// ways to get at it. Fall back on our own reflection.
		/// </summary>
		public static object GetDataWinForms(this System.Windows.Forms.IDataObject data, Type type)
		{
			if (data == null || type == null)
				return null;

			object ret = data.GetData(type);
			// Fallback only when the direct lookup returned nothing. If either private field is
			// missing, or the inner value is not a WPF DataObject, ret stays null.
			if (ret == null && data is System.Windows.Forms.DataObject)
			{
				FieldInfo field = typeof(System.Windows.Forms.DataObject).GetField("innerData", BindingFlags.Instance | BindingFlags.NonPublic);

				if (field != null)
				{
					object inner = field.GetValue(data);
					if (inner != null)
					{
						field = inner.GetType().GetField("innerData", BindingFlags.Instance | BindingFlags.NonPublic);
						if (field != null)
						{
							
							var inIData = field.GetValue(inner) as System.Windows.DataObject;
							if (inIData != null)
							{
								ret = inIData.GetData(type);
							}
						}
					}
				}
			}	

			// Whatever path produced it, a result is returned only if it is assignable to the
			// requested type; anything else yields null.
			if (ret != null && type.IsAssignableFrom(ret.GetType()))
				return ret;

			return null;
		} 
		#endregion
	}
}
