/*
 * A bullet-only list style gallery, six columns wide, whose Command defaults to
 * DocumentCommands.SetSpecificBulletStyle through metadata registered once in the static
 * constructor.
 */
using System.Windows;
using System.Windows.Controls;
using Ralbevio.LannoRex.Dna.UI.Commands;

namespace Ralbevio.LannoRex.Dna.UI
{
	class BulletStyleGallery : ListStyleGallery
	{
		static BulletStyleGallery()
		{
			CommandProperty.AddOwner(typeof(BulletStyleGallery), new FrameworkPropertyMetadata(DocumentCommands.SetSpecificBulletStyle));
		}

		public BulletStyleGallery() : base(ListType.Bullet)
		{
			this.InitialColumnCount = 6;
		}
	}
}
