/*
 * Computes word-level differences between an old and a new text and turns them into insertion and
 * deletion records, plus a list of image additions and removals when rich-text documents are
 * compared. The text is taken from each document through an OffsetMappingText, or given directly
 * and normalised to '\n' breaks. StringWordWrapper splits it into word blocks, Lcs.GetEditScript
 * produces a token-level edit script, and MappedEditScriptChange turns it into character
 * positions. getTextChanges then refines the changes in a fixed order before mapping them back to
 * document positions, and ImageAnalyzer walks both image lists against the resulting change map.
 * All working state sits in instance fields set by initialize or initializeTextOnly, so each
 * analysis runs on a fresh instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraRichEdit.API.Native;
using System.IO;
using DevExpress.XtraRichEdit;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Ralbevio.LannoRex.Dna.UI.DifferenceAnalysis
{
    /// <summary>
    /// Owns RichEditorPlus fields but does not implement IDisposable; they are disposed in
    /// Analyze's finally block instead. The private constructor means each instance serves exactly
    /// one static Analyze or AnalyzeTextOnly call.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    sealed class DifferenceAnalyzer
    {
        /// <summary>
        /// scorePlacement puts the start score in bits 2-3 and the end score in bits 0-1, so (3
        /// &lt;&lt; 2) | 3 = 15 means both ends touch a string edge or a paragraph break.
        /// getChangeAdjustment stops searching as soon as a placement reaches this value.
        /// </summary>
        private const int MaximumPlacementScore = 15; // Represents a score of 3 for each character side.
        /// <summary>
        /// getTextChanges computes (new length - inserted) / (new length + deleted). If that falls
        /// below this value and there are more than three changes, the whole text is reported as
        /// one deletion plus one insertion. Example: a new text of 100 characters with 90 inserted
        /// and 30 deleted gives 10 / 130 ≈ 0.077, which falls back to the whole-text change.
        /// </summary>
        private const Double MinimumUnchangedTextRatio = 0.25;

        /// <summary>
        /// Pairs images of the old and new documents by position. Each old image's position is
        /// moved into new-document coordinates by adding the net length change of all text changes
        /// at or before it. Images that land on the same position with matching content are not
        /// reported; all others are reported as deletions or insertions. AnalyzeImages resets every
        /// field, so an instance runs one analysis at a time.
        /// </summary>
        class ImageAnalyzer
        {
            /// <summary>
            /// Change map built by createRealChangeMap, sorted by old start and then new start, and
            /// read strictly forward through mDeleteTextChangeIndex.
            /// </summary>
            private IList<EditScriptChange> mTextChanges;
            /// <summary>
            /// Net characters added (inserted minus deleted) by every change consumed so far;
            /// adding it to an old position gives the matching new position.
            /// </summary>
            private Int32 mDeleteOffset;
            /// <summary>
            /// Index of the next change not yet folded into mDeleteOffset. It only increases, so
            /// old image positions have to be queried in non-decreasing order.
            /// </summary>
            private Int32 mDeleteTextChangeIndex;
            private OffsetMappingText mOldTextMapper;
            private OffsetMappingText mNewTextMapper;
            /// <summary>
            /// Cache from old document position to text index. getOldImagePosition is called
            /// several times for the same image, and the cache spares repeated GetTextIndex
            /// lookups.
            /// </summary>
            private Dictionary<Int32, Int32> mOldTextMappings;
            private Dictionary<Int32, Int32> mNewTextMappings;
            /// <summary>
            /// Old document positions of images that lie inside a deletion of the displayed
            /// changes; such images are already shown by that deletion.
            /// </summary>
            private HashSet<Int32> mDeletedImagesInDeletions;

            /// <summary>
            /// Folds in every change whose old start is at or before the given position. Example:
            /// with changes (A=5, delete 3) and (A=20, insert 4), position 10 consumes only the
            /// first and the offset becomes -3; a later call for 25 adds the second, making it +1.
            /// The index never goes back, so a smaller position after a larger one still sees the
            /// larger offset.
            /// </summary>
            private void updateDeletedOffset(Int32 newPosition)
            {
                while (mDeleteTextChangeIndex < mTextChanges.Count &&
                    mTextChanges[mDeleteTextChangeIndex].StartIndexA <= newPosition)
                {
                    mDeleteOffset -= mTextChanges[mDeleteTextChangeIndex].DeleteCount;
                    mDeleteOffset += mTextChanges[mDeleteTextChangeIndex].InsertCount;
                    mDeleteTextChangeIndex++;
                }
            }
            /// <summary>
            /// With both mappers present, the old document position is turned into a text index,
            /// shifted by the accumulated offset, and turned back into a document position through
            /// the new mapper. Without mappers, the offset is added to the document position
            /// directly.
            /// </summary>
            private Int32 getOldImagePosition(DocumentImage image)
            {
                Int32 position = image.Range.Start.ToInt();
                // Must run before mDeleteOffset is read, so the offset covers every change up to
                // this image.
                updateDeletedOffset(position);
                if (mNewTextMapper != null && mOldTextMapper != null)
                {
                    Int32 index;
                    if (!mOldTextMappings.TryGetValue(position, out index))
                    {
                        index = mOldTextMapper.GetTextIndex(position);
                        mOldTextMappings.Add(position, index);
                    }
                    return mNewTextMapper.GetDocumentIndex(index + mDeleteOffset);
                }
                return position + mDeleteOffset;
            }
            /// <summary>
            /// New images are already in new-document coordinates, so their range start is used as
            /// is.
            /// </summary>
            private Int32 getNewImagePosition(DocumentImage image)
            {
                return image.Range.Start.ToInt();
            }

            /// <summary>
            /// Merges the two image lists the way two sorted lists are merged, and relies on each
            /// list rising in position. New images before the current old image's mapped position
            /// are insertions. Old images before the current new image are deletions, unless they
            /// lie in a displayed deletion. An old and a new image at the same mapped position are
            /// reported as a deletion plus an insertion only when their content differs.
            /// textChanges supplies the position offsets and displayedChanges the deletion ranges.
            /// </summary>
            public List<ImageChangeInfo> AnalyzeImages(RichEditorPlus oldEditor, RichEditorPlus newEditor,
                OffsetMappingText oldTextMapper, OffsetMappingText newTextMapper,
                IList<EditScriptChange> textChanges, IList<EditScriptChange> displayedChanges)
            {
                mNewTextMapper = newTextMapper;
                mOldTextMapper = oldTextMapper;
                mOldTextMappings = new Dictionary<Int32, Int32>();
                mNewTextMappings = new Dictionary<Int32, Int32>();
                mTextChanges = textChanges;
                // Reset so the forward walk over textChanges starts at the first change on every
                // call.
                mDeleteOffset = 0;
                mDeleteTextChangeIndex = 0;

                List<ImageChangeInfo> results = new List<ImageChangeInfo>();
                DocumentImageCollection oldImages = oldEditor.Document.GetImages(oldEditor.Document.Range);
                DocumentImageCollection newImages = newEditor.Document.GetImages(newEditor.Document.Range);

                // Must run before the merge, because isImageInDeletion reads the set this call
                // builds.
                createImageDeletionMap(displayedChanges, oldImages);

                Int32 oldImageIndex = 0;
                Int32 newImageIndex = 0;
                while (oldImageIndex < oldImages.Count && newImageIndex < newImages.Count)
                {
                    Int32 oldImagePosition = getOldImagePosition(oldImages[oldImageIndex]);
                    // New images strictly before the old image's mapped position have no
                    // counterpart, so each one is an insertion.
                    while (newImageIndex < newImages.Count && getNewImagePosition(newImages[newImageIndex]) < oldImagePosition)
                    {
                        results.Add(new ImageChangeInfo(newImages[newImageIndex],
                            getNewImagePosition(newImages[newImageIndex]), ChangeType.Insertion));
                        newImageIndex++;
                    }
                    // If the new images ran out, the outer loop ends and the trailing loops report
                    // whatever is left.
                    if (newImageIndex < newImages.Count)
                    {
                        Int32 newImagePosition = getNewImagePosition(newImages[newImageIndex]);
                        while (oldImageIndex < oldImages.Count && getOldImagePosition(oldImages[oldImageIndex]) < newImagePosition)
                        {
                            // An old image inside a deleted passage is already covered by that
                            // text deletion, so it is not listed a second time.
                            if (!isImageInDeletion(oldImages[oldImageIndex]))
                            {
                                results.Add(new ImageChangeInfo(oldImages[oldImageIndex],
                                    getOldImagePosition(oldImages[oldImageIndex]), ChangeType.Deletion));
                            }
                            oldImageIndex++;
                        }
                        // Equal mapped positions are taken as the same image slot; MatchesContent
                        // decides whether the image itself changed. Each pass of the outer loop
                        // consumes at least one image, because after the two loops above the new
                        // position is at least the old one.
                        while (oldImageIndex < oldImages.Count && newImageIndex < newImages.Count &&
                            getOldImagePosition(oldImages[oldImageIndex]) == getNewImagePosition(newImages[newImageIndex]))
                        {
                            ImageChangeInfo deletion = new ImageChangeInfo(oldImages[oldImageIndex],
                                getOldImagePosition(oldImages[oldImageIndex]), ChangeType.Deletion);
                            ImageChangeInfo insertion = new ImageChangeInfo(newImages[newImageIndex],
                                getNewImagePosition(newImages[newImageIndex]), ChangeType.Insertion);
                            if (!deletion.MatchesContent(insertion))
                            {
                                results.Add(deletion);
                                results.Add(insertion);
                            }
                            oldImageIndex++;
                            newImageIndex++;
                        }
                    }
                }
                // Leftover old images have no new image at or after them, so each is a deletion
                // unless a text deletion already covers it.
                while (oldImageIndex < oldImages.Count)
                {
                    if (!isImageInDeletion(oldImages[oldImageIndex]))
                    {
                        results.Add(new ImageChangeInfo(oldImages[oldImageIndex],
                            getOldImagePosition(oldImages[oldImageIndex]), ChangeType.Deletion));
                    }
                    oldImageIndex++;
                }
                // Leftover new images have nothing left to pair with, so all of them are
                // insertions.
                while (newImageIndex < newImages.Count)
                {
                    results.Add(new ImageChangeInfo(newImages[newImageIndex],
                        getNewImagePosition(newImages[newImageIndex]), ChangeType.Insertion));
                    newImageIndex++;
                }

                return results;
            }
            /// <summary>
            /// Walks old images and deletion changes together, recording an image when its start
            /// lies in [deleteStart, deleteEnd). Example: a deletion at 10 with count 5 covers 10
            /// to 14, so an image at 12 is recorded and one at 15 is not. changeIndex only moves
            /// forward, so a deletion that ended before one image is skipped for every later image
            /// too, while a deletion still covering the next image stays current.
            /// </summary>
            private void createImageDeletionMap(IList<EditScriptChange> changes, DocumentImageCollection oldImages)
            {
                mDeletedImagesInDeletions = new HashSet<Int32>();
                Int32 changeIndex = 0;
                for (Int32 imageIndex = 0; imageIndex < oldImages.Count; imageIndex++)
                {
                    Int32 imagePosition = oldImages[imageIndex].Range.Start.ToInt();
                    while (changeIndex < changes.Count)
                    {
                        EditScriptChange change = changes[changeIndex];
                        // Insertions cover no old text, so they are passed over.
                        if (change.DeleteCount > 0)
                        {
                            Int32 deleteStart = change.StartIndexA;
                            Int32 deleteEnd = (deleteStart + change.DeleteCount);
                            if (deleteEnd > imagePosition)
                            {
                                // The nearest deletion that has not ended starts after the image,
                                // so the image is kept; that deletion stays current for the next
                                // image.
                                if (deleteStart > imagePosition)
                                {
                                    break;
                                }
                                mDeletedImagesInDeletions.Add(imagePosition);
                                break;
                            }
                        }
                        changeIndex++;
                    }
                }
            }
            /// <summary>
            /// Matches by start position, so createImageDeletionMap must already have run for the
            /// same old image collection.
            /// </summary>
            private Boolean isImageInDeletion(DocumentImage image)
            {
                return mDeletedImagesInDeletions.Contains(image.Range.Start.ToInt());
            }
        }

        private Project mProject;
        /// <summary>
        /// Holds the old document during Analyze; it is created in initialize and always disposed
        /// in Analyze's finally block.
        /// </summary>
        private RichEditorPlus mWorkingOldEditor;
        /// <summary>
        /// Either a private editor, disposed after the analysis, or the caller's displayControl,
        /// which is left undisposed for the caller.
        /// </summary>
        private RichEditorPlus mWorkingNewEditor;
        private Byte[] mOldDocument;
        private Byte[] mNewDocument;
        /// <summary>
        /// The strings every stage compares and indexes. For documents they come from the mappers'
        /// Text; in text-only mode they come from cleanText. Until the final mapping in
        /// getTextChanges, every change index refers to these strings.
        /// </summary>
        private String mOldText;
        private String mNewText;
        /// <summary>
        /// Convert between text indexes and document positions. Both are null in text-only mode,
        /// which switches off every mapping step in getTextChanges.
        /// </summary>
        private OffsetMappingText mOldTextMapper;
        private OffsetMappingText mNewTextMapper;
        /// <summary>
        /// Results appended by the process methods in the order of the final change list.
        /// </summary>
        private List<ChangeInfo> mChangeList;

        /// <summary>
        /// Compares two OpenXml byte arrays. When displayControl is given, it becomes the new-side
        /// editor, and newDocument is loaded into it only if loadNewDocument is true; otherwise its
        /// current content is compared.
        /// </summary>
        public static ChangeInfo[] Analyze(Byte[] oldDocument, Byte[] newDocument, RichEditorPlus displayControl,
            Boolean loadNewDocument, Project project, out List<ImageChangeInfo> changedImages)
        {
            return new DifferenceAnalyzer(oldDocument, newDocument, project).Analyze(displayControl,
                loadNewDocument, out changedImages);
        }
        /// <summary>
        /// Plain-string variant: there are no editors or mappers, so the results carry no OpenXml
        /// data and no image list exists.
        /// </summary>
        public static ChangeInfo[] AnalyzeTextOnly(String oldText, String newText)
        {
            return new DifferenceAnalyzer(null, null, null).analyzeTextOnly(oldText, newText);
        }
        private DifferenceAnalyzer(Byte[] oldDocument, Byte[] newDocument, Project project)
        {
            mOldDocument = oldDocument;
            mNewDocument = newDocument;
            mProject = project;
        }

        /// <summary>
        /// Runs the whole pipeline in order. initialize loads the editors and extracts text.
        /// getTextChanges returns the final changes in document positions and also fills changes
        /// with a per-character change map. Each final change becomes one or two ChangeInfo
        /// records, and ImageAnalyzer uses both change lists.
        /// </summary>
        private ChangeInfo[] Analyze(RichEditorPlus displayControl, Boolean loadNewDocument, out List<ImageChangeInfo> changedImages)
        {
            try
            {
                initialize(displayControl, loadNewDocument);
                // Must not be null: getTextChanges builds the per-character map only when this
                // reference is non-null.
                IList<EditScriptChange> changes = new List<EditScriptChange>();
                IList<EditScriptChange> textChanges = getTextChanges(ref changes);
                for (Int32 index = 0; index < textChanges.Count; index++)
                {
                    EditScriptChange change = textChanges[index];
                    // Deletion and insertion are recorded as separate items. Deleted text is read
                    // from the old document at the old position and reported at the new position.
                    if (change.DeleteCount > 0)
                    {
                        processDeletion(change.StartIndexA, change.StartIndexB, change.DeleteCount);
                    }
                    if (change.InsertCount > 0)
                    {
                        processInsertion(change.StartIndexB, change.InsertCount);
                    }
                }
                // The image pass needs the per-character map for position offsets and the final
                // changes for deciding which old images were deleted with text.
                changedImages =
                    new ImageAnalyzer().AnalyzeImages(mWorkingOldEditor, mWorkingNewEditor,
                    mOldTextMapper, mNewTextMapper, changes, textChanges);
                return mChangeList.ToArray();
            }
            finally
            {
                // The old editor is always private to this call, so it is always disposed; the new
                // one is disposed only when no displayControl was passed in.
                mWorkingOldEditor.Dispose();
                mWorkingOldEditor = null;
                if (displayControl == null)
                {
                    mWorkingNewEditor.Dispose();
                    mWorkingNewEditor = null;
                }
            }
        }
        /// <summary>
        /// Same sequence as Analyze on plain strings, with null treated as empty. changes stays
        /// null, so no per-character map is built, and without mappers all indexes remain string
        /// indexes.
        /// </summary>
        private ChangeInfo[] analyzeTextOnly(String oldText, String newText)
        {
            initializeTextOnly(oldText ?? String.Empty, newText ?? String.Empty);
            IList<EditScriptChange> changes = null;
            IList<EditScriptChange> textChanges = getTextChanges(ref changes);
            for (Int32 index = 0; index < textChanges.Count; index++)
            {
                EditScriptChange change = textChanges[index];
                if (change.DeleteCount > 0)
                {
                    processDeletionTextOnly(mOldText, change.StartIndexA, change.StartIndexB, change.DeleteCount);
                }
                if (change.InsertCount > 0)
                {
                    processInsertionTextOnly(mNewText, change.StartIndexB, change.InsertCount);
                }
            }
            return mChangeList.ToArray();
        }

        /// <summary>
        /// Produces a token-level diff and converts it to character ranges. When too little text
        /// matches, the result is replaced by one whole-text deletion and insertion; otherwise it
        /// is refined by adjustChanges, splitAndTrimChanges, cleanParagraphs (kept only if
        /// testChanges accepts it) and mergeChanges. If imageTextChanges is non-null, it receives
        /// the per-character map from createRealChangeMap. With mappers, every change is finally
        /// converted to document positions, and a change carrying both counts raises
        /// InvalidOperationException.
        /// </summary>
        private IList<EditScriptChange> getTextChanges(ref IList<EditScriptChange> imageTextChanges)
        {
            StringWordWrapper oldWrapper = new StringWordWrapper(mOldText);
            StringWordWrapper newWrapper = new StringWordWrapper(mNewText);
            // Each side is split into word blocks, so the script's indexes count tokens, not
            // characters.
            IList<EditScriptChange> scriptChanges = Lcs.GetEditScript<DifferenceToken>(oldWrapper, newWrapper, DifferenceTokenComparer.Instance);
            // Ordered by new-side token start, so the following steps see the changes in new-text
            // order.
            scriptChanges = scriptChanges.OrderBy(change => { return (change.StartIndexB); }).ToArray();
            Int32 index;
            for (index = 0; index < scriptChanges.Count; index++)
            {
                // Replaces token indexes with character positions and lengths in mOldText and
                // mNewText. adjustChanges later casts every entry back to MappedEditScriptChange,
                // so every entry has to be replaced here.
                EditScriptChange change = new MappedEditScriptChange(scriptChanges[index],
                    oldWrapper, newWrapper);
                scriptChanges[index] = change;
            }
            Int32 totalInserted = 0;
            Int32 totalDeleted = 0;
            foreach (EditScriptChange change in scriptChanges)
            {
                totalInserted += change.InsertCount;
                totalDeleted += change.DeleteCount;
            }
            // Example: a new text of 200 characters with 20 inserted and 10 deleted gives 180 /
            // 210 ≈ 0.86, so the refinements run. For two empty strings the division is 0.0 / 0,
            // which is NaN and fails the < test, so the refinement branch is taken.
            Int32 nonDeletedChars = mNewText.Length - totalInserted;
            Double unchangedTextRatio = (Double)nonDeletedChars / (mNewText.Length + totalDeleted);
            if (unchangedTextRatio < MinimumUnchangedTextRatio && scriptChanges.Count > 3)
            {
                // This algorithm seems to break down pathologically when there's very little matched.
                scriptChanges = new EditScriptChange[] { 
                    new EditScriptInsertion(0, 0, mNewText.Length), 
                    new EditScriptDeletion(0, mNewText.Length, mOldText.Length)
                };
            }
            else
            {
                // Mutates the mapped changes in place. It has to run while the entries are still
                // MappedEditScriptChange instances, before splitAndTrimChanges builds new objects.
                adjustChanges(scriptChanges);
                // Cuts changes at '\n' so that no piece crosses a paragraph break.
                scriptChanges = splitAndTrimChanges(scriptChanges);
                // The paragraph realignment is adopted only if replaying it still turns the old
                // text into the new one character for character, allowing for whitespace.
                IList<EditScriptChange> cleanedChanges = cleanParagraphs(scriptChanges);
                if (testChanges(cleanedChanges))
                {
                    scriptChanges = cleanedChanges;
                }
                // Merging runs last, so pieces split above are joined again only where nothing but
                // whitespace separates them.
                scriptChanges = mergeChanges(scriptChanges);
                // Final order is by new position, then old position; Analyze turns the changes
                // into records in this order.
                scriptChanges = scriptChanges.OrderBy(change => { return (change); }, mNewOldComparer).ToArray();
            }
            
                // The per-character map is built from string-index changes, before the conversion
                // below, and is then converted by its own loop.
                if (imageTextChanges != null)
                {
                    imageTextChanges = createRealChangeMap(scriptChanges);
                    if (mOldTextMapper != null && mNewTextMapper != null)
                    {
                        for (index = 0; index < imageTextChanges.Count; index++)
                        {
                            EditScriptChange change = imageTextChanges[index];
                            if (change.DeleteCount == 0)
                            {
                                // Both ends of the insertion are converted through the mappers;
                                // the count stays in text characters.
                                imageTextChanges[index] = new EditScriptInsertion(mOldTextMapper.GetDocumentIndex(change.StartIndexA),
                                    mNewTextMapper.GetDocumentIndex(change.StartIndexB), change.InsertCount); ;
                            }
                            else if (change.InsertCount == 0)
                            {
                                imageTextChanges[index] = new EditScriptDeletion(mOldTextMapper.GetDocumentIndex(change.StartIndexA),
                                    mNewTextMapper.GetDocumentIndex(change.StartIndexB), change.DeleteCount);
                            }
                            else
                            {
                                // Only pure insertions and pure deletions can be mapped.
                                throw new InvalidOperationException();
                            }
                        }
                    }
                }

                if (mOldTextMapper != null && mNewTextMapper != null)
                {
                    for (index = 0; index < scriptChanges.Count; index++)
                    {
                        EditScriptChange change = scriptChanges[index];
                        if (change.DeleteCount == 0)
                        {
                            scriptChanges[index] = new EditScriptInsertion(mOldTextMapper.GetDocumentIndex(change.StartIndexA),
                                mNewTextMapper.GetDocumentIndex(change.StartIndexB), change.InsertCount); ;
                        }
                        else if (change.InsertCount == 0)
                        {
                            scriptChanges[index] = new EditScriptDeletion(mOldTextMapper.GetDocumentIndex(change.StartIndexA),
                                mNewTextMapper.GetDocumentIndex(change.StartIndexB), change.DeleteCount);
                        }
                        else
                        {
                            throw new InvalidOperationException();
                        }
                    }
                }
                return scriptChanges;
        }
        /// <summary>
        /// Returns the given changes plus one-character entries for every position where the texts
        /// still differ once those changes are skipped, sorted by old start and then new start.
        /// Example: old "ab" and new "ax" with no changes. Index 0 matches; at index 1 'b' differs
        /// from 'x', so a one-character deletion and a one-character insertion, both at (1, 1), are
        /// added.
        /// </summary>
        private List<EditScriptChange> createRealChangeMap(IList<EditScriptChange> changes)
        {
            // Changes are not sorted by position in either the old or new strings.
            // However, each change corresponds to a character in both the old and new
            // strings (or rather, the concatenated strings).
            // To create the actual change map, we just need to go through every character in turn.
            // We rely on the fact that the string was originally split by whitespace, and
            // the changes attempt to respect that.
            List<EditScriptChange> realChanges = new List<EditScriptChange>();
            // The given changes are copied first, so they stay part of the result.
            for (Int32 index = 0; index < changes.Count; index++)
            {
                realChanges.Add(changes[index]);
            }
            Int32 changeIndex = 0;
            Int32 tempOffset = 0;
            Int32 oldIndex = 0;
            Int32 newIndex = 0;
            // At each step, we need to decide whether or not to advance both oldIndex and newIndex.
            // We do that by finding out if there are changes ahead.
            while (oldIndex < mOldText.Length || newIndex < mNewText.Length)
            {
                // Consumes every change that starts exactly at the current old or new index and
                // jumps over the text it covers. It stops at the first change still ahead; a
                // change whose counts are both zero is passed over.
                while (changeIndex < changes.Count)
                {
                    EditScriptChange change = changes[changeIndex];
                    if (change.InsertCount > 0 && change.StartIndexB == newIndex)
                    {
                        newIndex += change.InsertCount;
                        tempOffset -= change.InsertCount;
                    }
                    else if (change.DeleteCount > 0 && change.StartIndexA == oldIndex)
                    {
                        oldIndex += change.DeleteCount;
                        tempOffset += change.DeleteCount;
                    }
                    else if (change.InsertCount > 0 || change.DeleteCount > 0)
                    {
                        break;
                    }
                    changeIndex++;
                }
                Boolean oldAtEnd = oldIndex >= mOldText.Length;
                Boolean newAtEnd = newIndex >= mNewText.Length;
                Boolean beginningOfOldWord = !oldAtEnd && Char.IsWhiteSpace(mOldText[oldIndex]);
                Boolean beginningOfNewWord = !newAtEnd && Char.IsWhiteSpace(mNewText[newIndex]);
                // The new side has extra text here: either the old text is used up, or a new word
                // starts on the new side only. One new character is recorded as inserted, and
                // newIndex always advances, which keeps the loop moving.
                if ((oldAtEnd && !newAtEnd) || (beginningOfNewWord && !beginningOfOldWord))
                {
                    if (mOldTextMapper != null && mNewTextMapper != null)
                    {
                        realChanges.Add(new EditScriptInsertion(oldIndex, newIndex, 1));
                    }
                    else
                    {
                        realChanges.Add(new EditScriptInsertion(oldIndex, newIndex, 1));
                    }
                    tempOffset--;
                    if (newIndex < mNewText.Length)
                    {
                        newIndex++;
                    }
                }
                else if ((newAtEnd && !oldAtEnd) || (beginningOfOldWord && !beginningOfNewWord))
                {
                    // Mirror case: the new text is used up, or a word starts on the old side only,
                    // so one old character is recorded as deleted.
                    if (mOldTextMapper != null && mNewTextMapper != null)
                    {
                        realChanges.Add(new EditScriptDeletion(oldIndex, newIndex, 1));
                    }
                    else
                    {
                        realChanges.Add(new EditScriptDeletion(oldIndex, newIndex, 1));
                    }
                    tempOffset++;
                    if (oldIndex < mOldText.Length)
                    {
                        oldIndex++;
                    }
                }
                else if (!oldAtEnd && !newAtEnd && mNewText[newIndex] != mOldText[oldIndex])
                {
                    // Both sides are inside words but hold different characters, so the pair
                    // becomes a one-character deletion plus insertion and both indexes advance.
                    if (mOldTextMapper != null && mNewTextMapper != null)
                    {
                        realChanges.Add(new EditScriptDeletion(oldIndex, newIndex, 1));
                    }
                    else
                    {
                        realChanges.Add(new EditScriptDeletion(oldIndex, newIndex, 1));
                    }
                    if (mOldTextMapper != null && mNewTextMapper != null)
                    {
                        realChanges.Add(new EditScriptInsertion(oldIndex, newIndex, 1));
                    }
                    else
                    {
                        realChanges.Add(new EditScriptInsertion(oldIndex, newIndex, 1));
                    }
                    if (newIndex < mNewText.Length)
                    {
                        newIndex++;
                    }
                    if (oldIndex < mOldText.Length)
                    {
                        oldIndex++;
                    }
                }
                else
                {
                    // The characters match, so both indexes advance without recording anything.
                    if (oldIndex < mOldText.Length)
                    {
                        oldIndex++;
                    }
                    if (newIndex < mNewText.Length)
                    {
                        newIndex++;
                    }
                }
            }
            realChanges.Sort(mOldNewComparer);
            return realChanges;
        }
        /// <summary>
        /// Replays the changes over the old text in old-then-new order. offset walks the old text,
        /// and newTextIndex is the running shift to the new text (inserted minus deleted). Each old
        /// character outside a deletion must equal the new character at offset + newTextIndex.
        /// Old-only whitespace is skipped in place, new-only whitespace is skipped by holding the
        /// old position, two different whitespace characters count as equal, and any other mismatch
        /// returns false.
        /// </summary>
        private Boolean testChanges(IList<EditScriptChange> tempChanges)
        {
            List<EditScriptChange> changes = new List<EditScriptChange>(tempChanges);
            // The replay needs the changes in old-text order, so a sorted copy is used and the
            // caller's list is left untouched.
            changes.Sort(mOldNewComparer);
            Int32 index = 0;
            Int32 newTextIndex = 0;
            Int32 offset = 0;
            while (offset < mOldText.Length)
            {
                while (index < changes.Count && changes[index].StartIndexA == offset)
                {
                    EditScriptChange change = changes[index];
                    if (change.InsertCount > 0)
                    {
                        newTextIndex += change.InsertCount;
                    }
                    else if (change.DeleteCount > 0)
                    {
                        offset += change.DeleteCount;
                        newTextIndex -= change.DeleteCount;
                    }
                    index++;
                }
                // Example: old "a b" and new "a  b" with no changes. At offset 2 the old 'b' meets
                // a new space. The old position is held and the shift rises to 1, so the next step
                // compares old[2] 'b' with new[3] 'b', and the replay succeeds.
                if (offset >= mOldText.Length || offset + newTextIndex < 0 || offset + newTextIndex >= mNewText.Length
                    || mOldText[offset] != mNewText[offset + newTextIndex])
                {
                    // Running off either text counts as whitespace, so extra text at an end is
                    // handled like extra spacing.
                    Boolean onOldWhitespace = offset >= mOldText.Length || Char.IsWhiteSpace(mOldText[offset]);
                    Boolean onNewWhitespace = offset + newTextIndex < 0 ||
                        offset + newTextIndex >= mNewText.Length ||
                        Char.IsWhiteSpace(mNewText[offset + newTextIndex]);

                    if (onOldWhitespace)
                    {
                        if (!onNewWhitespace)
                        {
                            newTextIndex--;
                        }
                    }
                    else if (onNewWhitespace)
                    {
                        offset--;
                        newTextIndex++;
                    }
                    else
                    {
                        return false;
                    }
                }
                offset++;
            }

            // Whatever changes remain all sit at the old text's end, and only insertions are valid
            // there.
            for (; index < changes.Count; index++)
            {
                EditScriptChange change = changes[index];
                if (change.StartIndexA != mOldText.Length)
                {
                    return false;
                }
                if (change.InsertCount > 0)
                {
                    newTextIndex += change.InsertCount;
                }
                else if (change.DeleteCount > 0)
                {
                    // This should not have happened.
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Sorts deletions by old start ahead of insertions by new start, then cuts each change
        /// into pieces that each end with and include a '\n', followed by a remainder after the
        /// last break. The remainder replaces the change in the list and has zero length when the
        /// change ends on a break. Example: an insertion at new 10 of length 8 with '\n' at 13
        /// becomes (10, 4) and (14, 4).
        /// </summary>
        private IList<EditScriptChange> splitAndTrimChanges(IList<EditScriptChange> changes)
        {
            List<EditScriptChange> sorted = new List<EditScriptChange>(changes.OrderBy(change => { return (change); }, mMergeComparer).ToArray());
            for (Int32 index = 0; index < sorted.Count; index++)
            {
                EditScriptChange change = sorted[index];
                if (change.InsertCount > 0)
                {
                    // startIndex sits one before the current piece, so each IndexOf search starts
                    // at the piece's first character and stops at the change end.
                    Int32 startIndex = change.StartIndexB - 1;
                    Int32 paragraphIndex;
                    Int32 changeEndIndex = change.StartIndexB + change.InsertCount;
                    while ((paragraphIndex = mNewText.IndexOf('\n', startIndex + 1, changeEndIndex - startIndex - 1)) != -1)
                    {
                        // Each insertion piece keeps the change's old start, since all of its
                        // pieces are inserted at the same old position.
                        sorted.Insert(index, new EditScriptInsertion(change.StartIndexA, startIndex + 1, paragraphIndex - startIndex));
                        index++;
                        startIndex = paragraphIndex;
                    }
                    // True only if at least one break was found; otherwise the change stays as it
                    // was.
                    if (startIndex >= change.StartIndexB)
                    {
                        if (changeEndIndex > startIndex)
                        {
                            sorted[index] = new EditScriptInsertion(change.StartIndexA, startIndex + 1, changeEndIndex - startIndex - 1);
                        }
                        else
                        {
                            sorted.RemoveAt(index);
                            index--;
                        }
                    }
                }
                else if (change.DeleteCount > 0)
                {
                    // Same cutting on the old text; every deletion piece keeps the change's new
                    // start.
                    Int32 startIndex = change.StartIndexA - 1;
                    Int32 paragraphIndex;
                    Int32 changeEndIndex = change.StartIndexA + change.DeleteCount;
                    while ((paragraphIndex = mOldText.IndexOf('\n', startIndex + 1, changeEndIndex - startIndex - 1)) != -1)
                    {
                        sorted.Insert(index, new EditScriptDeletion(startIndex + 1, change.StartIndexB, paragraphIndex - startIndex));
                        index++;
                        startIndex = paragraphIndex;
                    }
                    if (startIndex >= change.StartIndexA)
                    {
                        if (changeEndIndex > startIndex)
                        {
                            sorted[index] = new EditScriptDeletion(startIndex + 1, change.StartIndexB, changeEndIndex - startIndex - 1);
                        }
                        else
                        {
                            sorted.RemoveAt(index);
                            index--;
                        }
                    }
                }
            }
            return sorted;
        }

        /// <summary>
        /// Works in two passes. In old order, consecutive deletions collapse into one when the old
        /// text between them is only whitespace; an insertion, or a deletion after non-whitespace,
        /// closes the current group. Then, in new order, insertions are grouped the same way
        /// against the new text. Example: deletions of "foo" at 0 to 3 and "bar" at 4 to 7 with a
        /// space between merge into one 7-character deletion at 0.
        /// </summary>
        private IList<EditScriptChange> mergeChanges(IList<EditScriptChange> changes)
        {
            List<EditScriptChange> sorted = new List<EditScriptChange>(changes.OrderBy(change => { return (change); }, mOldNewComparer).ToArray());
            Int32 previousTextIndex = 0;
            Int32 mergeChangeStart = -1;
            for (Int32 index = 0; index < sorted.Count; index++)
            {
                EditScriptChange change = sorted[index];
                Int32 textIndex = change.StartIndexA + change.DeleteCount;
                Boolean isDelete = change.DeleteCount > 0;
                if (isDelete && StringWordWrapper.HasContentBetween(mOldText, previousTextIndex, change.StartIndexA)
                    || change.InsertCount > 0)
                {
                    // A group is open and the current change cannot join it.
                    if (mergeChangeStart != -1)
                    {
                        // Collapses the group ending before the current change. mergeDeletion
                        // lowers index by the number of entries it removed, so index still points
                        // at the current change, which then opens the next group.
                        mergeDeletion(sorted, mergeChangeStart, ref index);
                        mergeChangeStart = index;
                    }
                }
                // The first deletion after a group was closed, or at the very start, opens a new
                // group.
                if (isDelete && mergeChangeStart == -1)
                {
                    mergeChangeStart = index;
                }
                if (isDelete)
                {
                    // Only deletions move the end point, so the whitespace test always measures
                    // from the end of the last deletion.
                    previousTextIndex = textIndex;
                }
            }
            // Closes the last group, with the list end as its bound.
            if (mergeChangeStart >= 0)
            {
                Int32 maxIndex = sorted.Count;
                mergeDeletion(sorted, mergeChangeStart, ref maxIndex);
            }
            // The second pass needs new-text order, since it groups insertions by their positions
            // in mNewText.
            sorted = new List<EditScriptChange>(sorted.OrderBy(change => { return (change); }, mNewOldComparer).ToArray());
            previousTextIndex = 0;
            mergeChangeStart = -1;
            for (Int32 index = 0; index < sorted.Count; index++)
            {
                EditScriptChange change = sorted[index];
                Int32 textIndex = change.StartIndexB + change.InsertCount;
                Boolean isInsert = change.InsertCount > 0;
                if (isInsert && StringWordWrapper.HasContentBetween(mNewText, previousTextIndex, change.StartIndexB) ||
                    change.DeleteCount > 0)
                {
                    if (mergeChangeStart != -1)
                    {
                        mergeInsertion(sorted, mergeChangeStart, ref index);
                        mergeChangeStart = index;
                    }
                }
                if (isInsert && mergeChangeStart == -1)
                {
                    mergeChangeStart = index;
                }
                if (isInsert)
                {
                    previousTextIndex = textIndex;
                }
            }
            if (mergeChangeStart >= 0)
            {
                Int32 maxIndex = sorted.Count;
                mergeInsertion(sorted, mergeChangeStart, ref maxIndex);
            }
            return sorted;
        }

        /// <summary>
        /// Finds the first deletion in [mergeStart, i) and folds every later deletion in that range
        /// into it. The result takes the smallest old and new starts and the furthest old end, so
        /// it also spans the whitespace between. Folded entries are removed and i is lowered to
        /// match. Insertions in the range stay where they are, and a range without deletions is
        /// left unchanged.
        /// </summary>
        private static void mergeDeletion(List<EditScriptChange> changes, Int32 mergeStart, ref Int32 i)
        {
            if (mergeStart < i)
            {
                Int32 index;
                for (index = mergeStart; index < i; index++)
                {
                    if (changes[index].DeleteCount > 0)
                    {
                        mergeStart = index;
                        break;
                    }
                }
                if (changes[mergeStart].DeleteCount == 0)
                {
                    return;
                }
                Int32 startIndexA = changes[mergeStart].StartIndexA;
                Int32 startIndexB = changes[mergeStart].StartIndexB;
                Int32 maxTextIndexA = startIndexA + changes[mergeStart].DeleteCount;
                for (index = i - 1; index > mergeStart; index--)
                {
                    if (changes[index].DeleteCount > 0)
                    {
                        if (changes[index].StartIndexA < startIndexA)
                        {
                            startIndexA = changes[index].StartIndexA;
                        }
                        if (changes[index].StartIndexB < startIndexB)
                        {
                            startIndexB = changes[index].StartIndexB;
                        }
                        if (changes[index].StartIndexA + changes[index].DeleteCount > maxTextIndexA)
                        {
                            maxTextIndexA = changes[index].StartIndexA + changes[index].DeleteCount;
                        }
                        if (index > mergeStart)
                        {
                            changes.RemoveAt(index);
                            i--;
                        }
                    }
                }
                changes[mergeStart] = new EditScriptDeletion(startIndexA, startIndexB, maxTextIndexA - startIndexA);
            }
        }
        /// <summary>
        /// Mirror of mergeDeletion for insertions: the merged insertion runs from the smallest new
        /// start to the furthest new end and takes the smallest old start.
        /// </summary>
        private static void mergeInsertion(List<EditScriptChange> changes, Int32 mergeStart, ref Int32 i)
        {
            if (mergeStart < i)
            {
                Int32 index;
                for (index = mergeStart; index < i; index++)
                {
                    if (changes[index].InsertCount > 0)
                    {
                        mergeStart = index;
                        break;
                    }
                }
                if (changes[mergeStart].InsertCount == 0)
                {
                    return;
                }
                Int32 startIndexA = changes[mergeStart].StartIndexA;
                Int32 startIndexB = changes[mergeStart].StartIndexB;
                Int32 maxTextIndexB = startIndexB + changes[mergeStart].InsertCount;
                for (index = i - 1; index > mergeStart; index--)
                {
                    if (changes[index].InsertCount > 0)
                    {
                        if (changes[index].StartIndexA < startIndexA)
                        {
                            startIndexA = changes[index].StartIndexA;
                        }
                        if (changes[index].StartIndexB < startIndexB)
                        {
                            startIndexB = changes[index].StartIndexB;
                        }
                        if (changes[index].StartIndexB + changes[index].InsertCount > maxTextIndexB)
                        {
                            maxTextIndexB = changes[index].StartIndexB + changes[index].InsertCount;
                        }
                        if (index > mergeStart)
                        {
                            changes.RemoveAt(index);
                            i--;
                        }
                    }
                }
                changes[mergeStart] = new EditScriptInsertion(startIndexA, startIndexB, maxTextIndexB - startIndexB);
            }
        }
        /// <summary>
        /// Realigns changes paragraph by paragraph in two passes. The first walks in new-text order
        /// against the new paragraph ends with isNewToOld set. The second runs after a merge and
        /// re-split and walks in old-text order against the old paragraph ends. Each group of
        /// changes inside one paragraph goes to processParagraph, whose return value is added to
        /// the loop index to allow for entries it inserted or removed.
        /// </summary>
        private IList<EditScriptChange> cleanParagraphs(IList<EditScriptChange> changes)
        {
            // Each array lists the '\n' positions followed by the text length, so the last
            // paragraph always has an end.
            Int32[] oldParagraphs = findParagraphs(mOldText, 0, mOldText.Length);
            Int32[] newParagraphs = findParagraphs(mNewText, 0, mNewText.Length);
            Int32 oldParagraphIndex = 0;
            Int32 newParagraphIndex = 0;
            Int32 firstChangeIndex = 0;
            IList<EditScriptChange> sortedChanges = new List<EditScriptChange>(changes.OrderBy(change => { return (change); }, mNewOldComparer).ToArray());

            for (Int32 changeIndex = 0; changeIndex < sortedChanges.Count; changeIndex++)
            {
                EditScriptChange change = sortedChanges[changeIndex];
                // A change past the current paragraph's end closes that paragraph. In this pass
                // the counter oldParagraphIndex indexes newParagraphs, and newParagraphIndex holds
                // the start position of the current paragraph.
                if (change.StartIndexB > newParagraphs[oldParagraphIndex])
                {
                    changeIndex += processParagraph(sortedChanges, oldParagraphs, firstChangeIndex, changeIndex,
                        newParagraphIndex, newParagraphs[oldParagraphIndex], true);
                    firstChangeIndex = changeIndex;
                    // Skips every paragraph that ends before the current change, including
                    // paragraphs with no changes; newParagraphIndex becomes the position just
                    // after the last break passed.
                    while (changeIndex < sortedChanges.Count &&
                        sortedChanges[changeIndex].StartIndexB > newParagraphs[oldParagraphIndex])
                    {
                        // We've finished this paragraph.
                        newParagraphIndex = newParagraphs[oldParagraphIndex] + 1;
                        oldParagraphIndex++;
                    }
                }
            }
            // The changes after the last closed paragraph form one more group, processed only when
            // at least two remain.
            if (firstChangeIndex < sortedChanges.Count - 1)
            {
                processParagraph(sortedChanges, oldParagraphs, firstChangeIndex, sortedChanges.Count,
                    newParagraphIndex, newParagraphs[oldParagraphIndex], true);
            }


            oldParagraphIndex = 0;
            newParagraphIndex = 0;
            firstChangeIndex = 0;
            // The first pass can leave neighbouring or overlapping pieces. Merging, re-splitting
            // at breaks and re-sorting by old position prepare the list for the old-side pass.
            sortedChanges = mergeChanges(sortedChanges);
            sortedChanges = splitAndTrimChanges(sortedChanges);
            sortedChanges = new List<EditScriptChange>(sortedChanges.OrderBy(change => { return (change); }, mOldNewComparer).ToArray());
            for (Int32 changeIndex = 0; changeIndex < sortedChanges.Count; changeIndex++)
            {
                EditScriptChange change = sortedChanges[changeIndex];
                if (change.StartIndexA > oldParagraphs[oldParagraphIndex])
                {
                    changeIndex += processParagraph(sortedChanges, newParagraphs, firstChangeIndex, changeIndex,
                        newParagraphIndex, oldParagraphs[oldParagraphIndex], false);
                    firstChangeIndex = changeIndex;
                    while (changeIndex < sortedChanges.Count &&
                        sortedChanges[changeIndex].StartIndexA > oldParagraphs[oldParagraphIndex])
                    {
                        // We've finished this paragraph.
                        newParagraphIndex = oldParagraphs[oldParagraphIndex] + 1;
                        oldParagraphIndex++;
                    }
                }
            }
            if (firstChangeIndex < sortedChanges.Count - 1)
            {
                processParagraph(sortedChanges, newParagraphs, firstChangeIndex, sortedChanges.Count,
                    newParagraphIndex, oldParagraphs[oldParagraphIndex], false);
            }

            return sortedChanges;
        }

        /// <summary>
        /// Renders a change as "D:" or "I:" followed by its text, clipped at the string end; a
        /// change with neither count gives an empty string.
        /// </summary>
        private String getText(EditScriptChange change)
        {
            if (change.DeleteCount > 0)
            {
                return "D:" + mOldText.Substring(change.StartIndexA, Math.Min(change.DeleteCount, mOldText.Length - change.StartIndexA));
            }
            else if (change.InsertCount > 0)
            {
                return "I:" + mNewText.Substring(change.StartIndexB, Math.Min(change.InsertCount, mNewText.Length - change.StartIndexB));
            }
            return String.Empty;
        }

        /// <summary>
        /// Handles the changes in [firstChangeIndex, changeEnd) that fall in one X paragraph
        /// running from paragraphStartIndex to the break at paragraphEnd. initCallbacks decides
        /// which side is X, the side the walk is ordered by, and which is Y. If these changes both
        /// delete and insert, and their Y range crosses a break in otherParagraphs, they become one
        /// X change over the whole paragraph and one Y change over the touched Y paragraphs, and
        /// neighbouring changes are trimmed to fit. Returns the net number of entries gained or
        /// lost before changeEnd.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity",
            Justification = "Necessary complex logic.")]
        [SuppressMessage("Microsoft.Maintainability", "CA1505:AvoidUnmaintainableCode",
            Justification = "This method is just logically complex.")]
        private Int32 processParagraph(IList<EditScriptChange> changes, Int32[] otherParagraphs, Int32 firstChangeIndex,
            Int32 changeEnd, Int32 paragraphStartIndex, Int32 paragraphEnd, Boolean isNewToOld)
        {
            // Sort order: either oldIndex (if isNewToOld is false) or newIndex (if it is)
            if (paragraphStartIndex == paragraphEnd)
            {
                // This text is empty.  It will naturally attract changes.
                return 0;
            }

            Int32[] indexChanges = new Int32[changeEnd - firstChangeIndex];
            // Gathered over the paragraph's changes: whether X or Y text is touched, the X and Y
            // extents of those edits, and the Y range from firstParagraphStartIndex to
            // lastParagraphEndIndex that corresponds to the X paragraph.
            Boolean containsA = false;
            Boolean containsB = false;
            Int32 maxTextIndexA = 0;
            Int32 maxTextIndexB = 0;
            Int32 minTextIndexA = Int32.MaxValue;
            Int32 minTextIndexB = Int32.MaxValue;
            Int32 firstParagraphStartIndex = Int32.MaxValue;
            Int32 lastParagraphEndIndex = -1;

            Func<EditScriptChange, Int32> getXIndex;
            Func<EditScriptChange, Int32> getYIndex;
            Func<EditScriptChange, Int32> getXCount;
            Func<EditScriptChange, Int32> getYCount;
            Func<Int32, Int32, Int32, EditScriptChange> createXChange;
            Func<Int32, Int32, Int32, EditScriptChange> createYChange;
            String xText;
            String yText;
            initCallbacks(isNewToOld, out getXIndex, out getYIndex, out getXCount, out getYCount,
                out createXChange, out createYChange, out xText, out yText);
            // Calculate the stuff for the current paragraph.
            for (Int32 changeIndex = 0; changeIndex < indexChanges.Length; changeIndex++)
            {
                EditScriptChange change = changes[firstChangeIndex + changeIndex];
                Int32 xIndex = getXIndex(change);
                Int32 xCount = getXCount(change);
                Int32 yIndex = getYIndex(change);
                Int32 yCount = getYCount(change);
                Int32 xEnd = xIndex + xCount;
                Int32 yEnd = yIndex + yCount;
                Int32 indexChange = yEnd;
                indexChanges[changeIndex] = indexChange;
                containsA = containsA || xCount > 0;
                containsB = containsB || yCount > 0;
                Int32 paragraphStart = -1;
                Int32 changeParagraphEnd = -1;

                // An X edit starting inside the paragraph sets the Y start to its Y index, and the
                // Y end too when it starts before the break. An X edit that starts earlier but
                // ends inside the paragraph sets both to its Y index.
                if (xCount > 0)
                {
                    if (xEnd > maxTextIndexA)
                    {
                        maxTextIndexA = xEnd;
                    }
                    if (xIndex < minTextIndexA)
                    {
                        minTextIndexA = xIndex;
                    }
                    if (xIndex >= paragraphStartIndex)
                    {
                        paragraphStart = yIndex;
                        if (xIndex < paragraphEnd)
                        {
                            changeParagraphEnd = yIndex;
                        }
                    }
                    else if (xEnd > paragraphStartIndex && xEnd <= paragraphEnd)
                    {
                        paragraphStart = yIndex;
                        changeParagraphEnd = yIndex;
                    }
                }
                // A Y edit strictly inside the paragraph, up to the break, gives its Y start. One
                // exactly at the paragraph start gives its Y end, since the paragraph text follows
                // it. Any Y edit starting within the paragraph pushes the Y end out to its own
                // end.
                if (yCount > 0)
                {
                    if (yEnd > maxTextIndexB)
                    {
                        maxTextIndexB = yEnd;
                    }
                    if (yIndex < minTextIndexB)
                    {
                        minTextIndexB = yIndex;
                    }
                    if (xIndex > paragraphStartIndex)
                    {
                        if (xIndex <= paragraphEnd)
                        {
                            paragraphStart = yIndex;
                        }
                    }
                    else if (xIndex == paragraphStartIndex)
                    {
                        paragraphStart = yEnd;
                    }
                    if (xIndex < paragraphEnd && xIndex >= paragraphStartIndex)
                    {
                        changeParagraphEnd = yEnd;
                    }
                }
                if (paragraphStart != -1 && paragraphStart < firstParagraphStartIndex)
                {
                    firstParagraphStartIndex = paragraphStart;
                }
                if (changeParagraphEnd != -1 && changeParagraphEnd > lastParagraphEndIndex)
                {
                    lastParagraphEndIndex = changeParagraphEnd;
                }
            }
            // The paragraph is rewritten only when it holds both X and Y edits and the Y range
            // crosses a Y paragraph break; in every other case 0 is returned and the list is
            // untouched.
            if (containsA)
            {
                Int32 firstXParagraphIndex;
                Int32 lastXParagraphIndex;
                if (containsB && changesCoverMultipleParagraphs(firstParagraphStartIndex,
                    lastParagraphEndIndex, otherParagraphs, out firstXParagraphIndex, out lastXParagraphIndex))
                {
                    // In the new-to-old pass, the rewrite additionally requires that some Y edit,
                    // a deletion there, contains a '\n' itself.
                    Boolean shouldCheck = !isNewToOld;
                    if (!shouldCheck)
                    {
                        for (Int32 index = firstChangeIndex; index < changeEnd; index++)
                        {
                            if (getYCount(changes[index]) > 0 &&
                                yText.IndexOf('\n', getYIndex(changes[index]),
                                Math.Min(yText.Length - getYIndex(changes[index]), getYCount(changes[index]))) >= 0)
                            {
                                shouldCheck = true;
                            }
                        }
                    }
                    if (!shouldCheck)
                    {
                        return 0;
                    }
                    // adjustedStart to adjustedEnd is the Y range from the start of the first
                    // touched Y paragraph to the break ending the last one. Example: Y breaks at
                    // [4, 9, 15] with paragraphs 1 to 2 touched give adjustedStart 5 and
                    // adjustedEnd 15.
                    Int32 adjustedStart;
                    if (firstXParagraphIndex > 0)
                    {
                        adjustedStart = otherParagraphs[firstXParagraphIndex - 1] + 1;
                    }
                    else
                    {
                        adjustedStart = 0;
                    }
                    Int32 adjustedEnd = otherParagraphs[lastXParagraphIndex];
                    // Net size change if the range's changeEnd - firstChangeIndex entries are
                    // replaced by the two paragraph-wide changes; every split below adds one.
                    Int32 result = -(changeEnd - firstChangeIndex - 2);
                    // Leaves out, at the front, changes that end before the Y range and whose X
                    // part ends at or before the paragraph start.
                    while (firstChangeIndex < changeEnd && getYIndex(changes[firstChangeIndex]) + getYCount(changes[firstChangeIndex]) < adjustedStart)
                    {
                        if (getXIndex(changes[firstChangeIndex]) + getXCount(changes[firstChangeIndex]) <= paragraphStartIndex)
                        {
                            firstChangeIndex++;
                        }
                        else
                        {
                            break;
                        }
                    }
                    // Leaves out, at the back, changes that start after the Y range and at or
                    // after the X paragraph break.
                    while (changeEnd > firstChangeIndex && getYIndex(changes[changeEnd - 1]) > adjustedEnd &&
                        getXIndex(changes[changeEnd - 1]) >= paragraphEnd)
                    {
                        changeEnd--;
                    }
                    // An X edit running past the paragraph end is cut at paragraphEnd, and the
                    // excess becomes a separate change placed just past the range, so it is not
                    // absorbed. Example: an X edit at 40 of length 10 with paragraphEnd 45 becomes
                    // 40 to 44 and 45 to 49.
                    if (getXCount(changes[changeEnd - 1]) > 0 && getXIndex(changes[changeEnd - 1]) +
                        getXCount(changes[changeEnd - 1]) > paragraphEnd)
                    {
                        EditScriptChange lastParagraphEndingChange = changes[changeEnd - 1];
                        Int32 paragraphChangeEnd = getXIndex(lastParagraphEndingChange) +
                            getXCount(lastParagraphEndingChange);
                        Int32 paragraphChangeExtra = paragraphChangeEnd - paragraphEnd;
                        changes[changeEnd - 1] = createXChange(getXIndex(lastParagraphEndingChange),
                            getYIndex(lastParagraphEndingChange), getXCount(lastParagraphEndingChange) - paragraphChangeExtra);
                        changes.Insert(changeEnd, createXChange(paragraphEnd, 
                            getYIndex(lastParagraphEndingChange), paragraphChangeExtra));
                    }
                    // An X edit starting before the paragraph is cut at paragraphStartIndex and
                    // its front part is inserted before the range, so firstChangeIndex, changeEnd
                    // and result each move up by one.
                    if (getXCount(changes[firstChangeIndex]) > 0 &&
                        getXIndex(changes[firstChangeIndex]) < paragraphStartIndex)
                    {
                        EditScriptChange firstParagraphStartingChange = changes[firstChangeIndex];
                        Int32 paragraphChangeStart = getXIndex(firstParagraphStartingChange);
                        Int32 paragraphChangeExtra = paragraphStartIndex - paragraphChangeStart;
                        changes[firstChangeIndex] = createXChange(paragraphChangeStart + paragraphChangeExtra,
                            getYIndex(firstParagraphStartingChange), getXCount(firstParagraphStartingChange) -
                            paragraphChangeExtra);
                        changes.Insert(firstChangeIndex, createXChange(paragraphChangeStart,
                            getYIndex(firstParagraphStartingChange), paragraphChangeExtra));
                        firstChangeIndex++;
                        result++;
                        changeEnd++;
                    }
                    // The same cut on the Y side at adjustedEnd, with the excess placed past the
                    // range.
                    if (getYCount(changes[changeEnd - 1]) > 0 && getYIndex(changes[changeEnd - 1]) +
                        getYCount(changes[changeEnd - 1]) > adjustedEnd)
                    {
                        EditScriptChange lastParagraphEndingChange = changes[changeEnd - 1];
                        Int32 paragraphChangeEnd = getYIndex(lastParagraphEndingChange) +
                            getYCount(lastParagraphEndingChange);
                        Int32 paragraphChangeExtra = paragraphChangeEnd - adjustedEnd;
                        changes[changeEnd - 1] = createYChange(getXIndex(lastParagraphEndingChange),
                            getYIndex(lastParagraphEndingChange), getYCount(lastParagraphEndingChange) - paragraphChangeExtra);
                        changes.Insert(changeEnd, createYChange(getXIndex(lastParagraphEndingChange),
                            adjustedEnd, paragraphChangeExtra));
                    }
                    // The same cut on the Y side at adjustedStart, with the front part placed
                    // before the range.
                    if (getYCount(changes[firstChangeIndex]) > 0 &&
                        getYIndex(changes[firstChangeIndex]) < adjustedStart)
                    {
                        EditScriptChange firstParagraphStartingChange = changes[firstChangeIndex];
                        Int32 paragraphChangeStart = getYIndex(firstParagraphStartingChange);
                        Int32 paragraphChangeExtra = adjustedStart - paragraphChangeStart;
                        changes[firstChangeIndex] = createYChange(getXIndex(firstParagraphStartingChange),
                            paragraphChangeStart + paragraphChangeExtra,
                            getYCount(firstParagraphStartingChange) - paragraphChangeExtra);
                        changes.Insert(firstChangeIndex, createYChange(getXIndex(firstParagraphStartingChange),
                            paragraphChangeStart, paragraphChangeExtra));
                        firstChangeIndex++;
                        result++;
                        changeEnd++;
                    }

                    // How much empty space hasn't served a purpose yet?
                    Int32 emptyXBefore = Math.Max(paragraphStartIndex, minTextIndexA) - paragraphStartIndex;
                    Int32 emptyXAfter = paragraphEnd - Math.Min(paragraphEnd, maxTextIndexA);

                    // Walks the range backwards, taking off emptyXBefore the gap between an X
                    // edit's end and the next change's X start whenever that end lies below
                    // minTextIndexA.
                    Int32 beforeIndex = changeEnd - 1;
                    Int32 nextIndex = getXIndex(changes[beforeIndex]);

                    Int32 beforeStartIndex;
                    for (Int32 index = changeEnd - 1; index >= firstChangeIndex; index--)
                    {
                        EditScriptChange next = changes[index];
                        beforeStartIndex = getXIndex(next) + getXCount(next);
                        if (getXCount(next) > 0 && beforeStartIndex < minTextIndexA)
                        {
                            // This doesn't apply at all, and is not necessary to set up.
                            emptyXBefore -= nextIndex - beforeStartIndex;
                        }
                        nextIndex = getXIndex(next);
                    }

                    // Removes every change in the range, always at firstChangeIndex so they come
                    // out in order, and takes off emptyXAfter the gaps that start beyond
                    // maxTextIndexA.
                    Int32 nextEndIndex = getXIndex(changes[firstChangeIndex]) + getXCount(changes[firstChangeIndex]);
                    EditScriptChange nextChange;
                    Int32 nextStartIndex;
                    for (Int32 index = firstChangeIndex; index < changeEnd; index++)
                    {
                        nextChange = changes[firstChangeIndex];
                        nextStartIndex = getXIndex(nextChange);
                        if (getXCount(nextChange) > 0 && nextStartIndex > maxTextIndexA)
                        {
                            // This doesn't apply at all, and is not necessary to set up.
                            emptyXAfter -= nextStartIndex - nextEndIndex;
                        }
                        changes.RemoveAt(firstChangeIndex);
                        nextEndIndex = nextStartIndex + getXCount(nextChange);
                    }

                    // Do the paragraph refocus.
                    changes.Insert(firstChangeIndex, createXChange(paragraphStartIndex, adjustedStart,
                        paragraphEnd - paragraphStartIndex));
                    // Both inserts go to the same index, so the Y change ends up first and the X
                    // change, which covers the whole X paragraph without its break, second; both
                    // sit at adjustedStart on the Y side.
                    changes.Insert(firstChangeIndex, createYChange(paragraphEnd, adjustedStart, adjustedEnd - adjustedStart));

                    // Do the partial change refocus.
                    Int32 textBefore = paragraphStartIndex;
                    // The Y position where the paragraph's own Y text begins; gaps between it and
                    // earlier changes are balanced below.
                    Int32 otherTextBefore = Math.Min(firstParagraphStartIndex, minTextIndexB);
                    Boolean textMatches = true;
                    Int32 skipInsert = 0;
                    // Walks backwards over the changes before the rewrite. A Y gap between an
                    // earlier change and this paragraph's Y text is first set against unused X
                    // text (emptyXBefore); what is left becomes an extra X change, so both sides
                    // stay aligned. Earlier changes reaching into the Y range are clipped to
                    // adjustedStart, and the walk stops at the first change ending at or before
                    // it.
                    for (Int32 index = firstChangeIndex - 1; index >= 0; index--)
                    {
                        textMatches = false;
                        EditScriptChange change = changes[index];
                        Int32 spaceCount = Math.Max(adjustedStart, getYIndex(change) + getYCount(change));
                        if (spaceCount < otherTextBefore)
                        {
                            // Example: a Y gap of 6 with emptyXBefore 4 uses up the 4 and adds a
                            // 2-character X change ending at textBefore.
                            Int32 newInsertCount = otherTextBefore - spaceCount;
                            Int32 gitRRemove = Math.Min(newInsertCount, emptyXBefore);
                            emptyXBefore -= gitRRemove;
                            newInsertCount -= gitRRemove;
                            if (newInsertCount > 0)
                            {
                                changes.Insert(index + 1, createXChange(textBefore - newInsertCount,
                                    adjustedStart, newInsertCount));
                                firstChangeIndex++;
                                result++;
                            }
                        }
                        textBefore = getXIndex(change);
                        otherTextBefore = getYIndex(change);
                        // A change lying wholly before the Y range means the text before it
                        // already lines up, so the walk ends.
                        if (getYIndex(change) + getYCount(change) <= adjustedStart)
                        {
                            textMatches = true;
                            break;
                        }
                        // An earlier X edit is moved to adjustedStart on the Y side and cut so it
                        // ends at the paragraph start.
                        if (getXCount(change) > 0)
                        {
                            changes[index] = createXChange(getXIndex(change), adjustedStart,
                                Math.Min(getXCount(change), paragraphStartIndex - getXIndex(change)));
                        }
                        if (getYCount(change) > 0)
                        {
                            Int32 changeStartIndex = getYIndex(change);
                            // A Y edit starting before adjustedStart keeps only its part before
                            // the range and is re-inserted next to the rewrite; skipInsert keeps
                            // several such moves in their order.
                            if (changeStartIndex < adjustedStart)
                            {
                                Int32 remainder = changeStartIndex + getYCount(change) - adjustedStart;
                                changes.RemoveAt(index);
                                changes.Insert((firstChangeIndex - skipInsert), createYChange(getXIndex(change),
                                    getYIndex(change), getYCount(change) - remainder));
                                skipInsert++;
                            }
                            else
                            {
                                // A Y edit wholly inside the range is absorbed by the
                                // paragraph-wide Y change, so it is dropped.
                                changes.RemoveAt(index);
                                firstChangeIndex--;
                                result--;
                            }
                        }
                    }
                    // If the walk reached the list start without meeting a change before the
                    // range, the Y text ahead of the first change is balanced against emptyXBefore
                    // in the same way, at position 0.
                    if (!textMatches)
                    {
                        Int32 textBeforeIndex = adjustedStart - 1;
                        if (textBeforeIndex < otherTextBefore)
                        {
                            Int32 emptyBefore = otherTextBefore - textBeforeIndex - 1;
                            Int32 gitRRemove = Math.Min(emptyBefore, emptyXBefore);
                            emptyXBefore -= gitRRemove;
                            emptyBefore -= gitRRemove;
                            if (emptyBefore > 0)
                            {
                                changes.Insert(0, createXChange(textBefore - emptyBefore,
                                    adjustedStart, emptyBefore));
                                firstChangeIndex++;
                                result++;
                            }
                        }
                    }

                    // Do the same thing as above with the end.
                    textBefore = Math.Min(xText.Length, paragraphEnd);
                    // From here the same balancing runs on the end side, starting from the
                    // furthest Y end reached by the paragraph's edits.
                    otherTextBefore = Math.Max(lastParagraphEndIndex, maxTextIndexB);
                    Int32 maxYIndex = Math.Min(yText.Length, adjustedEnd);
                    textMatches = true;
                    skipInsert = 0;
                    // Walks forward over the changes after the two new ones, balancing Y gaps
                    // against emptyXAfter. X edits are moved to maxYIndex. Y edits crossing
                    // adjustedEnd keep only their part after it, and maxYIndex grows by that kept
                    // length. Y edits inside the range are dropped. The walk stops at the first
                    // change starting at or after adjustedEnd.
                    for (Int32 index = firstChangeIndex + 2; index < changes.Count; index++)
                    {
                        textMatches = false;
                        EditScriptChange change = changes[index];
                        Int32 spaceCount = Math.Min(adjustedEnd, getYIndex(change));
                        // Gaps are only filled while X text remains after textBefore.
                        if (spaceCount > otherTextBefore && textBefore < xText.Length)
                        {
                            Int32 newInsertCount = spaceCount - otherTextBefore;
                            Int32 gitRRemove = Math.Min(newInsertCount, emptyXAfter);
                            emptyXAfter -= gitRRemove;
                            newInsertCount -= gitRRemove;
                            if (newInsertCount > 0)
                            {
                                changes.Insert(index, createXChange(textBefore,
                                    maxYIndex, newInsertCount));
                                index++;
                            }
                        }
                        textBefore = getXIndex(change) + getXCount(change);
                        otherTextBefore = getYIndex(change) + getYCount(change);
                        if (getYIndex(change) >= adjustedEnd)
                        {
                            textMatches = true;
                            break;
                        }
                        if (getXCount(change) > 0)
                        {
                            changes[index] = createXChange(getXIndex(change), maxYIndex, getXCount(change));
                        }
                        if (getYCount(change) > 0)
                        {
                            Int32 changeEndIndex = getYIndex(change) + getYCount(change);
                            if (changeEndIndex > adjustedEnd)
                            {
                                Int32 remainder = adjustedEnd - getYIndex(change);
                                changes[index] = createYChange(getXIndex(change), getYIndex(change) + remainder,
                                    getYCount(change) - remainder);
                                maxYIndex += getYCount(change) - remainder;
                            }
                            else
                            {
                                changes.RemoveAt(index);
                                index--;
                            }
                        }
                    }
                    // As at the front, a remaining gap up to adjustedEnd is first set against
                    // emptyXAfter and any rest is appended at the list end.
                    if (!textMatches)
                    {
                        Int32 textBeforeIndex = adjustedEnd;
                        if (textBeforeIndex > otherTextBefore && textBefore < xText.Length)
                        {
                            Int32 emptyBefore = textBeforeIndex - otherTextBefore;
                            Int32 gitRRemove = Math.Min(emptyBefore, emptyXAfter);
                            emptyXAfter -= gitRRemove;
                            emptyBefore -= gitRRemove;
                            if (emptyBefore > 0)
                            {
                                changes.Insert(changes.Count, createXChange(textBefore, maxYIndex, emptyBefore));
                            }
                        }
                    }
                    return result;
                }
            }
            return 0;
        }
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity",
            Justification = "Necessary complex logic.")]
        private void initCallbacks(Boolean isNewToOld, 
            out Func<EditScriptChange, Int32> getXIndex,
            out Func<EditScriptChange, Int32> getYIndex,
            out Func<EditScriptChange, Int32> getXCount,
            out Func<EditScriptChange, Int32> getYCount,
            out Func<Int32, Int32, Int32, EditScriptChange> createXChange,
            out Func<Int32, Int32, Int32, EditScriptChange> createYChange,
            out String xText,
            out String yText)
        {
            // With isNewToOld, X is the new text (StartIndexB, InsertCount) and Y the old
            // (StartIndexA, DeleteCount), so createXChange builds insertions; otherwise the roles
            // are swapped. The create functions take (x, y, length) and pass the positions in the
            // A, B order that the EditScriptInsertion and EditScriptDeletion constructors expect.
            if (isNewToOld)
            {
                getXIndex = (change) => { return (change.StartIndexB); };
                getYIndex = (change) => { return (change.StartIndexA); };
                getXCount = (change) => { return (change.InsertCount); };
                getYCount = (change) => { return (change.DeleteCount); };
                createXChange = (x, y, length) => { return (new EditScriptInsertion(y, x, length)); };
                createYChange = (x, y, length) => { return (new EditScriptDeletion(y, x, length)); };
                xText = mNewText;
                yText = mOldText;
            }
            else
            {
                getXIndex = (change) => { return (change.StartIndexA); };
                getYIndex = (change) => { return (change.StartIndexB); };
                getXCount = (change) => { return (change.DeleteCount); };
                getYCount = (change) => { return (change.InsertCount); };
                createXChange = (x, y, length) => { return (new EditScriptDeletion(x, y, length)); };
                createYChange = (x, y, length) => { return (new EditScriptInsertion(x, y, length)); };
                xText = mOldText;
                yText = mNewText;
            }

        }
        /// <summary>
        /// Finds the first paragraph whose break lies after changeStartIndex (or the last
        /// paragraph) and the first whose break is at or after changeEndIndex, and returns true
        /// only when these differ. Example: breaks [4, 9, 15] with range 2 to 12 give 0 and 2, so
        /// true; range 5 to 8 gives 1 and 1, so false. If no break reaches changeEndIndex,
        /// lastParagraphIndex stays -1 and the result is false.
        /// </summary>
        private static Boolean changesCoverMultipleParagraphs(Int32 changeStartIndex, Int32 changeEndIndex,
            Int32[] paragraphs, out Int32 firstParagraphIndex, out Int32 lastParagraphIndex)
        {
            firstParagraphIndex = -1;
            lastParagraphIndex = -1;
            for (Int32 index = 0; index < paragraphs.Length; index++)
            {
                if (paragraphs[index] > changeStartIndex || index == paragraphs.Length - 1)
                {
                    firstParagraphIndex = index;
                    break;
                }
            }
            for (Int32 index = firstParagraphIndex; index < paragraphs.Length; index++)
            {
                if (paragraphs[index] >= changeEndIndex)
                {
                    lastParagraphIndex = index;
                    break;
                }
            }
            return lastParagraphIndex > firstParagraphIndex;
        }

        /// <summary>
        /// Runs two passes over the mapped changes. First, each pure insertion or deletion is slid
        /// within the unchanged text around it, bounded by its neighbours, to the placement
        /// scorePlacement rates best. Second, a deletion and an insertion that meet at the same
        /// spot lose the leading and trailing characters they share, when the trimmed placement
        /// scores at least as well.
        /// </summary>
        private void adjustChanges(IList<EditScriptChange> changes)
        {

            for (Int32 index = 0; index < changes.Count; index++)
            {
                MappedEditScriptChange change = (MappedEditScriptChange)changes[index];
                Int32 xStartCount, xEndCount, yStartCount, yEndCount;
                if (index == 0)
                {
                    xStartCount = 0;
                    yStartCount = 0;
                }
                else
                {
                    // Example: a previous change ending at old 20 and new 25, with this change at
                    // old 30 and new 34, gives startCount min(30 - 19, 34 - 24) = 10.
                    xStartCount = Math.Max(0, changes[index - 1].StartIndexA + changes[index - 1].DeleteCount - 1);
                    yStartCount = Math.Max(0, changes[index - 1].StartIndexB + changes[index - 1].InsertCount - 1);
                }
                if (index < changes.Count - 1)
                {
                    xEndCount = Math.Min(mOldText.Length, changes[index + 1].StartIndexA);
                    yEndCount = Math.Min(mNewText.Length, changes[index + 1].StartIndexB);
                }
                else
                {
                    xEndCount = mOldText.Length;
                    yEndCount = mNewText.Length;
                }
                // The smaller room on the two sides limits the shift, because Adjust moves both
                // starts by the same offset.
                Int32 startCount = Math.Min(change.StartIndexA - xStartCount, change.StartIndexB - yStartCount);
                Int32 endCount = Math.Min(xEndCount - (change.StartIndexA + change.DeleteCount),
                    yEndCount - (change.StartIndexB + change.InsertCount));

                if (change.InsertCount > 0 && change.DeleteCount == 0)
                {
                    Int32 length = change.InsertCount;
                    // An insertion is scored in the new text, where its characters are; the
                    // returned offset and any new length are applied through Adjust.
                    Int32 offset = getChangeAdjustment(mNewText, change.StartIndexB,
                        startCount, endCount, ref length);
                    if (offset != 0)
                    {
                        change.Adjust(offset, length, 0);
                    }
                }
                else if (change.DeleteCount > 0 && change.InsertCount == 0)
                {
                    Int32 length = change.DeleteCount;
                    Int32 offset = getChangeAdjustment(mOldText, change.StartIndexA,
                        startCount, endCount, ref length);
                    if (offset != 0)
                    {
                        change.Adjust(offset, 0, length);
                    }
                }
            }
            // Second pass: each change is compared with the one before it, looking for a deletion
            // and an insertion at the same place.
            for (Int32 index = 1; index < changes.Count; index++)
            {
                EditScriptChange currentChange;
                EditScriptChange nextChange;
                Boolean shouldCheckChange;
                if (changes[index].InsertCount > 0)
                {
                    // An insertion pairs with the deletion just before it when both share a new
                    // start and the insertion sits at the deletion's old start or end.
                    shouldCheckChange = changes[index - 1].DeleteCount > 0 &&
                        (changes[index].StartIndexA == changes[index - 1].StartIndexA ||
                        changes[index].StartIndexA == changes[index - 1].StartIndexA + changes[index - 1].DeleteCount) &&
                        changes[index].StartIndexB == changes[index - 1].StartIndexB;
                    currentChange = changes[index];
                    nextChange = changes[index - 1];
                }
                else if (changes[index].DeleteCount > 0)
                {
                    // A deletion pairs with the insertion just before it when both share an old
                    // start and the deletion sits at the insertion's new start or end.
                    shouldCheckChange = changes[index - 1].InsertCount > 0 &&
                        (changes[index].StartIndexB == changes[index - 1].StartIndexB ||
                        changes[index].StartIndexB == changes[index - 1].StartIndexB + changes[index - 1].InsertCount) &&
                        changes[index].StartIndexA == changes[index - 1].StartIndexA;
                    currentChange = changes[index - 1];
                    nextChange = changes[index];
                }
                else
                {
                    shouldCheckChange = false;
                    currentChange = null;
                    nextChange = null;
                }
                if (shouldCheckChange)
                {
                    // Both scores start from the untrimmed placement, so a trim has to reach an
                    // equal or better combined score.
                    Int32 minCount = Math.Min(currentChange.InsertCount, nextChange.DeleteCount);
                    Int32 startCount = scorePlacement(mNewText, currentChange.StartIndexB, currentChange.InsertCount) +
                        scorePlacement(mOldText, nextChange.StartIndexA, nextChange.DeleteCount);
                    Int32 endCount = startCount;
                    Int32 removedStartCount = 0;
                    Int32 removedEndCount = 0;
                    // Tries dropping 1 to minCount shared leading characters, stops at the first
                    // mismatch, and keeps the largest trim that scores at least as well. Example:
                    // deleting "the cat" and inserting "the dog" after a space lets "the " go,
                    // since "cat" and "dog" then still start after a space, leaving only "cat" and
                    // "dog".
                    for (Int32 checkIndex = 1; checkIndex <= minCount; checkIndex++)
                    {
                        if (mOldText[nextChange.StartIndexA + checkIndex - 1] !=
                            mNewText[currentChange.StartIndexB + checkIndex - 1])
                        {
                            break;
                        }
                        Int32 newStartCount = scorePlacement(mNewText, currentChange.StartIndexB + checkIndex,
                            currentChange.InsertCount - checkIndex) +
                            scorePlacement(mOldText, nextChange.StartIndexA + checkIndex,
                            nextChange.DeleteCount - checkIndex);
                        if (newStartCount >= startCount)
                        {
                            startCount = newStartCount;
                            removedStartCount = checkIndex;
                        }
                    }
                    // Same search from the ends, limited to what the leading trim left.
                    for (Int32 checkIndex = 1; checkIndex <= (minCount - removedStartCount); checkIndex++)
                    {
                        if (mOldText[nextChange.StartIndexA + nextChange.DeleteCount - checkIndex] !=
                            mNewText[currentChange.StartIndexB + currentChange.InsertCount - checkIndex])
                        {
                            break;
                        }
                        Int32 newEndCount = scorePlacement(mNewText, currentChange.StartIndexB,
                            currentChange.InsertCount - checkIndex) +
                            scorePlacement(mOldText, nextChange.StartIndexA,
                            nextChange.DeleteCount - checkIndex);
                        if (newEndCount >= endCount)
                        {
                            endCount = newEndCount;
                            removedEndCount = checkIndex;
                        }
                    }
                    // Both changes are rebuilt from the trimmed start, which moves by
                    // removedStartCount on both sides, with counts reduced by both trims.
                    if (removedStartCount > 0 || removedEndCount > 0)
                    {
                        if (changes[index].InsertCount > 0)
                        {
                            changes[index - 1] = new EditScriptDeletion(nextChange.StartIndexA + removedStartCount,
                                currentChange.StartIndexB + removedStartCount,
                                nextChange.DeleteCount - removedStartCount - removedEndCount);
                            changes[index] = new EditScriptInsertion(nextChange.StartIndexA + removedStartCount,
                                currentChange.StartIndexB + removedStartCount,
                                currentChange.InsertCount - removedStartCount - removedEndCount);
                        }
                        else
                        {
                            changes[index] = new EditScriptDeletion(nextChange.StartIndexA + removedStartCount,
                                currentChange.StartIndexB + removedStartCount,
                                nextChange.DeleteCount - removedStartCount - removedEndCount);
                            changes[index - 1] = new EditScriptInsertion(nextChange.StartIndexA + removedStartCount,
                                currentChange.StartIndexB + removedStartCount,
                                currentChange.InsertCount - removedStartCount - removedEndCount);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Searches for the best shift of a block of length characters starting at startIndex,
        /// moving left by up to maximumLeftAdjustment and right by up to maximumRightAdjustment. A
        /// one-step shift keeps the text the same only when the character entering one end equals
        /// the one leaving the other; such placements are scored. Where they differ, the block may
        /// grow or shrink by one at whitespace. Returns the best offset, 0 if nothing beats the
        /// start, and writes the matching length back.
        /// </summary>
        private static Int32 getChangeAdjustment(String text, Int32 startIndex,
            Int32 maximumLeftAdjustment,
            Int32 maximumRightAdjustment, ref Int32 length)
        {
            Int32 originalLength = length;
            Int32 best = scorePlacement(text, startIndex, length);
            Int32 bestIndex = 0;
            Int32 bestLength = length;
            Int32 xEndCount = startIndex + length + maximumRightAdjustment;
            if (best < MaximumPlacementScore)
            {
                // Example: in "see the the end", a block of 4 at 5 ("he t") scores 0. Moving to 4
                // is allowed because text[4] equals text[8], and "the " scores (2 << 2) | 0 = 8,
                // so the offset becomes -1 with length 4.
                for (Int32 leftIndex = startIndex - maximumLeftAdjustment, index = startIndex - 1;
                    index >= leftIndex; index--)
                {
                    // Each flag is true when its character is whitespace, since IsCompared is
                    // negated.
                    Boolean leftOfChangeIsCompared =
                            !StringWordWrapper.IsCompared(text[index]);
                    Boolean rightOfChangeIsCompared =
                        !StringWordWrapper.IsCompared(text[index + length]);
                    if (text[index] == text[index + length])
                    {
                        Int32 newPlacement = scorePlacement(text, index, length);
                        if (newPlacement <= best)
                        {
                            continue;
                        }
                        best = newPlacement;
                        bestIndex = index - startIndex;
                        bestLength = length;
                        if (best == MaximumPlacementScore)
                        {
                            break;
                        }
                        continue;
                    }
                    // Whitespace enters on the left while text sits on the right, so the block
                    // grows by one, provided it stays within the right bound.
                    if (leftOfChangeIsCompared && !rightOfChangeIsCompared && index + length < xEndCount)
                    {
                        // Adding another character is legal.
                        length++;
                    }
                    else if (rightOfChangeIsCompared && !leftOfChangeIsCompared && length > 1)
                    {
                        // Subtract the next character.
                        length--;
                        // Text on the left and whitespace on the right shorten the block instead;
                        // index++ cancels the loop's decrement, so the same start is tried again
                        // with the shorter length.
                        index++;
                    }
                    else
                    {
                        break;
                    }
                }
                // The right-hand search runs only if the left one did not reach the maximum score,
                // and it starts again from the unchanged length.
                if (best < MaximumPlacementScore)
                {
                    length = originalLength;
                    xEndCount = startIndex + length + maximumRightAdjustment;
                    // The bound xIndex works out to startIndex + maximumRightAdjustment.
                    for (Int32 xIndex = startIndex + xEndCount - (startIndex + length),
                        index = startIndex + 1; index <= xIndex; index++)
                    {
                        Boolean leftOfChangeIsCompared =
                            !StringWordWrapper.IsCompared(text[index - 1]);
                        Boolean rightOfChangeIsCompared =
                            !StringWordWrapper.IsCompared(text[index + length - 1]);
                        // Moving right by one keeps the text the same when the character leaving
                        // on the left equals the one entering on the right.
                        if (text[index + length - 1] ==
                            text[index - 1])
                        {
                            Int32 newPlacement = scorePlacement(text, index, length);
                            if (newPlacement <= best)
                            {
                                continue;
                            }
                            best = newPlacement;
                            bestIndex = index - startIndex;
                            bestLength = length;
                            if (best == MaximumPlacementScore)
                            {
                                break;
                            }
                            continue;
                        }
                        // Mirror of the left search: whitespace leaving on the left shortens the
                        // block, and whitespace entering on the right lengthens it, each adjusting
                        // the loop bounds to match.
                        if (leftOfChangeIsCompared && !rightOfChangeIsCompared && length > 1)
                        {
                            // Subtract the next character.
                            length--;
                            xIndex++;
                        }
                        else if (rightOfChangeIsCompared && !leftOfChangeIsCompared && index + length < xEndCount)
                        {
                            // Adding another character is legal.
                            length++;
                            index--;
                            xIndex--;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
            length = bestLength;
            return (bestIndex);
        }

        /// <summary>
        /// Rates each end of text[startIndex, startIndex + length): 3 at the string edge or next to
        /// '\n', 2 next to other whitespace, 1 next to punctuation or symbols, 0 next to a letter
        /// or digit. Because the start occupies the higher bits, a better start always beats any
        /// end. Example: in "a big dog", "big" at 2 with length 3 has spaces on both sides and
        /// scores (2 &lt;&lt; 2) | 2 = 10.
        /// </summary>
        private static Int32 scorePlacement(String text, Int32 startIndex, Int32 length)
        {
            Int32 startScore;
            // Score the proposed start.
            if (startIndex == 0 || text[startIndex - 1] == '\n')
            {
                // Best score ever.  Start of string is unbeatable, as are paragraph breaks.
                startScore = 3;
            }
            else if (Char.IsWhiteSpace(text[startIndex - 1]))
            {
                startScore = 2;
            }
            else if (Char.IsLetterOrDigit(text[startIndex - 1]))
            {
                startScore = 0;
            }
            else
            {
                startScore = 1;
            }

            Int32 endScore;
            Int32 endIndex = startIndex + length;
            // Score the proposed end
            if (endIndex == text.Length || text[endIndex] == '\n')
            {
                // Best score ever.  End of string is unbeatable, as are paragraph breaks.
                endScore = 3;
            }
            else if (Char.IsWhiteSpace(text[endIndex]))
            {
                endScore = 2;
            }
            else if (Char.IsLetterOrDigit(text[endIndex]))
            {
                endScore = 0;
            }
            else
            {
                endScore = 1;
            }
            return ((startScore << 2) | endScore);
        }

        /// <summary>
        /// Records old-document text at oldTextIndex, with its OpenXml bytes and plain text, placed
        /// at newTextIndex in the new document. Both indexes are document positions after the
        /// mapping in getTextChanges.
        /// </summary>
        private void processDeletion(Int32 oldTextIndex, Int32 newTextIndex, Int32 length)
        {
            Int32 changeNewPosition = newTextIndex;
            Int32 changeLength = length;
            DocumentRange range = mWorkingOldEditor.Document.CreateRange(oldTextIndex, changeLength);
            Byte[] data = mWorkingOldEditor.Document.GetOpenXmlBytes(range);
            String changeText = mWorkingOldEditor.Document.GetText(range);
            DeletionInfo item = new DeletionInfo(changeNewPosition, changeLength, data, changeText);
            mChangeList.Add(item);
        }
        /// <summary>
        /// Text-only counterpart that carries no OpenXml data; Substring requires the range to lie
        /// within oldText.
        /// </summary>
        private void processDeletionTextOnly(String oldText, Int32 oldTextIndex, Int32 newTextIndex, Int32 length)
        {
            Int32 changeNewPosition = newTextIndex;
            Int32 changeLength = length;
            String changeText = oldText.Substring(oldTextIndex, changeLength);
            DeletionInfo item = new DeletionInfo(changeNewPosition, changeLength, null, changeText);
            mChangeList.Add(item);
        }

        /// <summary>
        /// Records new-document text with its OpenXml bytes; an insertion's reported position and
        /// its range both use the new index.
        /// </summary>
        private void processInsertion(Int32 newTextIndex, Int32 length)
        {
            Int32 changeNewPosition = newTextIndex;
            Int32 changeLength = length;
            DocumentRange range = mWorkingNewEditor.Document.CreateRange(newTextIndex, changeLength);
            Byte[] data = mWorkingNewEditor.Document.GetOpenXmlBytes(range);
            String changeText = mWorkingNewEditor.Document.GetText(range);
            InsertionInfo item = new InsertionInfo(changeNewPosition, changeLength, data, changeText);
            mChangeList.Add(item);
        }
        private void processInsertionTextOnly(String newText, Int32 newTextIndex, Int32 length)
        {
            Int32 changeNewPosition = newTextIndex;
            Int32 changeLength = length;
            String changeText = newText.Substring(newTextIndex, changeLength);
            InsertionInfo item = new InsertionInfo(changeNewPosition, changeLength, null, changeText);
            mChangeList.Add(item);
        }

        /// <summary>
        /// Replaces "\r\n" with "\n", so a Windows line break counts as one paragraph break for the
        /// tokeniser and the paragraph code; result positions refer to the cleaned strings.
        /// </summary>
        private void initializeTextOnly(String oldText, String newText)
        {
            mOldText = cleanText(oldText);
            mNewText = cleanText(newText);
            mChangeList = new List<ChangeInfo>();
        }
        /// <summary>
        /// Loads the OpenXml bytes into the working editors, where a null or empty array leaves an
        /// editor empty. It then extracts indexable text together with mappers that later convert
        /// positions back to the documents.
        /// </summary>
        private void initialize(RichEditorPlus displayControl, Boolean loadNewDocument)
        {
            mWorkingOldEditor = new RichEditorPlus();
            if (displayControl == null)
            {
                mWorkingNewEditor = new RichEditorPlus();
            }
            else
            {
                mWorkingNewEditor = displayControl;
            }
            if (mOldDocument != null && mOldDocument.Length > 0)
            {
                using (MemoryStream dataStream = new MemoryStream(mOldDocument))
                {
                    mWorkingOldEditor.LoadDocument(dataStream, DocumentFormat.OpenXml);
                }
            }
            if (loadNewDocument && mNewDocument != null && mNewDocument.Length > 0)
            {
                using (MemoryStream dataStream = new MemoryStream(mNewDocument))
                {
                    mWorkingNewEditor.LoadDocument(dataStream, DocumentFormat.OpenXml);
                }
            }
            // Every comparison runs on the mappers' Text; document positions are recovered only at
            // the end of getTextChanges.
            mOldTextMapper = getText(mWorkingOldEditor);
            mNewTextMapper = getText(mWorkingNewEditor);
            mOldText = mOldTextMapper.Text;
            mNewText = mNewTextMapper.Text;

            mChangeList = new List<ChangeInfo>();
        }
        private static OffsetMappingText getText(RichEditorPlus editor)
        {
            return(editor.GetIndexableText(editor.Document.Range));
        }

        private static String cleanText(String text)
        {
            return text.Replace("\r\n", "\n");
        }

        /// <summary>
        /// Returns the position of every '\n' in the range, followed by the range end, so the last
        /// paragraph has an end even without a break. Example: "ab\ncd" gives [2, 5] and an empty
        /// text gives [0]. When IndexOf fails, startIndex is -1, which is why the final entry is
        /// startIndex + length + 1.
        /// </summary>
        private static Int32[] findParagraphs(String text, Int32 startIndex, Int32 length)
        {
            if (startIndex == text.Length)
            {
                return (new Int32[] { startIndex + length });
            }
            List<Int32> results = new List<Int32>();
            length += startIndex;
            startIndex--;
            while ((startIndex = text.IndexOf('\n', startIndex + 1, length - startIndex - 1)) >= 0)
            {
                results.Add(startIndex);
            }
            results.Add(startIndex + length + 1);
            return (results.ToArray());
        }

        /// <summary>
        /// Shared comparers without state. NewOld orders by new start and then old start, OldNew by
        /// old start and then new start, and Merge places deletions by old start ahead of
        /// insertions by new start.
        /// </summary>
        private static NewOldComparer mNewOldComparer = new NewOldComparer();
        private static OldNewComparer mOldNewComparer = new OldNewComparer();
        private static MergeComparer mMergeComparer = new MergeComparer();

        /// <summary>
        /// Exposes each character of a string as one element through IDifferencableString; null
        /// text is rejected.
        /// </summary>
        private class StringCharacterWrapper : IDifferencableString<Char>
        {
            private String mText;

            public StringCharacterWrapper(String text)
            {
                if (text == null)
                {
                    throw new ArgumentNullException("text");
                }
                mText = text;
            }

            public Int32 Length
            {
                get { return (mText.Length); }
            }

            public Char this[Int32 index]
            {
                get { return (mText[index]); }
            }
        }

        /// <summary>
        /// Presents a text to Lcs as a sequence of DifferenceToken blocks produced by Tokenizer,
        /// and maps token indexes back to character positions for MappedEditScriptChange.
        /// Whitespace between blocks belongs to no token.
        /// </summary>
        private class StringWordWrapper : IDifferencableString<DifferenceToken>
        {
            /// <summary>
            /// Splits text into blocks. A block starts at a non-whitespace character and takes in
            /// completed words until one is not accepted by TextUtility.IsStopWord; it ends at the
            /// end of that word. For each block the tokenizer records its start, its end, and
            /// whether a '\n' follows it before the next block.
            /// </summary>
            private class Tokenizer
            {
                private String mText;
                private List<Int32> mStartIndexes;
                private List<Int32> mEndIndexes;
                private List<Boolean> mIsEndOfParagraphs;
                private Int32 mCurrentIndex;
                private Char mCurrentCharacter;
                private Int32 mCurrentType;
                private String mPreviousWord;
                private Int32 mWordStartIndex;
                private Char mPreviousCharacter;
                private Int32 mPreviousType;
                private Int32 mWordEndIndex;

                public Tokenizer()
                {
                }

                /// <summary>
                /// A block is open while more starts than ends have been recorded.
                /// </summary>
                private Boolean IsInBlock
                {
                    get { return (mStartIndexes.Count > mEndIndexes.Count); }
                }
                /// <summary>
                /// Start of the most recently begun block, or -1 before any block has started.
                /// </summary>
                private Int32 CurrentBlockStartIndex
                {
                    get
                    {
                        if (mStartIndexes.Count > 0)
                        {
                            return (mStartIndexes[mStartIndexes.Count - 1]);
                        }
                        return (-1);
                    }
                }

                public void Tokenize(String text, out Int32[] startIndexes,
                    out Int32[] lengths, out Boolean[] isEndOfParagraphs)
                {
                    mStartIndexes = new List<Int32>();
                    mEndIndexes = new List<Int32>();
                    mIsEndOfParagraphs = new List<Boolean>();
                    mText = text;
                    mPreviousWord = String.Empty;
                    mWordStartIndex = -1;
                    mPreviousCharacter = (Char)0;
                    mPreviousType = -1;
                    Int32 blockEndIndex = -1;

                    mCurrentIndex = 0;
                    while (mCurrentIndex < mText.Length)
                    {
                        mCurrentCharacter = mText[mCurrentIndex];
                        mCurrentType = getCharacterType(mCurrentCharacter);
                        if (IsInBlock)
                        {
                            // blockEndIndex follows the end of the last non-whitespace run, so a
                            // block cut off by the end of the text leaves out trailing whitespace.
                            if (mPreviousType > 0)
                            {
                                blockEndIndex = mCurrentIndex;
                            }
                            if (isEndOfWord(mPreviousType, mCurrentType, mPreviousCharacter, mCurrentCharacter))
                            {
                                String currentWord;
                                // A word is completed only when the previous character was not
                                // whitespace; passing from whitespace to text only marks where the
                                // next word starts.
                                if (mPreviousType > 0)
                                {
                                    currentWord = mText.Substring(mWordStartIndex, mCurrentIndex - mWordStartIndex);
                                    mWordEndIndex = mCurrentIndex;
                                }
                                else
                                {
                                    currentWord = null;
                                }
                                if (isEndOfBlock(mPreviousWord, currentWord))
                                {
                                    endBlock();
                                }
                                else
                                {
                                    mWordStartIndex = mCurrentIndex;
                                    if (currentWord != null)
                                    {
                                        mPreviousWord = currentWord;
                                    }
                                }
                            }
                        }
                        // Checked again after a possible endBlock, so a non-whitespace character
                        // that ended a block immediately starts the next one.
                        if (!IsInBlock)
                        {
                            if (mCurrentType != 0)
                            {
                                startBlock();
                            }
                            else if (mCurrentCharacter == '\n' && mIsEndOfParagraphs.Count < mStartIndexes.Count)
                            {
                                // A '\n' between blocks marks the previous block as ending a
                                // paragraph; the count check makes sure only the first break after
                                // a block counts.
                                mIsEndOfParagraphs.Add(true);
                            }
                        }
                        mPreviousCharacter = mCurrentCharacter;
                        mPreviousType = mCurrentType;
                        mCurrentIndex++;
                    }
                    // A block still open at the end is closed at blockEndIndex.
                    if (IsInBlock)
                    {
                        if (mPreviousType > 0)
                        {
                            blockEndIndex = mText.Length;
                        }
                        mWordEndIndex = blockEndIndex;
                        endBlock();
                    }
                    // The final block always counts as ending a paragraph, so both arrays end up
                    // with one entry per block.
                    if (mIsEndOfParagraphs.Count < mStartIndexes.Count)
                    {
                        mIsEndOfParagraphs.Add(true);
                    }
                    startIndexes = mStartIndexes.ToArray();
                    lengths = new Int32[mStartIndexes.Count];
                    for (Int32 index = 0; index < lengths.Length; index++)
                    {
                        lengths[index] = (mEndIndexes[index] - mStartIndexes[index]);
                    }
                    isEndOfParagraphs = mIsEndOfParagraphs.ToArray();
                }
                /// <summary>
                /// previousWord is not consulted: a block ends at the first completed word that
                /// TextUtility.IsStopWord does not accept, and a null word, meaning whitespace,
                /// never ends it.
                /// </summary>
                private Boolean isEndOfBlock(String previousWord, String currentWord)
                {
                    if (currentWord == null)
                    {
                        return (false);
                    }
                    return (!TextUtility.IsStopWord(currentWord));
                }
                /// <summary>
                /// Decides whether a word boundary lies between two characters. A run of one
                /// repeated symbol stays one word, so "..." is one word but ".," splits. A letter
                /// or digit followed by one of . , ; : ? ! or by a connector or dash keeps the word
                /// going, as does a connector or dash followed by a letter or digit. So
                /// "well-known" and "end." are single words.
                /// </summary>
                private static Boolean isEndOfWord(Int32 previousType, Int32 currentType,
                    Char previous, Char current)
                {
                    if (current == (Char)0)
                    {
                        return (true);
                    }
                    if (previousType == currentType)
                    {
                        if (currentType == 2 && current != previous)
                        {
                            return (true);
                        }
                        return (false);
                    }
                    else if (previousType == 1 && currentType == 2)
                    {
                        if (isEndingPunctuation(current))
                        {
                            return (false);
                        }
                        UnicodeCategory category = Char.GetUnicodeCategory(current);
                        if (category == UnicodeCategory.ConnectorPunctuation ||
                            category == UnicodeCategory.DashPunctuation)
                        {
                            return (false);
                        }
                    }
                    else if (previousType == 2 && currentType == 1)
                    {
                        UnicodeCategory category = Char.GetUnicodeCategory(previous);
                        if (category == UnicodeCategory.ConnectorPunctuation ||
                            category == UnicodeCategory.DashPunctuation)
                        {
                            return (false);
                        }
                    }
                    return (true);
                }
                private static Boolean isEndingPunctuation(Char current)
                {
                    return (current == '.' || current == ',' || current == ';' || current == ':' || current == '?' || current == '!');
                }
                /// <summary>
                /// Before a new block opens, the previous block is marked as not ending a paragraph
                /// unless a '\n' has already marked it.
                /// </summary>
                private void startBlock()
                {
                    if(mIsEndOfParagraphs.Count < mStartIndexes.Count)
                    {
                        mIsEndOfParagraphs.Add(false);
                    }
                    mStartIndexes.Add(mCurrentIndex);
                    mWordStartIndex = mCurrentIndex;
                    mWordEndIndex = mCurrentIndex;
                }
                /// <summary>
                /// The end is the end of the last completed word, so whitespace after it stays
                /// outside the block.
                /// </summary>
                private void endBlock()
                {
                    mEndIndexes.Add(mWordEndIndex);
                    mWordStartIndex = -1;
                    mWordEndIndex = -1;
                }
                /// <summary>
                /// Returns 0 for whitespace, 1 for a letter or digit, and 2 for anything else;
                /// Tokenize treats any type above 0 as text.
                /// </summary>
                private static Int32 getCharacterType(Char current)
                {
                    if (Char.IsWhiteSpace(current))
                    {
                        return (0);
                    }
                    if (Char.IsLetterOrDigit(current))
                    {
                        return (1);
                    }
                    return (2);
                }
            }

            private String mText;
            private DifferenceToken[] mTokens;
            private Int32[] mStartIndexes;
            private Int32[] mLengths;

            /// <summary>
            /// True if any non-whitespace character lies in [index1, index2); an empty or reversed
            /// range gives false.
            /// </summary>
            public static Boolean HasContentBetween(String text, Int32 index1, Int32 index2)
            {
                for (Int32 index = index1; index < index2; index++)
                {
                    if (IsCompared(text[index]))
                    {
                        return (true);
                    }
                }
                return (false);
            }
            public static Boolean IsCompared(Char c)
            {
                return (!Char.IsWhiteSpace(c));
            }
            /// <summary>
            /// Each token's text is its block's substring. Two tokens match only if their text and
            /// their end-of-paragraph flag both agree.
            /// </summary>
            public StringWordWrapper(String text)
            {
                if (text == null)
                {
                    throw new ArgumentNullException("text");
                }
                mText = text;
                Boolean[] isEndOfParagraphs; 

                Tokenizer tokenizer = new Tokenizer();
                tokenizer.Tokenize(text, out mStartIndexes, out mLengths, out isEndOfParagraphs);

                DifferenceToken[] tokens = new DifferenceToken[mStartIndexes.Length];
                for(Int32 index = 0; index < tokens.Length; index++)
                {
                    tokens[index] = new DifferenceToken(mText.Substring(mStartIndexes[index], mLengths[index]), isEndOfParagraphs[index]);
                }
                mTokens = tokens;
            }

            public Int32 StringLength
            {
                get { return (mText.Length); }
            }

            /// <summary>
            /// Converts a token index to a character position: the text length for one past the
            /// last token, and 0 for the first token, so a change starting at the first token also
            /// takes in any leading whitespace.
            /// </summary>
            public Int32 GetStringStartPosition(Int32 position)
            {
                if (position == mStartIndexes.Length)
                {
                    return (mText.Length);
                }
                if (position == 0)
                {
                    return (0);
                }
                return (mStartIndexes[position]);
            }
            /// <summary>
            /// Character end of a token. The last token, and one past it, extend to the text
            /// length, so trailing whitespace belongs to a change at the end. Example: in "the cat
            /// " with tokens at 0 and 4 of length 3, token 0 ends at 3 and token 1 at 9.
            /// </summary>
            public Int32 GetStringEndPosition(Int32 position)
            {
                if (position == mStartIndexes.Length || position == mStartIndexes.Length - 1)
                {
                    return (mText.Length);
                }
                return (mStartIndexes[position] + mLengths[position]);
            }
            public String GetText(Int32 position)
            {
                return (mTokens[position].Text);
            }
            public Int32 Length
            {
                get { return (mStartIndexes.Length); }
            }

            public DifferenceToken this[Int32 index]
            {
                get { return (mTokens[index]); }
            }
        }

        /// <summary>
        /// A token compared by its text and by whether it ends a paragraph. Any token that ends a
        /// paragraph sorts after any that does not, and otherwise order follows String.CompareTo;
        /// equality means CompareTo returns 0.
        /// </summary>
        private class DifferenceToken : IComparable<DifferenceToken>, IEquatable<DifferenceToken>
        {
            private String mText;
            private Boolean mIsEndOfParagraph;

            public DifferenceToken(String text, Boolean isEndOfParagraph)
            {
                if (text == null)
                {
                    throw new ArgumentNullException("text");
                }
                mText = text;
                mIsEndOfParagraph = isEndOfParagraph;
            }

            public String Text
            {
                get { return (mText); }
            }

            public Int32 CompareTo(DifferenceToken other)
            {
                if (other == null)
                {
                    return (1);
                }
                if (mIsEndOfParagraph)
                {
                    if (!other.mIsEndOfParagraph)
                    {
                        return (1);
                    }
                }
                else if (other.mIsEndOfParagraph)
                {
                    return (-1);
                }
                return (mText.CompareTo(other.mText));
            }

            public Boolean Equals(DifferenceToken other)
            {
                return (CompareTo(other) == 0);
            }
            public override Boolean Equals(Object obj)
            {
                return (CompareTo(obj as DifferenceToken) == 0);
            }
            public override Int32 GetHashCode()
            {
                // Boolean's hash is 1 or 0, so shifting it left by 31 flips only the top bit for
                // paragraph-ending tokens, and equal tokens hash alike.
                return (mText.GetHashCode() ^ (mIsEndOfParagraph.GetHashCode() << 31));
            }
            /// <summary>
            /// Handles nulls before calling CompareTo, so two nulls are equal and a single null is
            /// unequal.
            /// </summary>
            public static Boolean operator ==(DifferenceToken x, DifferenceToken y)
            {
                if (Object.ReferenceEquals(x, null))
                {
                    if (Object.ReferenceEquals(y, null))
                    {
                        return (true);
                    }
                    return (false);
                }
                if (Object.ReferenceEquals(y, null))
                {
                    return (false);
                }
                return (x.CompareTo(y) == 0);
            }
            public static Boolean operator !=(DifferenceToken x, DifferenceToken y)
            {
                return(!(x == y));
            }
        }

        /// <summary>
        /// Single instance handed to Lcs: nulls sort first and equal each other; otherwise it
        /// defers to DifferenceToken.
        /// </summary>
        private class DifferenceTokenComparer : IComparer<DifferenceToken>, IEqualityComparer<DifferenceToken>
        {
            public static DifferenceTokenComparer Instance = new DifferenceTokenComparer();
            private DifferenceTokenComparer() { }
            public Int32 Compare(DifferenceToken x, DifferenceToken y)
            {
                if (Object.ReferenceEquals(x, null))
                {
                    if(Object.ReferenceEquals(y, null))
                    {
                        return(0);
                    }
                    return(-1);
                }
                if(Object.ReferenceEquals(y, null))
                {
                    return(1);
                }
                return(x.CompareTo(y));
            }
            public Boolean Equals(DifferenceToken x, DifferenceToken y)
            {
                return (Compare(x, y) == 0);
            }
            public Int32 GetHashCode(DifferenceToken obj)
            {
                if (Object.ReferenceEquals(obj, null))
                {
                    return (0);
                }
                return (obj.GetHashCode());
            }
        }

        /// <summary>
        /// A token-level change restated in character positions of the two texts. It can be changed
        /// through Adjust and OffsetB, so adjustChanges shifts it in place. Only one count is ever
        /// set, so a mapped change is always either a pure deletion or a pure insertion.
        /// </summary>
        private class MappedEditScriptChange : EditScriptChange
        {
            private Int32 mStartIndexA;
            private Int32 mStartIndexB;
            private Int32 mDeleteCount;
            private Int32 mInsertCount;

            public static Int32 GetCount(EditScriptChange original,
                StringWordWrapper aWrapper, StringWordWrapper bWrapper)
            {
                Int32 startIndexA, startIndexB, count;
                getInfo(original, aWrapper, bWrapper, out startIndexA, out startIndexB,
                    out count);
                return (count);
            }

            /// <summary>
            /// Maps token starts to character starts; the count runs from the mapped start to the
            /// end of the last covered token, or to the text end when the change reaches the last
            /// token. Example: with tokens at 0, 4 and 8, each of length 3, deleting one token at
            /// index 1 gives start 4 and count 7 - 4 = 3.
            /// </summary>
            private static void getInfo(EditScriptChange original, StringWordWrapper aWrapper, StringWordWrapper bWrapper,
                out Int32 startIndexA, out Int32 startIndexB, out Int32 count)
            {
                startIndexA = aWrapper.GetStringStartPosition(original.StartIndexA);
                // A pure deletion after the first new token is placed at the end of the preceding
                // new token, so it appears right after that word rather than before the next one.
                if (original.StartIndexB > 0 && original.InsertCount == 0 &&
                    original.DeleteCount > 0)
                {
                    startIndexB = bWrapper.GetStringEndPosition(original.StartIndexB - 1);
                }
                else
                {
                    startIndexB = bWrapper.GetStringStartPosition(original.StartIndexB);
                }
                count = 0;
                Int32 addTo = original.DeleteCount;
                if (addTo > 0)
                {
                    Int32 endA = original.StartIndexA + addTo;
                    if (endA < aWrapper.Length)
                    {
                        endA = aWrapper.GetStringEndPosition(endA - 1);
                    }
                    else
                    {
                        endA = aWrapper.StringLength;
                    }
                    count = endA - startIndexA;
                }
                addTo = original.InsertCount;
                if (addTo > 0)
                {
                    Int32 endB = original.StartIndexB + addTo;
                    if (endB < bWrapper.Length)
                    {
                        endB = bWrapper.GetStringEndPosition(endB - 1);
                    }
                    else
                    {
                        endB = bWrapper.StringLength;
                    }
                    count = endB - startIndexB;
                }
            }

            public MappedEditScriptChange(EditScriptChange original,
                StringWordWrapper aWrapper, StringWordWrapper bWrapper)
            {
                // A change that deletes fills mDeleteCount, and any other change fills
                // mInsertCount.
                if (original.DeleteCount > 0)
                {
                    getInfo(original, aWrapper, bWrapper, out mStartIndexA,
                        out mStartIndexB, out mDeleteCount);
                }
                else
                {
                    getInfo(original, aWrapper, bWrapper, out mStartIndexA,
                        out mStartIndexB, out mInsertCount);
                }
            }

            public override Int32 StartIndexA
            {
                get { return (mStartIndexA); }
            }
            public override Int32 StartIndexB
            {
                get { return (mStartIndexB); }
            }
            public override Int32 DeleteCount
            {
                get { return (mDeleteCount); }
            }
            public override Int32 InsertCount
            {
                get { return (mInsertCount); }
            }

            /// <summary>
            /// Moves both starts by the same offset, since the unchanged text around the change is
            /// identical on both sides, and replaces both counts.
            /// </summary>
            public void Adjust(Int32 offset, Int32 newInsertCount, Int32 newDeleteCount)
            {
                mStartIndexA += offset;
                mStartIndexB += offset;
                mInsertCount = newInsertCount;
                mDeleteCount = newDeleteCount;
            }

            /// <summary>
            /// Sets the new-side start outright rather than adding to it.
            /// </summary>
            public void OffsetB(Int32 newStartIndexB)
            {
                mStartIndexB = newStartIndexB;
            }
        }

        /// <summary>
        /// Orders by new start, then old start; nulls come first.
        /// </summary>
        private class NewOldComparer : IComparer<EditScriptChange>
        {
            public Int32 Compare(EditScriptChange x, EditScriptChange y)
            {
                if (x == null)
                {
                    if (y == null)
                    {
                        return (0);
                    }
                    return (-1);
                }
                if (y == null)
                {
                    return (1);
                }
                Int32 result = x.StartIndexB.CompareTo(y.StartIndexB);
                if (result == 0)
                {
                    return (x.StartIndexA.CompareTo(y.StartIndexA));
                }
                return (result);
            }
        }
        /// <summary>
        /// Orders by old start, then new start; nulls come first.
        /// </summary>
        private class OldNewComparer : IComparer<EditScriptChange>
        {
            public Int32 Compare(EditScriptChange x, EditScriptChange y)
            {
                if (x == null)
                {
                    if (y == null)
                    {
                        return (0);
                    }
                    return (-1);
                }
                if (y == null)
                {
                    return (1);
                }
                Int32 result = x.StartIndexA.CompareTo(y.StartIndexA);
                if (result == 0)
                {
                    return (x.StartIndexB.CompareTo(y.StartIndexB));
                }
                return (result);
            }
        }
        /// <summary>
        /// Deletions, meaning any change with a non-zero delete count, sorted by old start, come
        /// before insertions sorted by new start; nulls come first. splitAndTrimChanges relies on
        /// this grouping.
        /// </summary>
        private class MergeComparer : IComparer<EditScriptChange>
        {
            public Int32 Compare(EditScriptChange x, EditScriptChange y)
            {
                if (x == null)
                {
                    if (y == null)
                    {
                        return (0);
                    }
                    return (-1);
                }
                if (y == null)
                {
                    return (1);
                }
                if (x.DeleteCount == 0)
                {
                    if (y.DeleteCount == 0)
                    {
                        return (x.StartIndexB.CompareTo(y.StartIndexB));
                    }
                    return (1);
                }
                if (y.DeleteCount == 0)
                {
                    return (-1);
                }
                return (x.StartIndexA.CompareTo(y.StartIndexA));
            }
        }
    }
}
