/*
 * Treats the stored description as a resource name and returns the matching string from the
 * application's resources, or null when no resource has that name.
 */
using System.ComponentModel;
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI
{
	sealed class ResourceDescriptionAttribute : DescriptionAttribute
	{
		public ResourceDescriptionAttribute()
		{
		}

		public ResourceDescriptionAttribute(string descriptionResource) : base(descriptionResource)
		{
		}

		public override string Description
		{
			get
			{
				return Resources.ResourceManager.GetString(DescriptionValue);
			}
		}
	}
}
