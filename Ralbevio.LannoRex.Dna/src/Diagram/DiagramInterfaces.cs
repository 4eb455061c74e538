/*
 * Interfaces of the diagram model. IAssignedIdentity lets id-indexed collections wait for an item
 * that gets its id only when it joins a diagram. IDiagramUndoableObservableCollection is the
 * untyped face of the diagram collections whose changes are recorded for undo. The I...Item
 * interfaces mark the elements that have a given setting (colours, enabled state, automatic size,
 * image, image size and alignment, value, selected list entry, selected state), so that commands
 * can read and set it on any element that has it.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Media;

namespace Ralbevio.LannoRex.Dna.Diagram
{
	/// <summary>
	/// An object whose id may be assigned after it is created.
	/// </summary>
	public interface IAssignedIdentity
	{
		/// <summary>Gets a value indicating whether the object has its final id.</summary>
		bool HasValidId { get; }

		/// <summary>Raised when the object gets its id.</summary>
		event EventHandler IdAssigned;
	}

	/// <summary>
	/// A diagram collection whose changes are recorded for undo.
	/// </summary>
	public interface IDiagramUndoableObservableCollection : IList, INotifyCollectionChanged
	{
		/// <summary>Raised before the collection is cleared, while it still holds its items.</summary>
		event EventHandler Clearing;

		/// <summary>Raised when a property of an item in the collection changes.</summary>
		event PropertyChangedEventHandler ItemPropertyChanged;
	}

	/// <summary>An element with a border colour.</summary>
	public interface IBorderColorItem
	{
		Color BorderColor { get; set; }
	}

	/// <summary>An element with a background colour.</summary>
	public interface IBackgroundColorItem
	{
		Color BackgroundColor { get; set; }
	}

	/// <summary>An element with a secondary (highlight) colour.</summary>
	public interface ISecondaryColorItem
	{
		Color SecondaryColor { get; set; }
	}

	/// <summary>An element that can be shown enabled or disabled.</summary>
	public interface ICanEnableItem
	{
		bool IsEnabled { get; set; }
	}

	/// <summary>An element that can size itself to its content.</summary>
	public interface IAutoSizeItem
	{
		bool AutoSize { get; set; }
	}

	/// <summary>An element showing an image.</summary>
	public interface IImageItem
	{
		ImageSource Image { get; set; }
	}

	/// <summary>An element whose image size can be chosen.</summary>
	public interface IImageSizeItem
	{
		int ImageSize { get; set; }
	}

	/// <summary>An element whose image can be placed next to its text.</summary>
	public interface IImageAlignmentItem
	{
		ImageAlignment ImageAlignment { get; set; }
		bool SupportsHorizontalImageAlignments { get; }
		bool SupportsVerticalImageAlignments { get; }
	}

	/// <summary>An element showing a value, such as a slider or progress bar.</summary>
	public interface IValueItem
	{
		double Value { get; set; }
	}

	/// <summary>An element listing entries, one of which can be selected.</summary>
	public interface IListItem
	{
		int SelectedItemIndex { get; set; }
	}

	/// <summary>An element that can be shown selected.</summary>
	public interface ISelectableItem
	{
		bool IsSelected { get; set; }
	}
}
