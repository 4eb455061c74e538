/*
 * Event data for starting a drag. It carries a required data object and lets handlers set which
 * drag-drop effects are allowed, starting from None.
 */
using System;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI
{
	class BeginDragEventArgs : EventArgs
	{
		private DragDropEffects mAllowedEffects;
		private IDataObject mDataObject;
	
		public BeginDragEventArgs ( IDataObject dataObject )
		{
			if ( dataObject == null ) {
				throw new ArgumentNullException ( "dataObject" );
			}

			this.mDataObject = dataObject;
		}

		public DragDropEffects AllowedEffects
		{
			get
			{
				return mAllowedEffects;
			}
			set
			{
				mAllowedEffects = value;
			}
		}

		public IDataObject Data
		{
			get
			{
				return mDataObject;
			}
		}
	}
}
