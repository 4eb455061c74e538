/*
 * Marks up a revised document in place so that reviewers can see what changed.
 * MarkupChangedDocument works in two passes. It first turns each change offset into a document
 * position, reinserting deleted images along the way. It then inserts the deleted text or a
 * placeholder, highlights insertions, styles deletions, and replaces each changed image with a
 * redrawn bitmap carrying a border or a wash. The annotation helpers insert configured added or
 * changed notes with matching direct formatting. AddMarkupCharacterStyles registers character
 * styles under internal names, and MakeMarkupStyleNamesReadable later renames them to localized
 * names that do not clash with existing ones.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using Ralbevio.LannoRex.Dna.UI.DifferenceAnalysis;
using Ralbevio.LannoRex.Dna.UI.Properties;
using DrawingColor = System.Drawing.Color;
using DrawingImage = System.Drawing.Image;
using DrawingPen = System.Drawing.Pen;
using DrawingBitmap = System.Drawing.Bitmap;
using DrawingGraphics = System.Drawing.Graphics;
using DrawingBrush = System.Drawing.Brush;
using DrawingSolidBrush = System.Drawing.SolidBrush;
using DrawingRectangle = System.Drawing.Rectangle;
using DrawingImaging = System.Drawing.Imaging;

namespace Ralbevio.LannoRex.Dna.UI
{
	using CharacterStyle = DevExpress.XtraRichEdit.API.Native.CharacterStyle;
	using ParagraphStyle = DevExpress.XtraRichEdit.API.Native.ParagraphStyle;

	/// <summary>
	/// Defines various utilities for setting up a document for use as markup.
	/// </summary>
	internal static class MarkupHelper
	{
		/// <summary>
		/// Internal style names used while the markup styles are created;
		/// MakeMarkupStyleNamesReadable later looks them up by exactly these strings to rename
		/// them.
		/// </summary>
		internal const string AddedAnnotationStyleName = "ADDEDANNOTATION"+"\u038c";
		internal const string ChangedAnnotationStyleName = "CHANGEDANNOTATION"+"\u038c";
		private const string DeletedPlaceholderStyleName = "DELETEDPLACEHOLDER"+"\u038c";
		/// <summary>
		/// Alpha values are on the 0–255 ARGB scale; the border width is in 96 dpi units and is
		/// scaled down for small images in markupImages.
		/// </summary>
		private const int ImageMarkupBorderOpacity = 200;
		private const float ImageMarkupBorderWidth = 10f;
		private const int SmallImageWashTransparency = 100;
		internal static readonly DrawingColor AddedAnnotationColor = DrawingColor.FromArgb( 0xff, 0x00, 0x00 );
		internal static readonly DrawingColor ChangedAnnotationColor = DrawingColor.FromArgb( 0x00, 0xb0, 0xf0 );
		internal static readonly DrawingColor AddedTextBackColor = DrawingColor.FromArgb( 0xff, 0xff, 0x00 );
		internal static readonly DrawingColor DeletedTextColor = DrawingColor.FromArgb( 0x00, 0xb0, 0x50 );
		private static readonly DrawingColor DeletedPlaceholderColor = DrawingColor.FromArgb( 0xff, 0x00, 0x00 );
		/// <summary>
		/// Partly transparent white laid over deleted images that get a border, so they look faded
		/// behind the frame.
		/// </summary>
		private static readonly DrawingColor DeletedImageWashColor = DrawingColor.FromArgb( 0x50, 0xff, 0xff, 0xff );

		/// <summary>
		/// Inserts the configured added-annotation text at the position, padded or trimmed to fit
		/// the text before it; an empty setting inserts nothing.
		/// </summary>
		[SuppressMessage( "Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "TXTextControl.Selection.set_Text(System.String)" )]
		internal static void InsertAddedAnnotation( RichEditorPlus editor, DirectProjectSettings settings, DocumentPosition position )
		{
			string annotation = settings.NewAnnotation;
			if( !String.IsNullOrEmpty( annotation ) )
			{
				// Trimming can empty an annotation made only of whitespace, so the length is
				// checked again before inserting.
				AdjustAnnotationWhitespace( editor, position, ref annotation );
				if( !String.IsNullOrEmpty( annotation ) )
				{
					DocumentRange range = editor.Document.InsertText( position, annotation );
					FormatAddedAnnotation( editor, range );
				}
			}
		}

		/// <summary>
		/// Gives the annotation exactly one kind of start: with a leading space after a
		/// non-whitespace character, otherwise with no leading whitespace. Example: after "abc",
		/// "[new]" becomes " [new]"; at document start or after a space, "  [new]" becomes "[new]".
		/// </summary>
		private static void AdjustAnnotationWhitespace( RichEditorPlus editor, DocumentPosition position, ref string annotation )
		{
			// add space to start of annotation if text exists before it
			bool textBeforeIsNonWhitespace;
			if( position > editor.Document.Range.Start )
			{
				// Reads the single character just before the insertion point; this is only done
				// when the position is past the document start, so position - 1 is valid.
				string textBefore = editor.Document.GetText( editor.Document.CreateRange( position.ToInt() - 1, 1 ) );
				// An empty result is treated like whitespace, so no space is added.
				if( textBefore.Length == 0 )
					textBeforeIsNonWhitespace = false;
				else
					textBeforeIsNonWhitespace = !char.IsWhiteSpace( textBefore[ 0 ] );
			}
			else
				textBeforeIsNonWhitespace = false;
			if( textBeforeIsNonWhitespace )
			{
				// The annotation is non-empty here because both callers reject empty strings
				// before calling.
				if( !char.IsWhiteSpace( annotation[ 0 ] ) )
					annotation = " " + annotation;
			}
			else if( annotation.Length > 0 && char.IsWhiteSpace( annotation[ 0 ] ) )
			{
				// Strips every leading whitespace character, not just one, and may leave an empty
				// string.
				StringBuilder outputAnnotation = new StringBuilder( annotation );
				while( outputAnnotation.Length > 0 && char.IsWhiteSpace( outputAnnotation[ 0 ] ) )
					outputAnnotation.Remove( 0, 1 );
				annotation = outputAnnotation.ToString();
			}
		}

		/// <summary>
		/// Applies bold, italic and the added colour as direct formatting, matching the look of the
		/// added annotation style from AddMarkupCharacterStyles.
		/// </summary>
		internal static void FormatAddedAnnotation( RichEditorPlus editor, DocumentRange range )
		{
			CharacterProperties cp = editor.Document.BeginUpdateCharacters( range );
			cp.Bold = true;
			cp.Italic = true;
			cp.ForeColor = AddedAnnotationColor;
			editor.Document.EndUpdateCharacters( cp );
		}

		/// <summary>
		/// Same flow as InsertAddedAnnotation, but uses the changed-annotation setting and colour.
		/// </summary>
		[SuppressMessage( "Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "TXTextControl.Selection.set_Text(System.String)" )]
		internal static void InsertChangedAnnotation( RichEditorPlus editor, DirectProjectSettings settings, DocumentPosition position )
		{
			string annotation = settings.ChangedAnnotation;
			if( !String.IsNullOrEmpty( annotation ) )
			{
				AdjustAnnotationWhitespace( editor, position, ref annotation );
				if( !String.IsNullOrEmpty( annotation ) )
				{
					DocumentRange range = editor.Document.InsertText( position, annotation );
					FormatChangedAnnotation( editor, range );
				}
			}
		}

		/// <summary>
		/// Direct formatting matching the changed annotation style: bold, italic, changed colour.
		/// </summary>
		internal static void FormatChangedAnnotation( RichEditorPlus editor, DocumentRange range )
		{
			CharacterProperties cp = editor.Document.BeginUpdateCharacters( range );
			cp.Bold = true;
			cp.Italic = true;
			cp.ForeColor = ChangedAnnotationColor;
			editor.Document.EndUpdateCharacters( cp );
		}

		/// <summary>
		/// Creates one character style per internal markup name, each based on the character style
		/// that goes with the project's Normal style, then applies bold, italic and the matching
		/// colour.
		/// </summary>
		internal static void AddMarkupCharacterStyles( RichEditorPlus editor, Project project )
		{
			string[] styleNames = new string[] { AddedAnnotationStyleName, ChangedAnnotationStyleName };
			// Indexed in step with styleNames: entry i builds the formatting for styleNames[i], so
			// both arrays must stay the same length and order.
			Func<CharacterStyleInfo>[] imagePropertiesFactory = new Func<CharacterStyleInfo>[]
			{
				() => new CharacterStyleInfo {
					TextColor = DocumentUtility.ToColorInfo( AddedAnnotationColor ),
					IsBold = true,
					IsItalic = true
				},
				() => new CharacterStyleInfo {
					TextColor = DocumentUtility.ToColorInfo( ChangedAnnotationColor ),
					IsBold = true,
					IsItalic = true
				}
			};
			for( int i = 0; i < styleNames.Length; i++ )
			{
				CharacterStyle style = editor.Document.CharacterStyles.CreateNew();
				style.Name = styleNames[ i ];
				ParagraphStyle normalStyle;
				CharacterStyle parentStyle;
				// The lookup runs on every pass, and only the character style it returns is used,
				// as the parent.
				StyleUtility.FindControlStyle( editor, (Ralbevio.LannoRex.Dna.ParagraphStyle)project.GetStandardStyle( StandardStyleId.Normal ), out normalStyle, out parentStyle );
				style.Parent = parentStyle;
				// The style is added to the document before its formatting is applied.
				editor.Document.CharacterStyles.Add( style );
				CharacterStyleInfo properties = imagePropertiesFactory[ i ]();
				StyleUtility.ApplyCharacterFormattingToStyle( style, properties );
			}
		}

		/// <summary>
		/// Give styles that users may be interested in more freindly names
		/// </summary>
		internal static void MakeMarkupStyleNamesReadable( RichEditorPlus editor, HashSet<string> allStyleNames )
		{
			// Added is renamed before changed, so the added style gets the default name first when
			// both defaults are free.
			replaceStyleName( editor, allStyleNames, AddedAnnotationStyleName, Resources.Spec_AddedAnnotationStyleName_Default, Resources.Spec_AddedAnnotationStyleName_FallbackFormat );
			replaceStyleName( editor, allStyleNames, ChangedAnnotationStyleName, Resources.Spec_ChangedAnnotationStyleName_Default, Resources.Spec_ChangedAnnotationStyleName_FallbackFormat );
		}

		/// <summary>
		/// Picks the first free name and renames the first character style and the first paragraph
		/// style carrying oldName. If the default is taken, numbering starts at 2, because the
		/// index is incremented before the first format: a taken default gives format(2), then
		/// format(3), and so on. The chosen name is added to allStyleNames, so a later call cannot
		/// pick it again.
		/// </summary>
		private static void replaceStyleName( RichEditorPlus editor, HashSet<string> allStyleNames, string oldName, string newNameDefault, string newNameFallbackFormat )
		{
			string newName = newNameDefault;
			int fallbackIndex = 1;
			while( allStyleNames.Contains( newName ) )
			{
				fallbackIndex++;
				newName = String.Format( CultureInfo.CurrentCulture, newNameFallbackFormat, fallbackIndex );
			}
			allStyleNames.Add( newName );
			foreach( CharacterStyle characterStyle in editor.Document.CharacterStyles )
			{
				if( characterStyle.Name == oldName )
				{
					characterStyle.Name = newName;
					break;
				}
			}
			foreach( ParagraphStyle paragraphStyle in editor.Document.ParagraphStyles )
			{
				if( paragraphStyle.Name == oldName )
				{
					paragraphStyle.Name = newName;
					break;
				}
			}
		}

		/// <summary>
		/// Uses this document as markup for the specified document; returns an array of ChangeInfo indicating where markup
		/// was performed.
		/// </summary>
		/// <param name="includeDeletedText">Whether to keep the deleted text in the forked document. When <c>false</c>, a placeholder is used for deleted text instead.</param>
		/// <param name="preMarkupCallback">A callback invoked once, after <paramref name="startPosition"/> has been read, but before markup has been placed</param>
		/// <param name="postMarkupCallback">A callback invoked for all documents after having markup placed, called once per changed range</param>
		internal static MarkupDocumentChangeInfo[] MarkupChangedDocument( SubDocument document, DocumentPosition startPosition, IList<ChangeInfo> changes, IList<ImageChangeInfo> imageChanges, bool includeDeletedText, Action<SubDocument, DocumentPosition> preMarkupCallback, Action<SubDocument, DocumentRange, ChangeType> postMarkupCallback )
		{
			// A null image list is treated as empty, so images and the image loops simply do
			// nothing.
			if( imageChanges == null )
				imageChanges = new ImageChangeInfo[ 0 ];
			// Change and image offsets are relative to the start position, so this absolute offset
			// is added to every one of them.
			int startFixed = startPosition.ToInt();
			List<MarkupDocumentChangeInfo> finalChanges = new List<MarkupDocumentChangeInfo>();
			string deletedTextPlaceholder = Resources.Spec_DeletedTextPlaceholder;
			// These three arrays are indexed in step with changes or imageChanges; images[i] stays
			// null for any image change that was not found or not shown.
			DocumentPosition[] positions = new DocumentPosition[ changes.Count ];
			DocumentImage[] images = new DocumentImage[ imageChanges.Count ];
			MarkupDeletedTextPlaceholderOffsetInfo[] deletedPlaceholderOffsetInfoArray = new MarkupDeletedTextPlaceholderOffsetInfo[ changes.Count ];
			int nextImageChangeToProcess = 0;
			int totalImageTextOffset = 0;
			// First pass: every change position, and every placeholder padding decision, is taken
			// before any text is inserted, so each reflects the unmodified text plus only the
			// deleted images reinserted so far. Image changes up to each change's offset are
			// processed first, and totalImageTextOffset counts the characters those reinserted
			// images added.
			for( int i = 0; i < positions.Length; i++ )
			{
				processImageChanges( document, changes[ i ].StartIndex, imageChanges, startFixed, images, includeDeletedText, ref nextImageChangeToProcess, ref totalImageTextOffset );
				positions[ i ] = document.CreatePosition( startFixed + changes[ i ].StartIndex + totalImageTextOffset );
				// Placeholder padding depends on the characters around the deletion point, so it
				// is measured now, before neighbouring insertions can change them.
				if( changes[ i ].ChangeType == ChangeType.Deletion && !includeDeletedText )
					deletedPlaceholderOffsetInfoArray[ i ] = FindDeletedPlaceholderOffsets( document, positions[ i ] );
			}
			// Uses the document end as the bound so that image changes after the last text change
			// are processed too.
			processImageChanges( document, document.Range.End.ToInt(), imageChanges, startFixed, images, includeDeletedText, ref nextImageChangeToProcess, ref totalImageTextOffset );
			List<MarkupDocumentChangeInfo> insertedChanges = new List<MarkupDocumentChangeInfo>();
			List<MarkupDocumentChangeInfo> deletedChanges = new List<MarkupDocumentChangeInfo>();
			// Second pass: builds the result list and inserts deleted text or placeholders;
			// highlighting waits until every insertion is done.
			for( int i = 0; i < positions.Length; i++ )
			{
				ChangeInfo change = changes[ i ];
				DocumentPosition position = positions[ i ];
				if( change.ChangeType == ChangeType.Insertion )
				{
					MarkupDocumentChangeInfo finalChange = new MarkupDocumentChangeInfo( position, change.Length );
					finalChanges.Add( finalChange );
					insertedChanges.Add( finalChange );
				}
				if( change.ChangeType == ChangeType.Deletion )
				{
					if( includeDeletedText )
					{
						DeletionInfo delete = (DeletionInfo)change;
						DevExpress.XtraRichEdit.API.Native.Implementation.NativeParagraph paragraph = document.GetParagraph( position ) as DevExpress.XtraRichEdit.API.Native.Implementation.NativeParagraph;
						DocumentRange deleteRange;
						// Rich content is inserted as OpenXml only for paragraphs outside a table
						// cell when the deletion carries raw content; otherwise the plain deleted
						// text is inserted.
						if( paragraph != null && paragraph.InnerParagraph.GetCell() == null && delete.HasRawContent )
						{
							using( MemoryStream content = new MemoryStream( delete.GetRawContent() ) )
								deleteRange = document.InsertDocumentContent( position, content, DevExpress.XtraRichEdit.DocumentFormat.OpenXml, 
									//not erasing the bookmarks here(InsertOptions.MergeFormatting) 
									//means that the markup can never be be deleted properly
									//can't seem to find documentation for this enum, but it certainly does not match what was intended by MergeFormatting. (it matches exactly the opposite)
									InsertOptions.MergeFormatting 
									);
						}
						else
							deleteRange = document.InsertText( position, delete.DeletedText );
						// The range of what was actually inserted is recorded, which for rich
						// content may differ in length from the original deletion.
						MarkupDocumentChangeInfo finalChange = new MarkupDocumentChangeInfo( deleteRange.Start, deleteRange.Length );
						finalChanges.Add( finalChange );
						deletedChanges.Add( finalChange );
					}
					else
					{
						// place placeholder for deleted text
						DocumentRange placeholderRange = PlaceDeletedPlaceholder( document, position, deletedTextPlaceholder, deletedPlaceholderOffsetInfoArray[ i ] );
						MarkupDocumentChangeInfo finalChange = new MarkupDocumentChangeInfo( placeholderRange.Start, placeholderRange.Length );
						finalChanges.Add( finalChange );
						deletedChanges.Add( finalChange );
					}
				}
			}
			// Runs after all text and placeholders are in place but before any highlighting, with
			// the original start position.
			if( preMarkupCallback != null )
				preMarkupCallback( document, document.CreatePosition( startFixed ) );
			// Each range is rebuilt from its recorded start and length just before formatting it.
			foreach( MarkupDocumentChangeInfo finalChange in insertedChanges )
			{
				DocumentRange insertRange = document.CreateRange( finalChange.Start, finalChange.Length );
				MarkupInsertedText( document, insertRange );
				if( postMarkupCallback != null )
					postMarkupCallback( document, insertRange, ChangeType.Insertion );
			}
			// Placeholders already got their formatting in PlaceDeletedPlaceholder, so only
			// reinserted deleted text gets strikeout here; the callback still runs for both.
			foreach( MarkupDocumentChangeInfo finalChange in deletedChanges )
			{
				DocumentRange deleteRange = document.CreateRange( finalChange.Start, finalChange.Length );
				if( includeDeletedText )
					MarkupDeletedText( document, deleteRange );
				if( postMarkupCallback != null )
					postMarkupCallback( document, deleteRange, ChangeType.Deletion );
			}
			// Images are marked last. Marking replaces each image, so the wrapper callback appends
			// the new image's range to the results before forwarding it.
			for( int i = 0; i < imageChanges.Count; i++ )
			{
				DocumentImage image = images[ i ];
				if( image != null )
				{
					Action<SubDocument, DocumentRange, ChangeType> markupImagesPostMarkupCallback = ( imageDocument, imageRange, imageChangeType ) =>
					{
						finalChanges.Add( new MarkupDocumentChangeInfo( imageRange.Start, imageRange.Length ) );
						if( postMarkupCallback != null )
							postMarkupCallback( imageDocument, imageRange, imageChangeType );
					};
					markupImages( document, image.Range, imageChanges[ i ].ChangeType, markupImagesPostMarkupCallback );
				}
			}
			return finalChanges.ToArray();
		}
		/// <summary>
		/// Handles image changes in order while each one's shifted offset is at or before
		/// endPosition, advancing imageChangeIndex so later calls resume where this one stopped.
		/// Inserted images already exist in the document; deleted ones are reinserted only when
		/// showDeletedImages is true.
		/// </summary>
		private static void processImageChanges( SubDocument document, int endPosition, IList<ImageChangeInfo> imageChanges, int startFixed, DocumentImage[] images, bool showDeletedImages, ref int imageChangeIndex, ref int imageTextOffset )
		{
			// Adding imageTextOffset accounts for deleted images already reinserted, each taking
			// one character.
			while( imageChangeIndex < imageChanges.Count && imageChanges[ imageChangeIndex ].Position + imageTextOffset <= endPosition )
			{
				if( showDeletedImages || imageChanges[ imageChangeIndex ].ChangeType != ChangeType.Deletion )
				{
					if( imageChanges[ imageChangeIndex ].ChangeType == ChangeType.Deletion )
					{
						// The reinserted image gets the recorded scale back so it keeps its
						// original displayed size.
						DocumentImage newImage = document.InsertImage( document.CreatePosition( startFixed + imageChanges[ imageChangeIndex ].Position + imageTextOffset ), imageChanges[ imageChangeIndex ].CreateImage() );
						if( newImage != null )
						{
							newImage.ScaleX = imageChanges[ imageChangeIndex ].ScaleX;
							newImage.ScaleY = imageChanges[ imageChangeIndex ].ScaleY;
						}
					}
					// A one-character range at the image's offset is used to find the image there;
					// it is recorded only when exactly one is found.
					DocumentRange imageRange = document.CreateRange( startFixed + imageChanges[ imageChangeIndex ].Position + imageTextOffset, 1 );
					DocumentImageCollection foundImages = document.GetImages( imageRange );
					if( foundImages != null && foundImages.Count == 1 )
					{
						// Only reinserted deleted images raise the offset; inserted images were
						// already counted in the text offsets.
						images[ imageChangeIndex ] = foundImages[ 0 ];
						if( imageChanges[ imageChangeIndex ].ChangeType == ChangeType.Deletion )
							imageTextOffset++; // actually placing the image shifted the character positions, so add a 1-position offset
					}
				}
				// The index advances even for skipped or unfound images, leaving their images
				// entry null.
				imageChangeIndex++;
			}
		}
		/// <summary>
		/// Gives inserted text the highlight back colour; images inside the range are left alone.
		/// </summary>
		internal static void MarkupInsertedText( SubDocument document, DocumentRange range )
		{
			CharacterProperties cp = document.BeginUpdateCharacters( range );
			cp.BackColor = AddedTextBackColor;
			document.EndUpdateCharacters( cp );
		}
		/// <summary>
		/// Colours and strikes out the text, then marks any images in the same range as deleted,
		/// with no callback.
		/// </summary>
		internal static void MarkupDeletedText( SubDocument document, DocumentRange range )
		{
			CharacterProperties cp = document.BeginUpdateCharacters( range );
			cp.ForeColor = DeletedTextColor;
			cp.Strikeout = StrikeoutType.Single;
			document.EndUpdateCharacters( cp );
			// The images are replaced here, so they no longer match the ranges the caller
			// recorded.
			markupImages( document, range, ChangeType.Deletion, null );
		}
		/// <summary>
		/// Replaces each image in the range with a redrawn copy. Images whose smaller side is at
		/// least 4 px get a border, plus a white wash when deleted; smaller images get only a
		/// coloured wash. Any change type other than insertion or deletion ends the method without
		/// changing this image or any later one.
		/// </summary>
		private static void markupImages( SubDocument document, DocumentRange range, ChangeType changeType, Action<SubDocument, DocumentRange, ChangeType> postMarkupCallback )
		{
			// The images are copied to a list first because each one is deleted and reinserted
			// while looping.
			List<DocumentImage> imageList = new List<DocumentImage>( document.GetImages( range ) );
			foreach( DocumentImage image in imageList )
			{
				if( image.Image.NativeImage != null )
				{
					float scaleX = image.ScaleX;
					float scaleY = image.ScaleY;
					float widthInCurrentUnits = image.Image.NativeImage.Width * scaleX;
					float heightInCurrentUnits = image.Image.NativeImage.Height * scaleY;
					//XtraRichEdit seems to treat the width and height as if they are device independent units (@96dpi), but sometimes they are specified as units of 1/96ths of a millimeter
					//so in the rare case that one is measured in millimeters and the other isn't, we'll check both
					float smallestDimensionPixels = Math.Min( widthInCurrentUnits * (96f / image.Image.NativeImage.HorizontalResolution), heightInCurrentUnits * (96f / image.Image.NativeImage.VerticalResolution) );
					// Example at 96 dpi, scale 1: a 400×300 image has a smallest side of 300, so
					// the border is 10; a 50×80 image gets 50 × 10 / 100 = 5; a 3×3 image gets 0
					// and falls back to a wash.
					float borderWidth;
					if( smallestDimensionPixels >= 100f )
						borderWidth = ImageMarkupBorderWidth * ( image.Image.NativeImage.HorizontalResolution / 96f );
					else if( smallestDimensionPixels >= 4f )
						//if the image is smaller than 100px, scale the border down proportinally
						borderWidth = ( smallestDimensionPixels * ImageMarkupBorderWidth / 100f ) * ( image.Image.NativeImage.HorizontalResolution / 96f );
					else
						//small images don't appear to accept the border, so we'll skip it
						borderWidth = 0f;
					DrawingColor borderColor;
					DrawingColor washColor;
					if( borderWidth > 0f )
					{
						//using border markup
						if( changeType == ChangeType.Insertion )
						{
							borderColor = DrawingColor.FromArgb( ImageMarkupBorderOpacity, AddedTextBackColor );
							washColor = DrawingColor.Transparent;
						}
						else if( changeType == ChangeType.Deletion )
						{
							borderColor = DrawingColor.FromArgb( ImageMarkupBorderOpacity, DeletedTextColor );
							washColor = DeletedImageWashColor;
						}
						else
							return;
					}
					else
					{
						//using wash markup
						if( changeType == ChangeType.Insertion )
						{
							borderColor = DrawingColor.Transparent;
							washColor = DrawingColor.FromArgb( SmallImageWashTransparency, AddedTextBackColor );
						}
						else if( changeType == ChangeType.Deletion )
						{
							borderColor = DrawingColor.Transparent;
							washColor = DrawingColor.FromArgb( SmallImageWashTransparency, DeletedTextColor );
						}
						else
							return;
					}
					// The border is drawn in unscaled bitmap pixels, so it is divided by the
					// display scale: with ScaleX 0.5, a 10-unit border becomes 20 bitmap pixels
					// and shows as 10.
					float borderWidthVertical = borderWidth / scaleY;
					float borderWidthHorizontal = borderWidth / scaleX;
					// The new bitmap keeps the source's pixel size and resolution, so with the
					// scale restored it shows at the same size.
					DrawingBitmap markedUpImage = new DrawingBitmap( image.Image.NativeImage.Width, image.Image.NativeImage.Height, DrawingImaging.PixelFormat.Format32bppArgb );
					markedUpImage.SetResolution( image.Image.NativeImage.HorizontalResolution, image.Image.NativeImage.VerticalResolution );
					using( DrawingGraphics gfx = DrawingGraphics.FromImage( markedUpImage ) )
					{
						// Draws the original first, so the wash and border sit on top of it.
						gfx.DrawImageUnscaled( image.Image.NativeImage, 0, 0 );
						if( washColor != DrawingColor.Transparent )
						{
							using( DrawingBrush b = new DrawingSolidBrush( washColor ) )
								gfx.FillRectangle( b, new DrawingRectangle( 0, 0, markedUpImage.Width, markedUpImage.Height ) );
						}
						if( borderColor != DrawingColor.Transparent )
						{
							// The lines run along the bitmap edges, so half of each pen falls
							// outside; doubling the width leaves the full border width visible
							// inside.
							using( DrawingPen borderPen = new DrawingPen( borderColor, borderWidthVertical * 2f ), borderPen2 = new DrawingPen( borderColor, borderWidthHorizontal * 2f ) )
							{
								// The side lines start and end one border width in from the top
								// and bottom, so the semi-transparent corners are not painted
								// twice.
								gfx.DrawLine( borderPen, 0, 0, markedUpImage.Width, 0 );
								gfx.DrawLine( borderPen, 0, markedUpImage.Height - 1, markedUpImage.Width, markedUpImage.Height - 1 );
								//top and bottom horizontal lines are drawn
								gfx.DrawLine( borderPen2, 0, borderWidthVertical, 0, markedUpImage.Height - borderWidthVertical );
								gfx.DrawLine( borderPen2, markedUpImage.Width - 1, borderWidthVertical, markedUpImage.Width - 1, markedUpImage.Height - borderWidthVertical );
							}
						}
					}
					//Unfortunately this clears the image scaling factor, so let's restore it.
					int newImagePosition = image.Range.Start.ToInt();
					// The position is read before deleting, because the image's range no longer
					// exists after the delete.
					document.Delete( image.Range );
					DocumentImage newImage = document.InsertImage( document.CreatePosition( newImagePosition ), markedUpImage );
					// The callback gets the range of the new image, the one now in the document.
					if( newImage != null )
					{
						newImage.ScaleX = scaleX;
						newImage.ScaleY = scaleY;
						if( postMarkupCallback != null )
							postMarkupCallback( document, newImage.Range, changeType );
					}
				}
			}
		}
		/// <summary>
		/// Place a placeholder instead of the deleted text.
		/// </summary>
		[SuppressMessage( "Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "TXTextControl.Selection.set_Text(System.String)" )]
		internal static DocumentRange PlaceDeletedPlaceholder( SubDocument document, DocumentPosition start, string basePlaceholder, MarkupDeletedTextPlaceholderOffsetInfo offsetInfo )
		{
			// compute placeholder value using offset information
			string placeholder = basePlaceholder;
			// Example: a deletion between "ab" and "cd" needs both paddings, so the inserted text
			// is " " + placeholder + " "; the spaces are formatted as part of the range.
			if( offsetInfo.UseLeftOffset )
				placeholder = " " + placeholder;
			if( offsetInfo.UseRightOffset )
				placeholder = placeholder + " ";
			// Returns the whole inserted range, padding included, which the caller records as the
			// deletion's markup.
			DocumentRange range = document.InsertText( start, placeholder );
			CharacterProperties cp = document.BeginUpdateCharacters( range );
			cp.Bold = true;
			cp.ForeColor = DeletedPlaceholderColor;
			document.EndUpdateCharacters( cp );
			return range;
		}
		/// <summary>
		/// Decides whether a placeholder at start needs a space on each side: none is needed next
		/// to a space or a line feed, and none on the left at document start. Example: in "foo bar"
		/// at the position just before "b", the left side is a space and the right side is "b",
		/// giving (false, true).
		/// </summary>
		[SuppressMessage( "Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "TXTextControl.TextControlBase.Find(System.String,System.Int32,TXTextControl.FindOptions)" )]
		internal static MarkupDeletedTextPlaceholderOffsetInfo FindDeletedPlaceholderOffsets( SubDocument document, DocumentPosition start )
		{
			// Searches from start to the document end; only the first hit matters, and it must
			// begin exactly at start.
			DocumentRange searchRange = document.CreateRange( start, document.Range.End.ToInt() - start.ToInt() );
			ISearchResult searchResult = document.StartSearch( " ", SearchOptions.None, SearchDirection.Forward, searchRange );
			DocumentPosition foundStart = start;
			bool needRightOffset;
			// With no match, such as at the end of the document, the right padding is needed.
			if( searchResult.FindNext() && searchResult.CurrentResult.Start == foundStart )
				needRightOffset = false;
			else
			{
				// A line feed directly after the point also counts as a separator.
				searchResult = document.StartSearch( "\n", SearchOptions.None, SearchDirection.Forward, searchRange );
				if( searchResult.FindNext() && searchResult.CurrentResult.Start == foundStart )
					needRightOffset = false;
				else
					needRightOffset = true;
			}
			bool needLeftOffset;
			// At the document start there is nothing to the left, so no left padding is used.
			if( start > document.Range.Start )
			{
				// Searches backward over the text before start; the nearest hit must be exactly
				// the character at start - 1.
				searchRange = document.CreateRange( 0, start.ToInt() );
				searchResult = document.StartSearch( " ", SearchOptions.None, SearchDirection.Backward, searchRange );
				foundStart = document.CreatePosition( start.ToInt() - 1 );
				if( searchResult.FindNext() && searchResult.CurrentResult.Start == foundStart )
					needLeftOffset = false;
				else
				{
					searchResult = document.StartSearch( "\n", SearchOptions.None, SearchDirection.Backward, searchRange );
					if( searchResult.FindNext() && searchResult.CurrentResult.Start == foundStart )
						needLeftOffset = false;
					else
						needLeftOffset = true;
				}
			}
			else
				needLeftOffset = false;
			// The flags go to PlaceDeletedPlaceholder, which adds a space on each side that needs
			// one.
			return new MarkupDeletedTextPlaceholderOffsetInfo( needLeftOffset, needRightOffset );
		}
	}
}
