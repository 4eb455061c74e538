/*
 * Ribbon gallery of the nine levels of a multilevel list. Picking one runs SetListLevel with the
 * one-based level in an Int32ValueCommandParameter. ResetItems refills the levels and selects the
 * level of the current selection, as the command reports it through UpdatedValue.
 */
using System.Collections.ObjectModel;
using System.Windows;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives;
using ActiproSoftware.Windows.Controls.Ribbon.Input;

namespace Ralbevio.LannoRex.Dna.UI
{
	internal class ListLevelGallery : PopupGallery
	{
		/// <summary>
		/// The number of levels a list has.
		/// </summary>
		private const int LevelCount = 9;

		static ListLevelGallery()
		{
			// Every instance issues SetListLevel unless a command is set explicitly.
			ItemsControlBase.CommandProperty.AddOwner(typeof(ListLevelGallery),
				new FrameworkPropertyMetadata(Commands.DocumentCommands.SetListLevel));
		}

		public ListLevelGallery()
		{
			this.InitialColumnCount = 1;
			this.ItemStringFormat = "Level {0}";
			this.CommandParameter = new Int32ValueCommandParameter();
			this.ItemsSource = mLevels;
			ResetItems();
		}

		/// <summary>
		/// Refills the levels and selects the one the selection is at, or none when the selection
		/// has no single level.
		/// </summary>
		public void ResetItems()
		{
			mLevels.Clear();
			for (int level = 1; level <= LevelCount; level++)
				mLevels.Add(level);

			Int32ValueCommandParameter parameter = this.CommandParameter as Int32ValueCommandParameter;
			if (parameter != null && this.Command != null)
			{
				parameter.UpdatedValue = null;
				this.Command.CanExecute(parameter);
				if (parameter.UpdatedValue.HasValue)
					this.SelectedItem = parameter.UpdatedValue.Value;
				else
					this.SelectedItem = null;
			}
		}

		private readonly ObservableCollection<int> mLevels = new ObservableCollection<int>();
	}
}
