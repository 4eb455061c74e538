/*
 * Provides the document-editing pane's internal behaviour: it builds the right-click menu, tracks
 * the reading position per project, and applies the project's page setup. It also computes where
 * the text area starts on screen, and runs highlighting and format painting as two mutually
 * exclusive modes that share the editor cursor. Format painting happens in two stages:
 * copySelectionFormat stores the selection's styles in fields, and formatPaintSelection later
 * writes them onto the word or range under the caret. When a diagram image is resized, the
 * editor's stretch is undone and the diagram is rendered again at the new size. Project changes
 * rebind the page-setup listener and the style monitor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Utils;
using DevExpress.Xpf.RichEdit;
using DevExpress.Xpf.RichEdit.Views;
using Ralbevio.LannoRex.Dna.Diagram;
using Ralbevio.LannoRex.Dna.UI.Commands;
using Ralbevio.LannoRex.Dna.UI.Diagram;
using Color=System.Drawing.Color;
using Image=System.Drawing.Image;

namespace Ralbevio.LannoRex.Dna.UI
{
	internal sealed partial class DocumentEditor : ContentPane, IWeakEventListener
	{
		#region Private Methods

		/// <summary>
		/// Each call builds new controls, so no menu item is shared between menus. The simple
		/// variant offers only clipboard commands. The full variant adds list galleries whose
		/// Project is bound to Context.Project on this pane, so they follow a project switch
		/// without being rebuilt.
		/// </summary>
		private IList<object> initializeContextMenuItems( bool simple )
		{
			if( !simple )
			{
				BulletStyleGallery bulletGallery = new BulletStyleGallery();
				bulletGallery.SetBinding( ListStyleGallery.ProjectProperty, new Binding( "Context.Project" ) { Source = this } );

				NumberingStyleGallery numberingGallery = new NumberingStyleGallery();
				numberingGallery.SetBinding( ListStyleGallery.ProjectProperty, new Binding( "Context.Project" ) { Source = this } );

				return new object[]
					{
						new ActiproSoftware.Windows.Controls.Ribbon.Controls.Button( ApplicationCommands.Cut ),
						new ActiproSoftware.Windows.Controls.Ribbon.Controls.Button( ApplicationCommands.Copy ),
						new ActiproSoftware.Windows.Controls.Ribbon.Controls.Button( ApplicationCommands.Paste ),
						new ActiproSoftware.Windows.Controls.Ribbon.Controls.Separator(),
						new ActiproSoftware.Windows.Controls.Ribbon.Controls.Button( DocumentCommands.ShowFontDialog ),
						new ActiproSoftware.Windows.Controls.Ribbon.Controls.Button( DocumentCommands.ShowParagraphDialog ),
						new ActiproSoftware.Windows.Controls.Ribbon.Controls.SplitButton( EditingCommands.ToggleBullets )
							{
								PopupContent	= new StackPanel()
									{
										Children	=
											{
												bulletGallery,
												new ActiproSoftware.Windows.Controls.Ribbon.Controls.Separator(),
												new ActiproSoftware.Windows.Controls.Ribbon.Controls.Menu()
													{
														Items	=
															{
																new ActiproSoftware.Windows.Controls.Ribbon.Controls.Button( DocumentCommands.EditListSetup ),
															},
													},
											},
									},
							},
						new ActiproSoftware.Windows.Controls.Ribbon.Controls.SplitButton( EditingCommands.ToggleNumbering )
							{
								PopupContent	= new StackPanel()
									{
										Children	=
											{
												numberingGallery,
												new ActiproSoftware.Windows.Controls.Ribbon.Controls.Separator(),
												new ActiproSoftware.Windows.Controls.Ribbon.Controls.Menu()
													{
														Items	=
															{
																new ActiproSoftware.Windows.Controls.Ribbon.Controls.Button( DocumentCommands.SetListNumbering ),
																new ActiproSoftware.Windows.Controls.Ribbon.Controls.Button( DocumentCommands.EditListSetup ),
															},
													},
											},
									},
							},
						new ActiproSoftware.Windows.Controls.Ribbon.Controls.Separator(),
						new ActiproSoftware.Windows.Controls.Ribbon.Controls.Button( DocumentCommands.SpellCheck ),
						new ActiproSoftware.Windows.Controls.Ribbon.Controls.Separator(),
						new ActiproSoftware.Windows.Controls.Ribbon.Controls.Button( DocumentCommands.InsertHyperlink ),
						new ActiproSoftware.Windows.Controls.Ribbon.Controls.Button( DocumentCommands.InsertTable ),
						new ActiproSoftware.Windows.Controls.Ribbon.Controls.Separator(),
						new ActiproSoftware.Windows.Controls.Ribbon.Controls.Button( DocumentCommands.ShowPictureProperties ),
						new ActiproSoftware.Windows.Controls.Ribbon.Controls.Button( DocumentCommands.EditDiagram ),
					}.ToArray();
			}
			else
				return new object[]
					{
						new ActiproSoftware.Windows.Controls.Ribbon.Controls.Button( ApplicationCommands.Cut ),
						new ActiproSoftware.Windows.Controls.Ribbon.Controls.Button( ApplicationCommands.Copy ),
						new ActiproSoftware.Windows.Controls.Ribbon.Controls.Button( ApplicationCommands.Paste ),
					}.ToArray();
		}
		
		/// <summary>
		/// The position is recorded only when the stored state belongs to the current project.
		/// Otherwise a fresh ProjectState replaces it and nothing is recorded on this call; the
		/// next call records into the new state.
		/// </summary>
		private void saveCurrentDocumentPosition()
		{
			if( Context == null )
				return;
			
			if( ( mProjectState != null ) && mProjectState.MatchesProject( Context.Project ) )
			{
				if( DocumentId.HasValue && !IsDisposed )
					mProjectState.UpdatePosition( DocumentId.Value, this );
			}
			else
				mProjectState = new ProjectState( Context.Project );
		}
		
		/// <summary>
		/// The order matters: the page setup changes the section margins and page width, the zoom
		/// reacts to the new page, and the left margin is derived from both.
		/// </summary>
		private void applyPageFormat( bool keepUndoStack )
		{
			if( ( Context == null ) || ( Context.Project == null ) )
				return;
			
			DocumentUtility.ApplyPageSetup( editor, Context.Project.PageSetup, Context.Project.DefaultTabSize, keepUndoStack );
			
			UpdateZoom();
			
			updateTextAreaLeftMargin();
		}

		/// <summary>
		/// The answer comes entirely from whichever handlers of the query event set State on the
		/// shared arguments.
		/// </summary>
		private bool getIsSecondaryEditor()
		{
			QueryStateEventArgs e = new QueryStateEventArgs();
			OnQueryIsSecondaryEditor( e );
			return e.State;
		}

		#region Highlighting

		/// <summary>
		/// Highlighting and format painting never run together: starting one stops the other first,
		/// so the cursor override and the started/stopped events stay paired.
		/// </summary>
		private void startHighlighting()
		{
			if( mIsHighlighting )
				return;

			stopFormatPainter();

			mIsHighlighting = true;
			editor.OverrideCursor = HighlightCursor;

			OnHighlightingStarted( EventArgs.Empty );
		}

		private void stopHighlighting()
		{
			if( !mIsHighlighting )
				return;

			editor.OverrideCursor = null;

			mIsHighlighting = false;

			OnHighlightingStopped( EventArgs.Empty );
		}

		#endregion

		#region Format Painting

		/// <summary>
		/// When skipStyleCapture is true, the formatting captured by an earlier copySelectionFormat
		/// call stays in the fields and is painted again.
		/// </summary>
		private void startFormatPainter( bool skipStyleCapture )
		{
			if( mIsFormatPainting )
				return;

			stopHighlighting();

			mIsFormatPainting = true;
			if( !skipStyleCapture )
				copySelectionFormat();
			editor.OverrideCursor = FormatPainterCursor;

			OnFormatPainterStarted( EventArgs.Empty );
		}

		/// <summary>
		/// Both project-style fields become null when the selection has no style or when the
		/// matching project item is not of the expected style type. The direct character, paragraph
		/// and list formatting is captured separately, and the list type and level come back
		/// through out parameters.
		/// </summary>
		private void copySelectionFormat()
		{
			using( IDisposableParagraphProperties pUpdate = editor.CreateParagraphUpdate( editor.SelectionRange ) )
			{
				// Reading Style from an update object is used here only to inspect the selection,
				// and disposing the update ends it.
				DevExpress.XtraRichEdit.API.Native.ParagraphStyle style = pUpdate.Style;
				if( style != null )
					mFormatPaintParaProjectStyle = StyleUtility.FindProjectStyle( Context.Project, style ) as ParagraphStyle;
				else
					mFormatPaintParaProjectStyle = null;
			}

			using( IDisposableCharacterProperties cUpdate = editor.CreateCharacterUpdate( editor.SelectionRange ) )
			{
				DevExpress.XtraRichEdit.API.Native.CharacterStyle style = cUpdate.Style;
				if( style != null )
					mFormatPaintCharProjectStyle = StyleUtility.FindProjectStyle( Context.Project, style ) as CharacterStyle;
				else
					mFormatPaintCharProjectStyle = null;
			}

			mFormatPaintCharStyle = DocumentUtility.GetCharacterStyle( editor, editor.Document.Selection );
			mFormatPaintParaStyle = DocumentUtility.GetParagraphStyle( editor, editor.Document.Selection );
			mFormatPaintListStyle = DocumentUtility.GetListStyle( editor, editor.Document.Selection, out mFormatPaintListType, out mFormatPaintListLevel );
		}

		private void stopFormatPainter()
		{
			if( !mIsFormatPainting )
				return;

			editor.OverrideCursor = null;
			mIsFormatPainting = false;

			OnFormatPainterStopped( EventArgs.Empty );
		}

		#endregion

		/// <summary>
		/// The highlight acts as a toggle. If the whole selection already carries the current
		/// highlight color, it is cleared to Color.Empty; otherwise that color is applied. A null
		/// BackColor never matches, so it always leads to the color being set.
		/// </summary>
		private void highlightSelection()
		{
			Color setToColor = DocumentUtility.ToDrawingColor( DocumentCommands.SetCurrentHighlightColor.CurrentBrush.Color );
			Color setColor;

			using( editor.CreateUpdate() )
			{
				using( IDisposableCharacterProperties cUpdate = editor.CreateCharacterUpdate( editor.Document.Selection ) )
				{
					if( cUpdate.BackColor != null && cUpdate.BackColor.Value == setToColor )
						setColor = Color.Empty;
					else
						setColor = setToColor;
				
					cUpdate.BackColor = setColor;
				}
				
				// The selection is collapsed to its start so the new background is visible instead
				// of being hidden under the selection highlight. This happens inside the same
				// batched update.
				editor.Select( editor.SelectionStart, 0 );
			}
			
			invalidateSelection( true );
		}

		/// <summary>
		/// With a collapsed caret, the target is the word around it. Paragraph formatting is
		/// written only when the target passes the whole-paragraph check, while list and character
		/// formatting are always applied. All changes are batched in one editor update.
		/// </summary>
		private void formatPaintSelection()
		{
			using( editor.CreateUpdate() )
			{
				// select the surrounding word(s)
				DocumentRange selRange = getSurroundingWordRange();
				
				// apply paragraph formatting
				if( isOneOrMoreParagraphs( selRange ) )
				{
					// apply the paragraph style
					if( mFormatPaintParaProjectStyle != null
						&& ( mFormatPaintParaProjectStyle as ProjectItem ).Project == Context.Project
						&& Context.Project.DocumentStyles.Contains( mFormatPaintParaProjectStyle ) )
					{
						// The stored project style is reused only if it still belongs to the
						// current project and is still in its DocumentStyles, so a deleted style
						// or a project switch makes painting skip it.
						DevExpress.XtraRichEdit.API.Native.ParagraphStyle style = StyleUtility.FindControlStyle( editor, mFormatPaintParaProjectStyle );
						if( style != null )
						{
							using( IDisposableParagraphProperties pUpdate = editor.CreateParagraphUpdate( selRange ) )
							{
								// Resetting first clears the target's direct paragraph formatting,
								// so only the painted style and the direct formatting captured
								// with it remain.
								pUpdate.Reset();
								pUpdate.Style = style;
							}
						}
					}

					// apply additional direct paragraph formatting
					if( mFormatPaintParaStyle != null )
						DocumentUtility.ApplyParagraphStyleToDocument( editor, selRange, mFormatPaintParaStyle );
				}
                
				// apply list formatting
				if( mFormatPaintListStyle != null )
					DocumentUtility.ApplyListStyle( editor, selRange, mFormatPaintListType, mFormatPaintListLevel, mFormatPaintListStyle, false );
				
				// apply character styles
				if( mFormatPaintCharProjectStyle != null
					&& ( mFormatPaintCharProjectStyle as ProjectItem ).Project == Context.Project
					&& Context.Project.DocumentStyles.Contains( mFormatPaintCharProjectStyle ) )
				{
					DevExpress.XtraRichEdit.API.Native.CharacterStyle style = StyleUtility.FindControlStyle( editor, mFormatPaintCharProjectStyle );
					if( style != null )
					{
						// reset direct character formatting
						using( IDisposableCharacterProperties cUpdate = editor.CreateCharacterUpdate( selRange ) )
						{
							// Assigning the default character style before the painted style is
							// how direct character formatting is reset, as noted above.
							cUpdate.Style = editor.Document.CharacterStyles[ StyleUtility.DefaultCharacterStyleName ];
							cUpdate.Style = style;
						}
					}
				}
				else if( mFormatPaintParaProjectStyle != null
					&& ( mFormatPaintParaProjectStyle as ProjectItem ).Project == Context.Project
					&& Context.Project.DocumentStyles.Contains( mFormatPaintParaProjectStyle ) )
				{
					// When no character project style was captured, the character style linked to
					// the painted paragraph style is used instead.
					DevExpress.XtraRichEdit.API.Native.ParagraphStyle paraStyle;
					DevExpress.XtraRichEdit.API.Native.CharacterStyle charStyle;
					StyleUtility.FindControlStyle( editor, mFormatPaintParaProjectStyle, out paraStyle, out charStyle );

					if( charStyle != null )
					{
						// reset direct character formatting
						using( IDisposableCharacterProperties cUpdate = editor.CreateCharacterUpdate( selRange ) )
						{
							cUpdate.Style = editor.Document.CharacterStyles[ StyleUtility.DefaultCharacterStyleName ];
							cUpdate.Style = charStyle;
						}
					}
				}

				// apply additional direct character formatting
				if( mFormatPaintCharStyle != null )
					DocumentUtility.ApplyCharacterStyleToDocument( editor, selRange, mFormatPaintCharStyle, true );

				// invalidate selection
				invalidateSelection( true );
			}
		}
		
		/// <summary>
		/// Overloads that expand a collapsed caret to the whole word under it.
		/// </summary>
		private DocumentRange getSurroundingWordRange()
		{
			return getSurroundingWordRange( editor.SelectionRange );
		}
		
		/// <summary>
		/// Any range with a length is returned unchanged. The caret must be strictly inside the
		/// paragraph, because a caret at the paragraph start is excluded. The text length must
		/// equal the range length minus one, which accounts for the paragraph mark. Example: in
		/// "foo bar" with the caret at offset 5, charPos is 5 ('a'). The backward scan stops at the
		/// space at 3, so wordStart is 4. The forward scan reaches the end, so wordEnd is 6. The
		/// result is a range at paragraph start + 4 with length 3, covering "bar".
		/// </summary>
		private DocumentRange getSurroundingWordRange( DocumentRange range )
		{
			// only do something if there's no current selection
			if( range.Length == 0 )
			{
				// get paragraph the selection is currently in
				DevExpress.XtraRichEdit.API.Native.Paragraph para = editor.Document.GetParagraph( range.Start );
				
				// only do something if the character offset falls within this paragraph
				if( ( range.Start > para.Range.Start ) && ( range.Start < para.Range.End ) )
				{
					// get paragraph text
					string s = editor.Document.GetText( para.Range );
					
					// only do something if the paragraph text doesn't contain a return symbol
					if( s.Length == ( para.Range.Length - 1 ) )
					{
						// determine current character position
						int charPos = range.Start.ToInt() - para.Range.Start.ToInt();
						
						// only do something if the char pos is valid
						if( ( charPos >= 0 ) && ( charPos < s.Length ) && isWordCharacter( s[ charPos ] ) )
						{
							// determine word bounds
							int wordStart = 0;
							// Both bounds default to the text ends, so a word touching the start
							// or end of the paragraph still gets a bound.
							int wordEnd = s.Length - 1;
							
							for( int i = charPos - 1; i >= 0; i-- )
							{
								// check for a non-word character
								if( !isWordCharacter( s[ i ] ) )
								{
									wordStart = i + 1;
									break;
								}
							}
							
							for( int i = charPos + 1; i < s.Length; i++ )
							{
								// check for a non-word character
								if( !isWordCharacter( s[ i ] ) )
								{
									wordEnd = i - 1;
									break;
								}
							}
							
							// only do something if we found a valid word
							if( ( wordStart < charPos ) && ( wordEnd >= charPos ) )
								return editor.Document.CreateRange( wordStart + para.Range.Start.ToInt(), wordEnd - wordStart + 1 );
						}
					}
				}
			}
			
			// return unmodified range
			return range;
		}

		private static bool isWordCharacter( char c )
		{
			// Only letters and digits count, so underscores, hyphens and apostrophes end a word.
			return char.IsLetterOrDigit( c );
		}

		private void resetDocumentDirty()
		{
			// IsDirty is also set directly, so it is false even if no ModifiedChanged notification
			// follows this assignment.
			editor.Modified = false;
			IsDirty = false;
		}

		public void UpdateTextMargin()
		{
			updateTextAreaLeftMargin();
		}

		/// <summary>
		/// Computes, in screen pixels, where the text area starts inside the editor and publishes
		/// it through the read-only TextAreaLeftMargin property. Only section 0's margins are used,
		/// for every page.
		/// </summary>
		private void updateTextAreaLeftMargin()
		{
			if( IsDisposed )
				return;
			
			double leftMargin = 0;
			
			switch( editor.ActiveViewType )
			{
				case RichEditViewType.PrintLayout:
				{
					// take into account the margin taken by the vertical ruler
					double offsetWidth;
					if( ( editor.VerticalRuler != null ) && ( editor.VerticalRuler.Visibility == Visibility.Visible ) )
						offsetWidth = editor.VerticalRuler.ActualWidth;
					else
						offsetWidth = 0;
					
					// center the doc if it's smaller than view area
					double centerWidth = 0;
					// The page width is taken from the first cached page element. When no page is
					// cached yet, the document is treated as not centered.
					XpfPrintLayoutView layoutView = editor.ActiveView as XpfPrintLayoutView;
					if( ( layoutView != null ) && ( layoutView.Adapter != null ) && ( layoutView.Adapter.PageElementCache != null ) && ( layoutView.Adapter.PageElementCache.Count > 0 ) )
					{
						// calculate document area width
						KeyValuePair<int, CacheElement> pair = layoutView.Adapter.PageElementCache.First();
						CacheElement pageElementCache = pair.Value;
						System.Drawing.Rectangle pageBounds = pageElementCache.Page.ClientBounds;
						// The page's client width plus both section margins gives the full page
						// width in document units; this is converted to pixels and scaled by the
						// zoom.
						double docWidth = DocumentUtility.DocumentUnitsToPixels( pageBounds.Width + editor.Document.Sections[ 0 ].Margins.Left + editor.Document.Sections[ 0 ].Margins.Right) * editor.ActiveView.ZoomFactor;
						
						// determine vertical scroll bar width
						double viewWidth;
						if( ( editor.VerticalScrollBar != null ) && ( editor.VerticalScrollBar.Visibility == Visibility.Visible ) )
							viewWidth = editor.VerticalScrollBar.ActualWidth;
						else
							viewWidth = 0;
						
						// center
						if( docWidth < ( editor.ActualWidth - offsetWidth - viewWidth ) )
							centerWidth = ( editor.ActualWidth - offsetWidth - viewWidth - docWidth ) / 2;
					}
					
					// add page margins
					leftMargin += DocumentUtility.DocumentUnitsToPixels( editor.Document.Sections[ 0 ].Margins.Left );
					
					// subtract horizontal scroll amount
					if( editor.HorizontalScrollBar != null )
						leftMargin -= DocumentUtility.DocumentUnitsToPixels( editor.HorizontalScrollBar.Value );
					
					// add fixed offset when the page is not centered
					if( centerWidth == 0 )
						leftMargin += 8;
					
					// adjust for zoom
					if( editor.ActiveView != null )
						leftMargin *= editor.ActiveView.ZoomFactor;
					
					// add residual vertical ruler offset
					leftMargin += offsetWidth;
					
					// add residual centering margin
					leftMargin += centerWidth;
					
					break;
				}

				// Draft view has no page margin: the result is the negative scroll offset, scaled
				// by the zoom, plus the view's left padding.
				case RichEditViewType.Draft:
				{
					// subtract horizontal scroll amount
					if( editor.HorizontalScrollBar != null )
						leftMargin -= DocumentUtility.DocumentUnitsToPixels( editor.HorizontalScrollBar.Value );
					
					// adjust for zoom
					if( editor.ActiveView != null )
						leftMargin *= editor.ActiveView.ZoomFactor;
					
					// add draft view padding
					XpfDraftView draftView = editor.ActiveView as XpfDraftView;
					if( draftView != null )
						leftMargin += draftView.Padding.Left;
					
					break;
				}

				// Other views only add their left padding and ignore scrolling and zoom.
				default:
				{
					// add padding
					XpfSimpleView simpleView = editor.ActiveView as XpfSimpleView;
					if( simpleView != null )
						leftMargin += simpleView.Padding.Left;
					
					break;
				}
			}
			
			SetValue( TextAreaLeftMarginPropertyKey, leftMargin );
		}

		protected override void BindToProject( Project oldProject, Project project )
		{
			// just to be sure as sometimes this gets executed when the object is already disposed
			// there is a race condition somewhere around the project unload process
			if( IsDisposed )
				return;

			// refresh
			this.CoerceValue( IsReadOnlyProperty );
			
			// remove listeners
			if( mLastProject != null )
			{
				// The old project's PageSetup listener is removed before the new one is added, so
				// a project that is no longer shown cannot trigger page formatting here.
				PropertyChangedEventManager.RemoveListener( mLastProject, this, "PageSetup" );
			}

			// dispose existing monitor
			if( mStyleMonitor != null )
			{
				// A style monitor lives only as long as its project binding: it is disposed on
				// every rebind and recreated only when there is a new project.
				mStyleMonitor.Dispose();
				mStyleMonitor = null;
			}

			// add listeners
			if( project != null )
			{
				mStyleMonitor = new StyleMonitor( this, project );
				
				PropertyChangedEventManager.AddListener( project, this, "PageSetup" );
			}

			// Stored so the next rebind knows which project to detach from, since the oldProject
			// argument is not used for that.
			mLastProject = project;
			
			// reinit
			LoadEmptyDocument( null );
		}

		/// <summary>
		/// The diagram is rendered to a bitmap at the requested size, where a null width or height
		/// becomes NaN. The bitmap is encoded as PNG in memory and loaded as a System.Drawing
		/// image. It is tagged with the diagram so a later resize can find it again. Finally, the
		/// one-character image at documentPosition is swapped for the new one.
		/// </summary>
		private void regenerateDiagram( RichEditImage richEditImage, DocumentPosition documentPosition, double? width, double? height, DiagramInfo diagram )
		{
			// get image dimensions
			DiagramUI.GetDiagramImageSize( diagram, double.NaN );
			BitmapSource bitmap = DiagramUI.GetDiagramImage( diagram, width ?? double.NaN, height ?? double.NaN, double.NaN, true );

			// create a bitmap source from the data
			Image image;
			using( MemoryStream outStream = new MemoryStream() )
			{
				PngBitmapEncoder encoder = new PngBitmapEncoder();
				encoder.Frames.Add( BitmapFrame.Create( bitmap ) );
				encoder.Save( outStream );
				// The stream is rewound after Save, because FromStream reads from the current
				// position.
				outStream.Seek( 0, SeekOrigin.Begin );
				using( Image streamImage = System.Drawing.Image.FromStream( outStream ) )
					image = new System.Drawing.Bitmap( streamImage );
			}
			
			// Without this attachment, editor_ImageResized would no longer recognise the new image
			// as a diagram.
			ImageAttachment.SetAttachment( image, diagram );

			// replace the diagram
			using( editor.CreateUpdate() )
			{
				// Deleting and inserting inside one update makes the swap a single batched change
				// at the same position.
				editor.Document.Delete( editor.Document.CreateRange( documentPosition, 1 ) );
				editor.Document.InsertImage( documentPosition, image );
			}
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// The ValueChanged handler moves from the previously captured scroll bar to the current
		/// one. Repeated Loaded events therefore never leave two subscriptions, and scrolling keeps
		/// the left margin current.
		/// </summary>
		private void editor_Loaded( object sender, RoutedEventArgs e )
		{
			// remove event handler
			if( mLastHScrollBar != null )
				mLastHScrollBar.ValueChanged -= editor_HorizontalScrollBar_ValueChanged;
			
			// grab scrollbar
			mLastHScrollBar = editor.HorizontalScrollBar;
			
			// add event handler
			if( mLastHScrollBar != null )
				mLastHScrollBar.ValueChanged += editor_HorizontalScrollBar_ValueChanged;

			// update bindings
			updateZoomBindings();
			updateTextAreaLeftMargin();

			// initialize spell checking
			initSpellChecking();

			// The saved ignore-all list is given to the checker only when the checker has no
			// entries yet. The cast requires the saved list to be an ArrayList.
			if( SpellChecker != null && mSpellCheckIgnoreAllList != null )
			{
				if( SpellChecker.IgnoreList == null || SpellChecker.IgnoreList.Count == 0 )
					SpellChecker.IgnoreList = (ArrayList)mSpellCheckIgnoreAllList; 
			}
		}

		private void editor_HorizontalScrollBar_ValueChanged( object sender, RoutedPropertyChangedEventArgs<double> e )
		{
			updateTextAreaLeftMargin();
		}

		private void editor_ZoomChanged( object sender, EventArgs e )
		{
			handleEditorZoomed();
		}

		private void editor_SizeChanged( object sender, SizeChangedEventArgs e )
		{
			// The zoom is updated before the margin, because page centering depends on the editor
			// width and the zoom factor.
			UpdateZoom();
			updateTextAreaLeftMargin();
		}

		private void editor_ContentChanged( object sender, EventArgs e )
		{
			// Selection refreshes are suppressed while a document loads and are skipped, not
			// deferred.
			if( mIsLoadingDocument )
				return;

			invalidateSelection( true );
		}

		private void editor_ModifiedChanged( object sender, EventArgs e )
		{
			IsDirty = editor.Modified;
		}

		private void editor_DocumentSelectionChanged( object sender, EventArgs e )
		{
			if( mIsLoadingDocument )
				return;

			// Both updates are queued on the dispatcher, so they run after the editor has finished
			// changing the selection.
			Dispatcher.BeginInvoke( new Action<bool>( invalidateSelection ), true );
			Dispatcher.BeginInvoke( new Action( updatePageInfo ) );
		}

		private void editor_ShowContextMenu( object sender, RichEditorContextMenuEventArgs e )
		{
			// Suggestions are refreshed before the menu opens, so the menu reflects the word under
			// the click.
			updateContextMenuSuggestions();

			// show our context menu
			mContextMenu.Placement = PlacementMode.RelativePoint;
			mContextMenu.HorizontalOffset = e.Point.X;
			mContextMenu.VerticalOffset = e.Point.Y;
			mContextMenu.PlacementTarget = editor;
			// The closing handler removes itself, so each opening pairs exactly one
			// InitializeContextMenu with one UninitializeContextMenu.
			mContextMenu.Closed += mContextMenu_Closed;
			InitializeContextMenu( mContextMenu );
			mContextMenu.IsOpen = true;
		}

		private void mContextMenu_Closed( object sender, RoutedEventArgs e )
		{
			var theMenu = (System.Windows.Controls.ContextMenu)sender;
			theMenu.Closed -= mContextMenu_Closed;
			UninitializeContextMenu( theMenu );
		}

		/// <summary>
		/// Only images tagged with a DiagramInfo are handled. Other images keep the editor's own
		/// resize, and nothing happens while loading or when read-only.
		/// </summary>
		private void editor_ImageResized( object sender, EditorImageEventArgs e )
		{
			if( mIsLoadingDocument || IsReadOnly )
				return;

			// attempt to regenerate the diagram
			DiagramInfo diagram = ImageAttachment.GetAttachment( e.Image.NativeImage ) as DiagramInfo;
			if( diagram != null )
			{
				// The scales are percentages of the image's original size. For example, an
				// original width of 400 with ScaleX 50 gives a target width of 400 × 50 / 100 =
				// 200.
				float scaleWidthPercent = e.ImageProperties.ScaleX;
				float scaleHeightPercent = e.ImageProperties.ScaleY;

				// undo the automatic resizing
				if( editor.Model.History.CanUndo
					&& editor.Model.History.CurrentIndex == e.AssociatedUndoHistoryIndex )
					editor.Model.History.Undo();

				using( editor.CreateUpdate() )
					regenerateDiagram( e.Image, e.ImagePosition, e.Image.SizeInOriginalUnits.Width * scaleWidthPercent / 100, e.Image.SizeInOriginalUnits.Height * scaleHeightPercent / 100, diagram );
			}
		}

		#endregion
	}
}
