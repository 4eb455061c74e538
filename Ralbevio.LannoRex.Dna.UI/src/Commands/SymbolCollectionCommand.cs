/*
 * Keeps a ribbon command's list of recent symbols ordered most recent first and capped at a
 * maximum count. The constructor seeds twenty entries and wraps the list in a read-only view,
 * which callers observe; only AddRecentSymbol and the MaxItems setter change the list. Both end by
 * calling limit, which trims the oldest entries from the end whenever the list is longer than the
 * cap.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI.Commands
{
	/// <summary>
	/// Provides a <see cref="RibbonCommand"/> that has a collection of recently used symbols for the ribbon.
	/// </summary>
	public partial class SymbolCollectionCommand : RibbonCommand
	{
		/// <summary>
		/// Cap on the list length; zero turns trimming off, because limit skips any value that is
		/// not positive.
		/// </summary>
		private ObservableCollection<SymbolInfo> mRecentSymbols;
		private ReadOnlyObservableCollection<SymbolInfo> mReadOnlyRecentSymbols;
		private int mMaxItems;

		/// <summary>
		/// Initializes a new instance of the <see cref="SymbolCollectionCommand"/> class.
		/// </summary>
		/// <param name="name">The name of the command which will be used for the <see cref="RoutedCommand.Name"/> property.  Cannot be <c>null</c>.</param>
		/// <param name="ownerType">The type that the command belongs to.</param>
		/// <param name="label">The label for the command.</param>
		/// <param name="imageSourceLarge">The <see cref="RibbonCommand.ImageSourceLarge"/> value.</param>
		/// <param name="imageSourceSmall">The <see cref="RibbonCommand.ImageSourceSmall"/> value.</param>
		/// <param name="screenTipDescription">The description for the tooltips.</param>
		public SymbolCollectionCommand(string name, Type ownerType, string label, string imageSourceLarge, string imageSourceSmall, string screenTipDescription) : this(name, ownerType, label, imageSourceLarge, imageSourceSmall, screenTipDescription, null) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="SymbolCollectionCommand"/> class.
		/// </summary>
		/// <param name="name">The name of the command which will be used for the <see cref="RoutedCommand.Name"/> property.  Cannot be <c>null</c>.</param>
		/// <param name="ownerType">The type that the command belongs to.</param>
		/// <param name="label">The label for the command.</param>
		/// <param name="imageSourceLarge">The <see cref="RibbonCommand.ImageSourceLarge"/> value.</param>
		/// <param name="imageSourceSmall">The <see cref="RibbonCommand.ImageSourceSmall"/> value.</param>
		/// <param name="inputGestures">The <see cref="RoutedCommand.InputGestures"/> value.</param>
		/// <param name="screenTipDescription">The description for the tooltips.</param>
		public SymbolCollectionCommand(string name, Type ownerType, string label, string imageSourceLarge, string imageSourceSmall, string screenTipDescription, InputGestureCollection inputGestures) : base(name, ownerType, label, imageSourceLarge, imageSourceSmall, screenTipDescription, inputGestures)
		{
			// The default cap equals the twenty seeded entries below, so the list starts full and
			// the first new symbol pushes the last seed out.
			mMaxItems = 20;
			mRecentSymbols = new ObservableCollection<SymbolInfo>();
			mRecentSymbols.Add(new SymbolInfo('·', "Symbol"));
			mRecentSymbols.Add(new SymbolInfo('«', "Wingdings"));
			mRecentSymbols.Add(new SymbolInfo('Ï', "Symbol"));
			mRecentSymbols.Add(new SymbolInfo('Î', "Symbol"));
			mRecentSymbols.Add(new SymbolInfo('½', "Symbol"));
			mRecentSymbols.Add(new SymbolInfo('*', "Symbol"));
			// From here on, the entries pass null for the font name.
			mRecentSymbols.Add(new SymbolInfo('…', null));
			mRecentSymbols.Add(new SymbolInfo('€', null));
			mRecentSymbols.Add(new SymbolInfo('£', null));
			mRecentSymbols.Add(new SymbolInfo('¥', null));
			mRecentSymbols.Add(new SymbolInfo('©', null));
			mRecentSymbols.Add(new SymbolInfo('®', null));
			mRecentSymbols.Add(new SymbolInfo('™', null));
			mRecentSymbols.Add(new SymbolInfo('≠', null));
			mRecentSymbols.Add(new SymbolInfo('≤', null));
			mRecentSymbols.Add(new SymbolInfo('≥', null));
			mRecentSymbols.Add(new SymbolInfo('÷', null));
			mRecentSymbols.Add(new SymbolInfo('×', null));
			mRecentSymbols.Add(new SymbolInfo('∞', null));
			mRecentSymbols.Add(new SymbolInfo('µ', null));

			// The read-only wrapper shows later changes to the underlying list and forwards its
			// change notifications, so a control bound to RecentSymbols updates when symbols are
			// added, moved or trimmed.
			mReadOnlyRecentSymbols = new ReadOnlyObservableCollection<SymbolInfo>(mRecentSymbols);
		}

		/// <summary>
		/// Gets a read-only set of recent symbols.
		/// </summary>
		public ReadOnlyObservableCollection<SymbolInfo> RecentSymbols
		{
			get { return mReadOnlyRecentSymbols; }
		}

		/// <summary>
		/// The maximum number of items allowed in the collection of <see cref="RecentSymbols"/>.
		/// </summary>
		public int MaxItems
		{
			get { return mMaxItems; }
			set
			{
				// Negative values are rejected; zero is accepted and means no cap.
				if (value < 0) throw new ArgumentOutOfRangeException("value", value, Resources.ArgumentOutOfRangeException_MustBeNonNegative);
				// Trimming runs only when the value really changes. Lowering the cap from 20 to 5
				// removes the fifteen oldest entries at once, while raising it removes nothing.
				if (mMaxItems != value)
				{
					mMaxItems = value;
					limit();
				}
			}
		}

		/// <summary>
		/// Adds a new symbol to the command's collection of recent symbols.
		/// </summary>
		/// <param name="symbol">A <see cref="SymbolInfo"/> instance to add.  Cannot be <c>null</c>.</param>
		public void AddRecentSymbol(SymbolInfo symbol)
		{
			if (symbol == null) throw new ArgumentNullException("symbol");

			// Copy the symbol and freeze it
			symbol = (SymbolInfo)symbol.Clone();
			// The cloned and frozen instance, not the argument, is what is compared and stored
			// below.
			symbol.Freeze();

			// IndexOf uses the type's Equals, so an existing entry is found only if SymbolInfo
			// treats the clone as equal to it; -1 means it is not present.
			int index = mRecentSymbols.IndexOf(symbol);
			if (index == 0)									return;									// Symbol already the most recent

			// Move keeps the count the same, so no trimming is needed. For example, moving index 3
			// in [a,b,c,d] gives [d,a,b,c].
			if (index > 0) mRecentSymbols.Move(index, 0);	// Symbol exists, move to front (shift others down)
			else
			{
				mRecentSymbols.Insert(0, symbol);			// Symbol does not exist, insert at the front (shift others down)
				// Inserting can push the count one past the cap. With 20 entries and a cap of 20,
				// the new symbol makes 21, and limit drops the last, oldest entry.
				limit();
			}
		}

		/// <summary>
		/// Removes entries from the end, where the least recently used symbols sit, until the count
		/// fits MaxItems, and does nothing when MaxItems is zero.
		/// </summary>
		private void limit()
		{
			if (mMaxItems > 0)
			{
				while(mRecentSymbols.Count > mMaxItems)
				{
					// Removing from the end keeps the remaining entries in order and raises one
					// removal notification per item.
					mRecentSymbols.RemoveAt(mRecentSymbols.Count - 1);
				}
			}
		}
	}
}
