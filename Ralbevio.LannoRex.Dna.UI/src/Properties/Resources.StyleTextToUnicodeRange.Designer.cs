namespace Ralbevio.LannoRex.Dna.UI.Properties {
    using System;
    
    
    internal partial class Resources {
        
        /// <summary>
        ///   Looks up a localized string similar to Bulleted.
        /// </summary>
        internal static string StyleText_ListMode_Bulleted {
            get {
                return ResourceManager.GetString("StyleText_ListMode_Bulleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to None.
        /// </summary>
        internal static string StyleText_ListMode_None {
            get {
                return ResourceManager.GetString("StyleText_ListMode_None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Numbered.
        /// </summary>
        internal static string StyleText_ListMode_Numbered {
            get {
                return ResourceManager.GetString("StyleText_ListMode_Numbered", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to /.
        /// </summary>
        internal static string StyleText_ListSeparator {
            get {
                return ResourceManager.GetString("StyleText_ListSeparator", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to not all caps.
        /// </summary>
        internal static string StyleText_NotAllCaps {
            get {
                return ResourceManager.GetString("StyleText_NotAllCaps", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to not bold.
        /// </summary>
        internal static string StyleText_NotBold {
            get {
                return ResourceManager.GetString("StyleText_NotBold", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to not is hidden.
        /// </summary>
        internal static string StyleText_NotIsHidden {
            get {
                return ResourceManager.GetString("StyleText_NotIsHidden", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to not keep lines together.
        /// </summary>
        internal static string StyleText_NotIsKeptOnSamePage {
            get {
                return ResourceManager.GetString("StyleText_NotIsKeptOnSamePage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to not keep paragraph with next.
        /// </summary>
        internal static string StyleText_NotIsKeptWithNextParagraph {
            get {
                return ResourceManager.GetString("StyleText_NotIsKeptWithNextParagraph", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to not page break before.
        /// </summary>
        internal static string StyleText_NotIsOnTopOfPage {
            get {
                return ResourceManager.GetString("StyleText_NotIsOnTopOfPage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to not italic.
        /// </summary>
        internal static string StyleText_NotItalic {
            get {
                return ResourceManager.GetString("StyleText_NotItalic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to not strikethrough.
        /// </summary>
        internal static string StyleText_NotStrikethrough {
            get {
                return ResourceManager.GetString("StyleText_NotStrikethrough", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to not subscript/superscript.
        /// </summary>
        internal static string StyleText_NotSubscriptSuperscript {
            get {
                return ResourceManager.GetString("StyleText_NotSubscriptSuperscript", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to no widow/orphan control.
        /// </summary>
        internal static string StyleText_NoWidowOrphanControl {
            get {
                return ResourceManager.GetString("StyleText_NoWidowOrphanControl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lowercase Alphabetical.
        /// </summary>
        internal static string StyleText_NumberingStyle_LowercaseAlphabetical {
            get {
                return ResourceManager.GetString("StyleText_NumberingStyle_LowercaseAlphabetical", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lowercase Roman.
        /// </summary>
        internal static string StyleText_NumberingStyle_LowercaseRoman {
            get {
                return ResourceManager.GetString("StyleText_NumberingStyle_LowercaseRoman", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Numeric.
        /// </summary>
        internal static string StyleText_NumberingStyle_Numeric {
            get {
                return ResourceManager.GetString("StyleText_NumberingStyle_Numeric", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Uppercase Alphabetical.
        /// </summary>
        internal static string StyleText_NumberingStyle_UppercaseAlphabetical {
            get {
                return ResourceManager.GetString("StyleText_NumberingStyle_UppercaseAlphabetical", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Uppercase Roman.
        /// </summary>
        internal static string StyleText_NumberingStyle_UppercaseRoman {
            get {
                return ResourceManager.GetString("StyleText_NumberingStyle_UppercaseRoman", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rightmost tab stop.
        /// </summary>
        internal static string StyleText_RightmostTabStop {
            get {
                return ResourceManager.GetString("StyleText_RightmostTabStop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to strikethrough.
        /// </summary>
        internal static string StyleText_Strikethrough {
            get {
                return ResourceManager.GetString("StyleText_Strikethrough", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to double strikethrough.
        /// </summary>
        internal static string StyleText_Strikethrough_Double {
            get {
                return ResourceManager.GetString("StyleText_Strikethrough_Double", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to subscript.
        /// </summary>
        internal static string StyleText_Subscript {
            get {
                return ResourceManager.GetString("StyleText_Subscript", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to superscript.
        /// </summary>
        internal static string StyleText_Superscript {
            get {
                return ResourceManager.GetString("StyleText_Superscript", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to hyphenation.
        /// </summary>
        internal static string StyleText_SuppressHyphenation {
            get {
                return ResourceManager.GetString("StyleText_SuppressHyphenation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to no numbering.
        /// </summary>
        internal static string StyleText_SuppressLineNumbers {
            get {
                return ResourceManager.GetString("StyleText_SuppressLineNumbers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to exclude.
        /// </summary>
        internal static string StyleText_TableOfContents_Exclude {
            get {
                return ResourceManager.GetString("StyleText_TableOfContents_Exclude", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to header.
        /// </summary>
        internal static string StyleText_TableOfContents_Header {
            get {
                return ResourceManager.GetString("StyleText_TableOfContents_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to level {0}.
        /// </summary>
        internal static string StyleText_TableOfContents_Level {
            get {
                return ResourceManager.GetString("StyleText_TableOfContents_Level", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} tab stop at {1}.
        /// </summary>
        internal static string StyleText_TabStopFormat {
            get {
                return ResourceManager.GetString("StyleText_TabStopFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Center.
        /// </summary>
        internal static string StyleText_TabStopType_Center {
            get {
                return ResourceManager.GetString("StyleText_TabStopType_Center", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Decimal.
        /// </summary>
        internal static string StyleText_TabStopType_Decimal {
            get {
                return ResourceManager.GetString("StyleText_TabStopType_Decimal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Left.
        /// </summary>
        internal static string StyleText_TabStopType_Left {
            get {
                return ResourceManager.GetString("StyleText_TabStopType_Left", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Right.
        /// </summary>
        internal static string StyleText_TabStopType_Right {
            get {
                return ResourceManager.GetString("StyleText_TabStopType_Right", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to automatic.
        /// </summary>
        internal static string StyleText_TextColor_Auto {
            get {
                return ResourceManager.GetString("StyleText_TextColor_Auto", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to dash dot dotted.
        /// </summary>
        internal static string StyleText_Underline_DashDotDotted {
            get {
                return ResourceManager.GetString("StyleText_Underline_DashDotDotted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to dash dotted.
        /// </summary>
        internal static string StyleText_Underline_DashDotted {
            get {
                return ResourceManager.GetString("StyleText_Underline_DashDotted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to dashed.
        /// </summary>
        internal static string StyleText_Underline_Dashed {
            get {
                return ResourceManager.GetString("StyleText_Underline_Dashed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to dotted.
        /// </summary>
        internal static string StyleText_Underline_Dotted {
            get {
                return ResourceManager.GetString("StyleText_Underline_Dotted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to double.
        /// </summary>
        internal static string StyleText_Underline_Double {
            get {
                return ResourceManager.GetString("StyleText_Underline_Double", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to double wave.
        /// </summary>
        internal static string StyleText_Underline_DoubleWave {
            get {
                return ResourceManager.GetString("StyleText_Underline_DoubleWave", resourceCulture);
            }
        }
        
        internal static string StyleText_Underline_DoubleWord {
            get {
                return ResourceManager.GetString("StyleText_Underline_DoubleWord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to long dashed.
        /// </summary>
        internal static string StyleText_Underline_LongDashed {
            get {
                return ResourceManager.GetString("StyleText_Underline_LongDashed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to none.
        /// </summary>
        internal static string StyleText_Underline_None {
            get {
                return ResourceManager.GetString("StyleText_Underline_None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to single.
        /// </summary>
        internal static string StyleText_Underline_Single {
            get {
                return ResourceManager.GetString("StyleText_Underline_Single", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to single words only.
        /// </summary>
        internal static string StyleText_Underline_SingleWord {
            get {
                return ResourceManager.GetString("StyleText_Underline_SingleWord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to thick dash dot dotted.
        /// </summary>
        internal static string StyleText_Underline_ThickDashDotDotted {
            get {
                return ResourceManager.GetString("StyleText_Underline_ThickDashDotDotted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to thick dash dotted.
        /// </summary>
        internal static string StyleText_Underline_ThickDashDotted {
            get {
                return ResourceManager.GetString("StyleText_Underline_ThickDashDotted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to thick dashed.
        /// </summary>
        internal static string StyleText_Underline_ThickDashed {
            get {
                return ResourceManager.GetString("StyleText_Underline_ThickDashed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to thick dotted.
        /// </summary>
        internal static string StyleText_Underline_ThickDotted {
            get {
                return ResourceManager.GetString("StyleText_Underline_ThickDotted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to thick long dashed.
        /// </summary>
        internal static string StyleText_Underline_ThickLongDashed {
            get {
                return ResourceManager.GetString("StyleText_Underline_ThickLongDashed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to thick.
        /// </summary>
        internal static string StyleText_Underline_ThickSingle {
            get {
                return ResourceManager.GetString("StyleText_Underline_ThickSingle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to thick wave.
        /// </summary>
        internal static string StyleText_Underline_ThickWave {
            get {
                return ResourceManager.GetString("StyleText_Underline_ThickWave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to wave.
        /// </summary>
        internal static string StyleText_Underline_Wave {
            get {
                return ResourceManager.GetString("StyleText_Underline_Wave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to automatic.
        /// </summary>
        internal static string StyleText_UnderlineColor_Auto {
            get {
                return ResourceManager.GetString("StyleText_UnderlineColor_Auto", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} lines.
        /// </summary>
        internal static string StyleText_WidowOrphanControlFormat {
            get {
                return ResourceManager.GetString("StyleText_WidowOrphanControlFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Character.
        /// </summary>
        internal static string StyleType_Character {
            get {
                return ResourceManager.GetString("StyleType_Character", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Paragraph.
        /// </summary>
        internal static string StyleType_Paragraph {
            get {
                return ResourceManager.GetString("StyleType_Paragraph", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Table.
        /// </summary>
        internal static string TableProperties_Cells_Unknown {
            get {
                return ResourceManager.GetString("TableProperties_Cells_Unknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This portion.
        /// </summary>
        internal static string TableProperties_CurrentColumn_Partial {
            get {
                return ResourceManager.GetString("TableProperties_CurrentColumn_Partial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This column.
        /// </summary>
        internal static string TableProperties_CurrentColumn_Unknown {
            get {
                return ResourceManager.GetString("TableProperties_CurrentColumn_Unknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The {0} columns.
        /// </summary>
        internal static string TableProperties_CurrentMultipleColumnFormat {
            get {
                return ResourceManager.GetString("TableProperties_CurrentMultipleColumnFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The {0} rows.
        /// </summary>
        internal static string TableProperties_CurrentMultipleRowFormat {
            get {
                return ResourceManager.GetString("TableProperties_CurrentMultipleRowFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This portion.
        /// </summary>
        internal static string TableProperties_CurrentRow_Partial {
            get {
                return ResourceManager.GetString("TableProperties_CurrentRow_Partial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This row.
        /// </summary>
        internal static string TableProperties_CurrentRow_Unknown {
            get {
                return ResourceManager.GetString("TableProperties_CurrentRow_Unknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The {0} column.
        /// </summary>
        internal static string TableProperties_CurrentSingleColumnFormat {
            get {
                return ResourceManager.GetString("TableProperties_CurrentSingleColumnFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The {0} row.
        /// </summary>
        internal static string TableProperties_CurrentSingleRowFormat {
            get {
                return ResourceManager.GetString("TableProperties_CurrentSingleRowFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The entire table.
        /// </summary>
        internal static string TableProperties_EntireTable {
            get {
                return ResourceManager.GetString("TableProperties_EntireTable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The {0} rows and {1} columns.
        /// </summary>
        internal static string TableProperties_RangeMultipleRowsMultipleColumns {
            get {
                return ResourceManager.GetString("TableProperties_RangeMultipleRowsMultipleColumns", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The {0} rows and {1} column.
        /// </summary>
        internal static string TableProperties_RangeMultipleRowsSingleColumn {
            get {
                return ResourceManager.GetString("TableProperties_RangeMultipleRowsSingleColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The {0} columns and {1} row.
        /// </summary>
        internal static string TableProperties_RangeSingleRowMultipleColumns {
            get {
                return ResourceManager.GetString("TableProperties_RangeSingleRowMultipleColumns", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} column and {1} row.
        /// </summary>
        internal static string TableProperties_RangeSingleRowSingleColumn {
            get {
                return ResourceManager.GetString("TableProperties_RangeSingleRowSingleColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The ruler already contains the maximum number of tab stops.
        /// </summary>
        internal static string TabStopEditor_CannotAddMoreStops {
            get {
                return ResourceManager.GetString("TabStopEditor_CannotAddMoreStops", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rightmost tab stop.
        /// </summary>
        internal static string TabStopOffset_Rightmost {
            get {
                return ResourceManager.GetString("TabStopOffset_Rightmost", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0:0.##}&quot;.
        /// </summary>
        internal static string TabStopOffset_Standard {
            get {
                return ResourceManager.GetString("TabStopOffset_Standard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Automatic.
        /// </summary>
        internal static string TextColor_Automatic {
            get {
                return ResourceManager.GetString("TextColor_Automatic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ({0}).
        /// </summary>
        internal static string TextColor_ColorFormat {
            get {
                return ResourceManager.GetString("TextColor_ColorFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Recent Colors.
        /// </summary>
        internal static string TextColorCategory_Recent {
            get {
                return ResourceManager.GetString("TextColorCategory_Recent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Standard Colors.
        /// </summary>
        internal static string TextColorCategory_Standard {
            get {
                return ResourceManager.GetString("TextColorCategory_Standard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Theme Colors.
        /// </summary>
        internal static string TextColorCategory_Theme {
            get {
                return ResourceManager.GetString("TextColorCategory_Theme", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Shows the Welcome dialog.
        /// </summary>
        internal static string UICommands_OpenWelcomeDialog_Description {
            get {
                return ResourceManager.GetString("UICommands_OpenWelcomeDialog_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show Welcome Dialog.
        /// </summary>
        internal static string UICommands_OpenWelcomeDialog_Name {
            get {
                return ResourceManager.GetString("UICommands_OpenWelcomeDialog_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Double.
        /// </summary>
        internal static string Underline_Double {
            get {
                return ResourceManager.GetString("Underline_Double", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Double Words only.
        /// </summary>
        internal static string Underline_DoubleWordsOnly {
            get {
                return ResourceManager.GetString("Underline_DoubleWordsOnly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DoubleWordsOnly.
        /// </summary>
        internal static string Underline_DoubleWordsOnlyName {
            get {
                return ResourceManager.GetString("Underline_DoubleWordsOnlyName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to None.
        /// </summary>
        internal static string Underline_None {
            get {
                return ResourceManager.GetString("Underline_None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to None.
        /// </summary>
        internal static string Underline_NoneName {
            get {
                return ResourceManager.GetString("Underline_NoneName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Single.
        /// </summary>
        internal static string Underline_Single {
            get {
                return ResourceManager.GetString("Underline_Single", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Single Words only.
        /// </summary>
        internal static string Underline_SingleWordsOnly {
            get {
                return ResourceManager.GetString("Underline_SingleWordsOnly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SingleWordsOnly.
        /// </summary>
        internal static string Underline_SingleWordsOnlyName {
            get {
                return ResourceManager.GetString("Underline_SingleWordsOnlyName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Undo {0} actions.
        /// </summary>
        internal static string Undo_ActionCountFormat {
            get {
                return ResourceManager.GetString("Undo_ActionCountFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        internal static string UndoRedo_Cancel {
            get {
                return ResourceManager.GetString("UndoRedo_Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Aegean Numbers.
        /// </summary>
        internal static string UnicodeRange_AegeanNumbers {
            get {
                return ResourceManager.GetString("UnicodeRange_AegeanNumbers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Alphabetic Presentation Forms.
        /// </summary>
        internal static string UnicodeRange_AlphabeticPresentationForms {
            get {
                return ResourceManager.GetString("UnicodeRange_AlphabeticPresentationForms", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ancient Greek Musical Notation.
        /// </summary>
        internal static string UnicodeRange_AncientGreekMusicalNotation {
            get {
                return ResourceManager.GetString("UnicodeRange_AncientGreekMusicalNotation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ancient Greek Numbers.
        /// </summary>
        internal static string UnicodeRange_AncientGreekNumbers {
            get {
                return ResourceManager.GetString("UnicodeRange_AncientGreekNumbers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Arabic.
        /// </summary>
        internal static string UnicodeRange_Arabic {
            get {
                return ResourceManager.GetString("UnicodeRange_Arabic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Arabic Presentation Forms-A.
        /// </summary>
        internal static string UnicodeRange_ArabicPresentationFormsA {
            get {
                return ResourceManager.GetString("UnicodeRange_ArabicPresentationFormsA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Arabic Presentation Forms-B.
        /// </summary>
        internal static string UnicodeRange_ArabicPresentationFormsB {
            get {
                return ResourceManager.GetString("UnicodeRange_ArabicPresentationFormsB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Arabic Supplement.
        /// </summary>
        internal static string UnicodeRange_ArabicSupplement {
            get {
                return ResourceManager.GetString("UnicodeRange_ArabicSupplement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Armenian.
        /// </summary>
        internal static string UnicodeRange_Armenian {
            get {
                return ResourceManager.GetString("UnicodeRange_Armenian", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Arrows.
        /// </summary>
        internal static string UnicodeRange_Arrows {
            get {
                return ResourceManager.GetString("UnicodeRange_Arrows", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Balinese.
        /// </summary>
        internal static string UnicodeRange_Balinese {
            get {
                return ResourceManager.GetString("UnicodeRange_Balinese", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Basic Latin.
        /// </summary>
        internal static string UnicodeRange_BasicLatin {
            get {
                return ResourceManager.GetString("UnicodeRange_BasicLatin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bengali.
        /// </summary>
        internal static string UnicodeRange_Bengali {
            get {
                return ResourceManager.GetString("UnicodeRange_Bengali", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Block Elements.
        /// </summary>
        internal static string UnicodeRange_BlockElements {
            get {
                return ResourceManager.GetString("UnicodeRange_BlockElements", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bopomofo.
        /// </summary>
        internal static string UnicodeRange_Bopomofo {
            get {
                return ResourceManager.GetString("UnicodeRange_Bopomofo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bopomofo Extended.
        /// </summary>
        internal static string UnicodeRange_BopomofoExtended {
            get {
                return ResourceManager.GetString("UnicodeRange_BopomofoExtended", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Box Drawing.
        /// </summary>
        internal static string UnicodeRange_BoxDrawing {
            get {
                return ResourceManager.GetString("UnicodeRange_BoxDrawing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Braille Patterns.
        /// </summary>
        internal static string UnicodeRange_BraillePatterns {
            get {
                return ResourceManager.GetString("UnicodeRange_BraillePatterns", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Buginese.
        /// </summary>
        internal static string UnicodeRange_Buginese {
            get {
                return ResourceManager.GetString("UnicodeRange_Buginese", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Buhid.
        /// </summary>
        internal static string UnicodeRange_Buhid {
            get {
                return ResourceManager.GetString("UnicodeRange_Buhid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Byzantine Musical Symbols.
        /// </summary>
        internal static string UnicodeRange_ByzantineMusicalSymbols {
            get {
                return ResourceManager.GetString("UnicodeRange_ByzantineMusicalSymbols", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cherokee.
        /// </summary>
        internal static string UnicodeRange_Cherokee {
            get {
                return ResourceManager.GetString("UnicodeRange_Cherokee", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CJK Compatibility.
        /// </summary>
        internal static string UnicodeRange_CjkCompatibility {
            get {
                return ResourceManager.GetString("UnicodeRange_CjkCompatibility", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CJK Compatibility Forms.
        /// </summary>
        internal static string UnicodeRange_CjkCompatibilityForms {
            get {
                return ResourceManager.GetString("UnicodeRange_CjkCompatibilityForms", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CJK Compatibility Ideographs.
        /// </summary>
        internal static string UnicodeRange_CjkCompatibilityIdeographs {
            get {
                return ResourceManager.GetString("UnicodeRange_CjkCompatibilityIdeographs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CJK Compatibility Ideographs Supplement.
        /// </summary>
        internal static string UnicodeRange_CjkCompatibilityIdeographsSupplement {
            get {
                return ResourceManager.GetString("UnicodeRange_CjkCompatibilityIdeographsSupplement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CJK Radicals Supplement.
        /// </summary>
        internal static string UnicodeRange_CjkRadicalsSupplement {
            get {
                return ResourceManager.GetString("UnicodeRange_CjkRadicalsSupplement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CJK Strokes.
        /// </summary>
        internal static string UnicodeRange_CjkStrokes {
            get {
                return ResourceManager.GetString("UnicodeRange_CjkStrokes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CJK Symbols and Punctuation.
        /// </summary>
        internal static string UnicodeRange_CjkSymbolsAndPunctuation {
            get {
                return ResourceManager.GetString("UnicodeRange_CjkSymbolsAndPunctuation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CJK Unified Ideographs.
        /// </summary>
        internal static string UnicodeRange_CjkUnifiedIdeographs {
            get {
                return ResourceManager.GetString("UnicodeRange_CjkUnifiedIdeographs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CJK Unified Ideographs Extension A.
        /// </summary>
        internal static string UnicodeRange_CjkUnifiedIdeographsExtensionA {
            get {
                return ResourceManager.GetString("UnicodeRange_CjkUnifiedIdeographsExtensionA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CJK Unified Ideographs Extension B.
        /// </summary>
        internal static string UnicodeRange_CjkUnifiedIdeographsExtensionB {
            get {
                return ResourceManager.GetString("UnicodeRange_CjkUnifiedIdeographsExtensionB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Combining Diacritical Marks.
        /// </summary>
        internal static string UnicodeRange_CombiningDiacriticalMarks {
            get {
                return ResourceManager.GetString("UnicodeRange_CombiningDiacriticalMarks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Combining Diacritical Marks for Symbols.
        /// </summary>
        internal static string UnicodeRange_CombiningDiacriticalMarksForSymbols {
            get {
                return ResourceManager.GetString("UnicodeRange_CombiningDiacriticalMarksForSymbols", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Combining Diacritical Marks Supplement.
        /// </summary>
        internal static string UnicodeRange_CombiningDiacriticalMarksSupplement {
            get {
                return ResourceManager.GetString("UnicodeRange_CombiningDiacriticalMarksSupplement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Combining Half Marks.
        /// </summary>
        internal static string UnicodeRange_CombiningHalfMarks {
            get {
                return ResourceManager.GetString("UnicodeRange_CombiningHalfMarks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Control Pictures.
        /// </summary>
        internal static string UnicodeRange_ControlPictures {
            get {
                return ResourceManager.GetString("UnicodeRange_ControlPictures", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Coptic.
        /// </summary>
        internal static string UnicodeRange_Coptic {
            get {
                return ResourceManager.GetString("UnicodeRange_Coptic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Counting Rod Numerals.
        /// </summary>
        internal static string UnicodeRange_CountingRodNumerals {
            get {
                return ResourceManager.GetString("UnicodeRange_CountingRodNumerals", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cuneiform.
        /// </summary>
        internal static string UnicodeRange_Cuneiform {
            get {
                return ResourceManager.GetString("UnicodeRange_Cuneiform", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cuneiform Numbers and Punctuation.
        /// </summary>
        internal static string UnicodeRange_CuneiformNumbersAndPunctuation {
            get {
                return ResourceManager.GetString("UnicodeRange_CuneiformNumbersAndPunctuation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Currency Symbols.
        /// </summary>
        internal static string UnicodeRange_CurrencySymbols {
            get {
                return ResourceManager.GetString("UnicodeRange_CurrencySymbols", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cypriot Syllabary.
        /// </summary>
        internal static string UnicodeRange_CypriotSyllabary {
            get {
                return ResourceManager.GetString("UnicodeRange_CypriotSyllabary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cyrillic.
        /// </summary>
        internal static string UnicodeRange_Cyrillic {
            get {
                return ResourceManager.GetString("UnicodeRange_Cyrillic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cyrillic Supplementary.
        /// </summary>
        internal static string UnicodeRange_CyrillicSupplementary {
            get {
                return ResourceManager.GetString("UnicodeRange_CyrillicSupplementary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Deseret.
        /// </summary>
        internal static string UnicodeRange_Deseret {
            get {
                return ResourceManager.GetString("UnicodeRange_Deseret", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Devanagari.
        /// </summary>
        internal static string UnicodeRange_Devanagari {
            get {
                return ResourceManager.GetString("UnicodeRange_Devanagari", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dingbats.
        /// </summary>
        internal static string UnicodeRange_Dingbats {
            get {
                return ResourceManager.GetString("UnicodeRange_Dingbats", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enclosed Alphanumerics.
        /// </summary>
        internal static string UnicodeRange_EnclosedAlphanumerics {
            get {
                return ResourceManager.GetString("UnicodeRange_EnclosedAlphanumerics", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enclosed CJK Letters and Months.
        /// </summary>
        internal static string UnicodeRange_EnclosedCjkLettersAndMonths {
            get {
                return ResourceManager.GetString("UnicodeRange_EnclosedCjkLettersAndMonths", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ethiopic.
        /// </summary>
        internal static string UnicodeRange_Ethiopic {
            get {
                return ResourceManager.GetString("UnicodeRange_Ethiopic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ethiopic Extended.
        /// </summary>
        internal static string UnicodeRange_EthiopicExtended {
            get {
                return ResourceManager.GetString("UnicodeRange_EthiopicExtended", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ethiopic Supplement.
        /// </summary>
        internal static string UnicodeRange_EthiopicSupplement {
            get {
                return ResourceManager.GetString("UnicodeRange_EthiopicSupplement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to General Punctuation.
        /// </summary>
        internal static string UnicodeRange_GeneralPunctuation {
            get {
                return ResourceManager.GetString("UnicodeRange_GeneralPunctuation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Geometric Shapes.
        /// </summary>
        internal static string UnicodeRange_GeometricShapes {
            get {
                return ResourceManager.GetString("UnicodeRange_GeometricShapes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Georgian.
        /// </summary>
        internal static string UnicodeRange_Georgian {
            get {
                return ResourceManager.GetString("UnicodeRange_Georgian", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Georgian Supplement.
        /// </summary>
        internal static string UnicodeRange_GeorgianSupplement {
            get {
                return ResourceManager.GetString("UnicodeRange_GeorgianSupplement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Glagolitic.
        /// </summary>
        internal static string UnicodeRange_Glagolitic {
            get {
                return ResourceManager.GetString("UnicodeRange_Glagolitic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gothic.
        /// </summary>
        internal static string UnicodeRange_Gothic {
            get {
                return ResourceManager.GetString("UnicodeRange_Gothic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Greek and Coptic.
        /// </summary>
        internal static string UnicodeRange_GreekAndCoptic {
            get {
                return ResourceManager.GetString("UnicodeRange_GreekAndCoptic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Greek Extended.
        /// </summary>
        internal static string UnicodeRange_GreekExtended {
            get {
                return ResourceManager.GetString("UnicodeRange_GreekExtended", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gujarati.
        /// </summary>
        internal static string UnicodeRange_Gujarati {
            get {
                return ResourceManager.GetString("UnicodeRange_Gujarati", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gurmukhi.
        /// </summary>
        internal static string UnicodeRange_Gurmukhi {
            get {
                return ResourceManager.GetString("UnicodeRange_Gurmukhi", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Halfwidth and Fullwidth Forms.
        /// </summary>
        internal static string UnicodeRange_HalfwidthAndFullwidthForms {
            get {
                return ResourceManager.GetString("UnicodeRange_HalfwidthAndFullwidthForms", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hangul Compatibility Jamo.
        /// </summary>
        internal static string UnicodeRange_HangulCompatibilityJamo {
            get {
                return ResourceManager.GetString("UnicodeRange_HangulCompatibilityJamo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hangul Jamo.
        /// </summary>
        internal static string UnicodeRange_HangulJamo {
            get {
                return ResourceManager.GetString("UnicodeRange_HangulJamo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hangul Syllables.
        /// </summary>
        internal static string UnicodeRange_HangulSyllables {
            get {
                return ResourceManager.GetString("UnicodeRange_HangulSyllables", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hanunoo.
        /// </summary>
        internal static string UnicodeRange_Hanunoo {
            get {
                return ResourceManager.GetString("UnicodeRange_Hanunoo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hebrew.
        /// </summary>
        internal static string UnicodeRange_Hebrew {
            get {
                return ResourceManager.GetString("UnicodeRange_Hebrew", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hiragana.
        /// </summary>
        internal static string UnicodeRange_Hiragana {
            get {
                return ResourceManager.GetString("UnicodeRange_Hiragana", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ideographic Description Characters.
        /// </summary>
        internal static string UnicodeRange_IdeographicDescriptionCharacters {
            get {
                return ResourceManager.GetString("UnicodeRange_IdeographicDescriptionCharacters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IPA Extensions.
        /// </summary>
        internal static string UnicodeRange_IPAExtensions {
            get {
                return ResourceManager.GetString("UnicodeRange_IPAExtensions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Kanbun.
        /// </summary>
        internal static string UnicodeRange_Kanbun {
            get {
                return ResourceManager.GetString("UnicodeRange_Kanbun", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Kangxi Radicals.
        /// </summary>
        internal static string UnicodeRange_KangxiRadicals {
            get {
                return ResourceManager.GetString("UnicodeRange_KangxiRadicals", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Kannada.
        /// </summary>
        internal static string UnicodeRange_Kannada {
            get {
                return ResourceManager.GetString("UnicodeRange_Kannada", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Katakana.
        /// </summary>
        internal static string UnicodeRange_Katakana {
            get {
                return ResourceManager.GetString("UnicodeRange_Katakana", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Katakana Phonetic Extensions.
        /// </summary>
        internal static string UnicodeRange_KatakanaPhoneticExtensions {
            get {
                return ResourceManager.GetString("UnicodeRange_KatakanaPhoneticExtensions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Kharoshthi.
        /// </summary>
        internal static string UnicodeRange_Kharoshthi {
            get {
                return ResourceManager.GetString("UnicodeRange_Kharoshthi", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Khmer.
        /// </summary>
        internal static string UnicodeRange_Khmer {
            get {
                return ResourceManager.GetString("UnicodeRange_Khmer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Khmer Symbols.
        /// </summary>
        internal static string UnicodeRange_KhmerSymbols {
            get {
                return ResourceManager.GetString("UnicodeRange_KhmerSymbols", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lao.
        /// </summary>
        internal static string UnicodeRange_Lao {
            get {
                return ResourceManager.GetString("UnicodeRange_Lao", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Latin-1 Supplement.
        /// </summary>
        internal static string UnicodeRange_Latin1Supplement {
            get {
                return ResourceManager.GetString("UnicodeRange_Latin1Supplement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Latin Extended-A.
        /// </summary>
        internal static string UnicodeRange_LatinExtendedA {
            get {
                return ResourceManager.GetString("UnicodeRange_LatinExtendedA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Latin Extended Additional.
        /// </summary>
        internal static string UnicodeRange_LatinExtendedAdditional {
            get {
                return ResourceManager.GetString("UnicodeRange_LatinExtendedAdditional", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Latin Extended-B.
        /// </summary>
        internal static string UnicodeRange_LatinExtendedB {
            get {
                return ResourceManager.GetString("UnicodeRange_LatinExtendedB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Latin Extended-C.
        /// </summary>
        internal static string UnicodeRange_LatinExtendedC {
            get {
                return ResourceManager.GetString("UnicodeRange_LatinExtendedC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Latin Extended-D.
        /// </summary>
        internal static string UnicodeRange_LatinExtendedD {
            get {
                return ResourceManager.GetString("UnicodeRange_LatinExtendedD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Letterlike Symbols.
        /// </summary>
        internal static string UnicodeRange_LetterlikeSymbols {
            get {
                return ResourceManager.GetString("UnicodeRange_LetterlikeSymbols", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Limbu.
        /// </summary>
        internal static string UnicodeRange_Limbu {
            get {
                return ResourceManager.GetString("UnicodeRange_Limbu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Linear B Ideograms.
        /// </summary>
        internal static string UnicodeRange_LinearBIdeograms {
            get {
                return ResourceManager.GetString("UnicodeRange_LinearBIdeograms", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Linear B Syllabary.
        /// </summary>
        internal static string UnicodeRange_LinearBSyllabary {
            get {
                return ResourceManager.GetString("UnicodeRange_LinearBSyllabary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Malayalam.
        /// </summary>
        internal static string UnicodeRange_Malayalam {
            get {
                return ResourceManager.GetString("UnicodeRange_Malayalam", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mathematical Alphanumeric Symbols.
        /// </summary>
        internal static string UnicodeRange_MathematicalAlphanumericSymbols {
            get {
                return ResourceManager.GetString("UnicodeRange_MathematicalAlphanumericSymbols", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mathematical Operators.
        /// </summary>
        internal static string UnicodeRange_MathematicalOperators {
            get {
                return ResourceManager.GetString("UnicodeRange_MathematicalOperators", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Miscellaneous Mathematical Symbols-A.
        /// </summary>
        internal static string UnicodeRange_MiscellaneousMathematicalSymbolsA {
            get {
                return ResourceManager.GetString("UnicodeRange_MiscellaneousMathematicalSymbolsA", resourceCulture);
            }
        }
    }
}
