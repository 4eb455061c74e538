/*
 * Connects the project's document styles with the dialogs that edit them, the readable summaries
 * shown for formatting, and the style collections of the rich-text editor control. Dialog entry
 * points raise StyleDialogOpening before a dialog opens and StyleDialogClosed in a finally block.
 * New styles flow from an EditableStyle through the ApplyEditableStyle overloads into an add-style
 * action that the controller executes. Description methods feed one shared StringBuilder through
 * nested DescriptionHelper scopes, which decide where headers and separators go. Control
 * synchronisation names each editor style after its project style's id pair, so EnsureStyle and
 * UpdateStyles can match, create, update and delete editor styles, and both then clear the
 * editor's undo history.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Xml;

using Ralbevio.LannoRex.Dna;
using Ralbevio.LannoRex.Dna.Actions;
using Ralbevio.LannoRex.Dna.UI.Controls;
using Ralbevio.LannoRex.Dna.UI.Properties;

using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.API.Native.Implementation;

using RerCharacterStyle = DevExpress.XtraRichEdit.API.Native.CharacterStyle;
using RerParagraphStyle = DevExpress.XtraRichEdit.API.Native.ParagraphStyle;

namespace Ralbevio.LannoRex.Dna.UI
{
    /// <summary>
    /// Holds no state of its own apart from the two dialog events, which any caller may subscribe
    /// to and which are raised with a null sender.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    internal static class StyleUtility
    {
        /// <summary>
        /// Shows the style manager dialog for the specified application context.
        /// </summary>
        /// <param name="context">The application context.</param>
        /// <returns>True if a change was made; otherwise, false.</returns>
        public static bool ShowStyleDialog(ApplicationContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            // A missing project or controller yields false without raising either dialog event.
            if (context.Project == null || context.Controller == null)
                return false;

            try
            {
                // Opening is raised before the dialog is built. The finally block ensures the
                // closed event follows even when building or showing the dialog throws, so
                // subscribers always see the two events as a pair.
                OnStyleDialogOpening(EventArgs.Empty);

                ManageStylesDialog window = new ManageStylesDialog(context);
                // ShowDialog returns a nullable result, and a null result counts as no change, the
                // same as false.
                return context.ShowDialog(window, "Manage styles") ?? false;
            }
            finally
            {
                OnStyleDialogClosed(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Shows the create style dialog for creating a style using selection settings.
        /// </summary>
        /// <param name="context">The application context.</param>
        /// <param name="characterFormatting">The character formatting associated with the selection to create the style based on.</param>
        /// <param name="paragraphFormatting">The paragraph formatting associated with the selection to create the style based on. Pass null if applying a character style to a character selection. </param>
        /// <param name="defaultToParagraphStyle">Indicates whether to default to create a paragraph style.</param>
        /// <returns>The new style information.</returns>
        public static DocumentStyle ShowCreateSelectionStyleDialog(ApplicationContext context,
            CharacterStyleInfo characterFormatting, ParagraphStyleInfo paragraphFormatting, bool defaultToParagraphStyle)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            // Unlike ShowStyleDialog, only the controller is checked here. The initialization
            // delegate below still dereferences context.Project, so callers must pass a context
            // whose project is set.
            if (context.Controller == null)
                return null;

            try
            {
                OnStyleDialogOpening(EventArgs.Empty);

                // These locals are captured by the two delegates. The first delegate sets
                // initialStyle and createdStyle. The second sets createdId, and only when a style
                // was actually created, which is what the check after ShowDialog relies on.
                EditableStyle initialStyle = null;
                EditableStyle createdStyle = null;
                long? createdId = null;
                CreateSelectionStyleDialog createDialog = new CreateSelectionStyleDialog(context);

                // The first delegate builds the initial style and hands it to the dialog. The
                // second receives the dialog result and reads initialStyle, so it depends on the
                // first having run.
                context.ShowDialog(createDialog, Resources.Style_AddStyleAction, delegate
                {
                    // set up initial style
                    initialStyle = new EditableStyle(context.Project, defaultToParagraphStyle);
                    // Only the selection's differences from the Normal standard style are kept, so
                    // a selection that differs from Normal only by bold yields a style that stores
                    // just bold. characterFormatting is dereferenced here and must not be null.
                    initialStyle.CharacterFormatting = characterFormatting.GetDifferences(
                        context.Project.GetStandardStyle(StandardStyleId.Normal).CharacterFormatting);

                    // Paragraph formatting enters the initial style only when a paragraph style is
                    // the default. The cast assumes the Normal standard style is a paragraph
                    // style.
                    if (defaultToParagraphStyle && paragraphFormatting != null)
                    {
                        initialStyle.ParagraphFormatting = paragraphFormatting.GetDifferences(
                            ((ParagraphStyle)context.Project.GetStandardStyle(StandardStyleId.Normal)).ParagraphFormatting);
                    }

                    // trigger the initialization of dialog
                    createDialog.CurrentEditableStyle = initialStyle;

                    // Until the detail dialog returns something else, the created style is the
                    // initial one, so a plain OK in the first dialog creates exactly what was
                    // initialized.
                    createdStyle = initialStyle;
                    return true;
                },
                delegate(bool result)
                {
                    // A cancelled first dialog ends here with nothing created, leaving createdId
                    // null.
                    if (!result)
                        return false;

                    // if dialog result okay, check if user wants to modify
                    bool performStyleCreate = false;

                    // ModifyStyle routes through the detailed editor. A null or false result there
                    // leaves performStyleCreate false, so nothing is created at either stage.
                    if (createDialog.ModifyStyle)
                    {
                        // still need more info, open up detail dialog
                        EditDocumentStyleDialog editStyle = new EditDocumentStyleDialog(context);
                        editStyle.IsNewStyle = true;
                        editStyle.CurrentEditableStyle = initialStyle;

                        if (!defaultToParagraphStyle && paragraphFormatting != null)
                        {
                            // supply paragraph formatting if not setting as default, which is already supplied above
                            editStyle.SetInitialParagraphFormatting(paragraphFormatting.GetDifferences(((ParagraphStyle)context.Project.
                                GetStandardStyle(StandardStyleId.Normal)).ParagraphFormatting));
                        }

                        bool? editResult = context.ShowDialog(editStyle);
                        if (editResult ?? false)
                        {
                            // The detail dialog may hand back an edited style, so its
                            // CurrentEditableStyle replaces the initial one as the source for
                            // creation.
                            createdStyle = editStyle.CurrentEditableStyle;
                            performStyleCreate = true;
                        }
                    }
                    else
                    {
                        performStyleCreate = true;
                    }

                    if (performStyleCreate)
                    {
                        // Creation runs inside the completion delegate, so the style exists before
                        // the closed event is raised. The returned id is the only link back to the
                        // new style.
                        createdId = CreateDocumentStyleFromEditableStyle(context, createdStyle);
                        return true;
                    }

                    return false;
                });

                if (createdId.HasValue)
                {
                    // The new style is fetched from the project by id, because creation goes
                    // through an action and only the id comes back.
                    return context.Project.DocumentStyles.GetById(createdId.Value);
                }
            }
            finally
            {
                OnStyleDialogClosed(EventArgs.Empty);
            }

            // Reached when the user cancelled at either stage.
            return null;
        }

        #region Editable style management

        /// <summary>
        /// Creates a new document style using the properties on the editable style.
        /// </summary>
        /// <param name="context">The application context.</param>
        /// <param name="style">The editable style to apply as a document style.</param>
        /// <returns>The id of the newly created document style.</returns>
        public static long CreateDocumentStyleFromEditableStyle(ApplicationContext context, EditableStyle style)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            if (style == null)
                throw new ArgumentNullException("style");

            // Paragraph styles need a second step after the action runs, because their following
            // style may be the new style itself, which has no project entry until the action is
            // executed.
            if (style.IsParagraphStyle)
            {
                AddParagraphStyleAction action = new AddParagraphStyleAction(context.Project);
                ParagraphStyleFacade facade = action.Facade.RealFacade();
                // includeFollowingStyle is false here because ApplyEditableStyle's fallback looks
                // the style up in the project by facade id, and that lookup needs a style the
                // project already holds.
                ApplyEditableStyle(style, facade, false);
                context.Controller.Execute(action);

                // After execution the new style is read back by the facade's id, and a fresh
                // binding facade is built on it, so the following style is set on the style now in
                // the project.
                ParagraphStyle newStyle = (ParagraphStyle)context.Project.DocumentStyles.GetById(facade.Id);
                facade = FacadeBuilder.GetBindingFacade(newStyle).RealFacade();
                // A paragraph style with no explicit following style is made to follow itself.
                facade.FollowingStyle = style.FollowingStyle ?? newStyle;

                return action.Facade.Id;
            }
            else
            {
                // Character styles need no second step, because everything is set on the facade
                // before the action runs.
                AddCharacterStyleAction action = new AddCharacterStyleAction(context.Project);
                CharacterStyleFacade facade = action.Facade.RealFacade();
                ApplyEditableStyle(style, facade);
                context.Controller.Execute(action);

                return action.Facade.Id;
            }
        }

        /// <summary>
        /// Applies the values of an <see cref="EditableStyle"/> instance to a character style facade.
        /// </summary>
        /// <param name="style">The editable style that contains the settings.</param>
        /// <param name="facade">The character style to apply the editable style settings to.</param>
        public static void ApplyEditableStyle(EditableStyle style, CharacterStyleFacade facade)
        {
            if (style == null)
                throw new ArgumentNullException("style");
            if (facade == null)
                throw new ArgumentNullException("facade");

            // Standard styles keep their fixed name, so a name in the editable style is ignored
            // for them.
            if (!style.IsStandardStyle)
            {
                facade.Name = style.Name;
            }

            // The parent is copied only when the editable style is not real. For a real one, the
            // facade keeps whatever parent it already has.
            if (!style.IsReal)
            {
                facade.ParentStyle = style.ParentStyle;
            }

            CharacterStyleInfo characterFormatting = style.CharacterFormatting;
            // The facade's parent, read after the assignment above, decides what counts as
            // inherited. Formatting equal to the parent's combined formatting is dropped, so only
            // overrides are stored; for example, a bold editable style under a bold parent stores
            // no bold setting.
            DocumentStyle parent = facade.ParentStyle;
            if (parent != null)
            {
                characterFormatting = characterFormatting.GetDifferences(parent.CreateCombinedCharacterFormatting());
            }

            facade.CharacterFormatting = characterFormatting;
        }

        /// <summary>
        /// Applies the values of an <see cref="EditableStyle"/> instance to a paragraph style facade.
        /// </summary>
        /// <param name="style">The editable style that contains the settings.</param>
        /// <param name="facade">The paragraph style to apply the editable style settings to.</param>
        /// <param name="includeFollowingStyle">if set to <c>true</c> [include following style].</param>
        public static void ApplyEditableStyle(EditableStyle style, ParagraphStyleFacade facade, bool includeFollowingStyle)
        {
            if (style == null)
                throw new ArgumentNullException("style");
            if (facade == null)
                throw new ArgumentNullException("facade");

            if (!style.IsStandardStyle)
            {
                facade.Name = style.Name;
            }

            if (!style.IsReal)
            {
                facade.ParentStyle = style.ParentStyle;
            }

            // The following style falls back to the style with the facade's own id, which makes it
            // follow itself. This lookup needs the style to exist in the project already, which is
            // why creation passes false and sets the following style later.
            if (includeFollowingStyle)
            {
                facade.FollowingStyle = style.FollowingStyle ?? (ParagraphStyle)facade.Project.DocumentStyles.GetById(facade.Id);
            }

            CharacterStyleInfo characterFormatting = style.CharacterFormatting;
            DocumentStyle parent = facade.ParentStyle;
            if (parent != null)
            {
                characterFormatting = characterFormatting.GetDifferences(parent.CreateCombinedCharacterFormatting());
            }

            facade.CharacterFormatting = characterFormatting;

            ParagraphStyleInfo paragraphFormatting = style.ParagraphFormatting;
            // Paragraph differences are taken only against a paragraph parent. With a parent that
            // is a character style, the paragraph formatting is stored whole and only the
            // character formatting above is reduced.
            ParagraphStyle parentStyle = parent as ParagraphStyle;
            if (parentStyle != null)
            {
                paragraphFormatting = paragraphFormatting.GetDifferences(parentStyle.CreateCombinedParagraphFormatting());
            }

            facade.ParagraphFormatting = paragraphFormatting;
        }

        #endregion

        #region Style description

        /// <summary>
        /// Returns a formatted color string.
        /// </summary>
        /// <param name="color">The color to format.</param>
        /// <returns>A formatted color string.</returns>
        public static string GetColorDescription(ColorInfo color)
        {
            // Converts to a System.Drawing color first, so both overloads share one format.
            return GetColorDescription(DocumentUtility.ToDrawingColor(color));
        }

        /// <summary>
        /// Returns a formatted color string.
        /// </summary>
        /// <param name="color">The color to format.</param>
        /// <returns>A formatted color string.</returns>
        public static string GetColorDescription(Color color)
        {
            // The mask drops the alpha byte and keeps the 24-bit RGB value, so opaque red, ARGB
            // 0xFFFF0000, reaches the format as 0xFF0000, which is 16711680. How that number is
            // shown depends on the resource format string.
            return string.Format(CultureInfo.CurrentCulture, Resources.StyleText_Color_Format, (0xFFFFFF & color.ToArgb()));
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <param name="style">The style.</param>
        /// <returns>A description of the specified style.</returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public static string GetDescription(this CharacterStyleInfo style)
        {
            // Every group below writes into this builder. Each DescriptionHelper checks the
            // builder's length to decide whether a separator must come before its first output, so
            // the order of groups here is the order of the text.
            StringBuilder builder = new StringBuilder();

            // The font group's header is written only when its first item arrives, so a style with
            // no font settings adds no font header.
            using (DescriptionHelper helper = new DescriptionHelper(builder, Resources.StyleText_Header_Font))
            {
                if (style.HasFontFamily)
                    helper.AddItem(style.FontFamily);

                // Font size is stored in twips and shown in points with two decimals; at 20 twips
                // per point, 240 twips reads as 12 points.
                if (style.HasFontSize)
                    helper.AddItem(MeasureHelper.ToString(MeasureHelper.Convert(style.FontSize.Value,
                        MeasureUnit.Twips, MeasureUnit.Points), MeasureUnit.Points, 2));

                // Each boolean setting is described only when present, and false gets its own
                // negative text, so an explicit off reads differently from an unset value.
                if (style.HasIsBold)
                {
                    if (style.IsBold.Value)
                    {
                        helper.AddItem(Resources.StyleText_Bold);
                    }
                    else
                    {
                        helper.AddItem(Resources.StyleText_NotBold);
                    }
                }

                if (style.HasIsItalic)
                {
                    if (style.IsItalic.Value)
                    {
                        helper.AddItem(Resources.StyleText_Italic);
                    }
                    else
                    {
                        helper.AddItem(Resources.StyleText_NotItalic);
                    }
                }

                if (style.HasUnderlineStyle)
                {
                    // Every listed underline kind maps to its own resource text, and a value not
                    // listed adds nothing.
                    switch (style.UnderlineStyle.Value)
                    {
                        case UnderlineStyle.Single:
                            helper.AddItem(Resources.StyleText_Underline_Single);
                            break;
                        case UnderlineStyle.Double:
                            helper.AddItem(Resources.StyleText_Underline_Double);
                            break;
                        case UnderlineStyle.Dotted:
                            helper.AddItem(Resources.StyleText_Underline_Dotted);
                            break;
                        case UnderlineStyle.ThickDotted:
                            helper.AddItem(Resources.StyleText_Underline_ThickDotted);
                            break;
                        case UnderlineStyle.Dashed:
                            helper.AddItem(Resources.StyleText_Underline_Dashed);
                            break;
                        case UnderlineStyle.ThickDashed:
                            helper.AddItem(Resources.StyleText_Underline_ThickDashed);
                            break;
                        case UnderlineStyle.DashDotted:
                            helper.AddItem(Resources.StyleText_Underline_DashDotted);
                            break;
                        case UnderlineStyle.ThickDashDotted:
                            helper.AddItem(Resources.StyleText_Underline_ThickDashDotted);
                            break;
                        case UnderlineStyle.DashDotDotted:
                            helper.AddItem(Resources.StyleText_Underline_DashDotDotted);
                            break;
                        case UnderlineStyle.ThickDashDotDotted:
                            helper.AddItem(Resources.StyleText_Underline_ThickDashDotDotted);
                            break;
                        case UnderlineStyle.LongDashed:
                            helper.AddItem(Resources.StyleText_Underline_LongDashed);
                            break;
                        case UnderlineStyle.ThickLongDashed:
                            helper.AddItem(Resources.StyleText_Underline_ThickLongDashed);
                            break;
                        case UnderlineStyle.ThickSingle:
                            helper.AddItem(Resources.StyleText_Underline_ThickSingle);
                            break;
                        case UnderlineStyle.Wave:
                            helper.AddItem(Resources.StyleText_Underline_Wave);
                            break;
                        case UnderlineStyle.ThickWave:
                            helper.AddItem(Resources.StyleText_Underline_ThickWave);
                            break;
                        case UnderlineStyle.DoubleWave:
                            helper.AddItem(Resources.StyleText_Underline_DoubleWave);
                            break;
                        case UnderlineStyle.None:
                            helper.AddItem(Resources.StyleText_Underline_None);
                            break;
                    }
                }

                // This helper writes straight to the builder rather than nesting under the font
                // helper. Even though it sits inside the font scope, its header therefore starts a
                // new group after an item separator.
                using (DescriptionHelper helper2 = new DescriptionHelper(builder, Resources.StyleText_Header_UnderlineColor))
                {
                    if (style.HasUnderlineColor)
                    {
                        // A color equal to the default info's color is shown as automatic rather
                        // than as an RGB value. The text and background colors below follow the
                        // same rule.
                        if (style.UnderlineColor.Value == CharacterStyleInfo.Default.UnderlineColor.Value)
                        {
                            helper2.AddItem(Resources.StyleText_UnderlineColor_Auto);
                        }
                        else
                        {
                            helper2.AddItem(GetColorDescription(style.UnderlineColor.Value));
                        }
                    }
                }
            }

            using (DescriptionHelper helper = new DescriptionHelper(builder, Resources.StyleText_Header_TextColor))
            {
                if (style.HasTextColor)
                {
                    if (style.TextColor.Value == CharacterStyleInfo.Default.TextColor.Value)
                    {
                        helper.AddItem(Resources.StyleText_TextColor_Auto);
                    }
                    else
                    {
                        helper.AddItem(GetColorDescription(style.TextColor.Value));
                    }
                }
            }

            using (DescriptionHelper helper = new DescriptionHelper(builder, Resources.StyleText_Header_BackgroundColor))
            {
                if (style.HasBackgroundColor)
                {
                    if (style.BackgroundColor.Value == CharacterStyleInfo.Default.BackgroundColor.Value)
                    {
                        helper.AddItem(Resources.StyleText_BackgroundColor_Auto);
                    }
                    else
                    {
                        helper.AddItem(GetColorDescription(style.BackgroundColor.Value));
                    }
                }
            }

            // This group has no header. Its first item is set off from earlier groups by the item
            // separator, and later items are joined by the same separator.
            using (DescriptionHelper helper = new DescriptionHelper(builder))
            {
                if (style.HasStrikethroughStyle)
                {
                    switch (style.StrikethroughStyle.Value)
                    {
                        case StrikethroughStyle.Single:
                            helper.AddItem(Resources.StyleText_Strikethrough);
                            break;
                        case StrikethroughStyle.Double:
                            helper.AddItem(Resources.StyleText_Strikethrough_Double);
                            break;
                        case StrikethroughStyle.None:
                            helper.AddItem(Resources.StyleText_NotStrikethrough);
                            break;
                    }
                }

                // Subscript and superscript are described only when both flags are present. If
                // both are true, subscript wins; if both are false, the text for neither is used.
                if (style.HasIsSubscript && style.HasIsSuperscript)
                {
                    if (style.IsSubscript.Value)
                    {
                        helper.AddItem(Resources.StyleText_Subscript);
                    }
                    else if (style.IsSuperscript.Value)
                    {
                        helper.AddItem(Resources.StyleText_Superscript);
                    }
                    else
                    {
                        helper.AddItem(Resources.StyleText_NotSubscriptSuperscript);
                    }
                }

                if (style.HasIsHidden)
                {
                    if (style.IsHidden.Value)
                    {
                        helper.AddItem(Resources.StyleText_IsHidden);
                    }
                    else
                    {
                        helper.AddItem(Resources.StyleText_NotIsHidden);
                    }
                }

                if (style.HasIsAllCaps)
                {
                    if (style.IsAllCaps.Value)
                    {
                        helper.AddItem(Resources.StyleText_AllCaps);
                    }
                    else
                    {
                        helper.AddItem(Resources.StyleText_NotAllCaps);
                    }
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <param name="style">The style.</param>
        /// <returns>A description of the specified style.</returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1505:AvoidUnmaintainableCode")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [SuppressMessage("Microsoft.Performance", "CA1809:AvoidExcessiveLocals")]
        public static string GetDescription(this ParagraphStyleInfo style)
        {
            // Indents are stored in twips and shown in inches with three decimals; at 1440 twips
            // per inch, 720 twips is half an inch.
            StringBuilder builder = new StringBuilder();
            // Shared by every tab stop in the loop and reset to null each time, so an unrecognized
            // tab type leaves the alignment slot of the format empty.
            string alignmentText;

            using (DescriptionHelper helper = new DescriptionHelper(builder, Resources.StyleText_Header_Indent))
            {
                if (style.HasLeftIndent)
                {
                    // Each indent sub-helper nests under the Indent helper. Its first item asks
                    // the parent to write the sub-header, which puts the Indent header in front of
                    // the first sub-header only.
                    using (DescriptionHelper subHelper = new DescriptionHelper(helper, Resources.StyleText_Header_LeftIndent))
                        subHelper.AddItem(MeasureHelper.ToString(MeasureHelper.Convert(style.LeftIndent.Value,
                            MeasureUnit.Twips, MeasureUnit.Inches), MeasureUnit.Inches, 3));
                }

                if (style.HasFirstLineIndent)
                {
                    // A non-negative value is a first-line indent. A negative value is a hanging
                    // indent shown by its magnitude, so -360 twips appears as a hanging indent of
                    // a quarter inch.
                    if (style.FirstLineIndent.Value >= 0.0F)
                    {
                        using (DescriptionHelper subHelper = new DescriptionHelper(helper, Resources.StyleText_Header_FirstLineIndent))
                            subHelper.AddItem(MeasureHelper.ToString(MeasureHelper.Convert(style.FirstLineIndent.Value,
                                MeasureUnit.Twips, MeasureUnit.Inches), MeasureUnit.Inches, 3));
                    }
                    else if (style.FirstLineIndent.Value < 0)
                    {
                        using (DescriptionHelper subHelper = new DescriptionHelper(helper, Resources.StyleText_Header_HangingIndent))
                            subHelper.AddItem(MeasureHelper.ToString(MeasureHelper.Convert(-style.FirstLineIndent.Value,
                                MeasureUnit.Twips, MeasureUnit.Inches), MeasureUnit.Inches, 3));
                    }
                }

                if (style.HasRightIndent)
                {
                    using (DescriptionHelper subHelper = new DescriptionHelper(helper, Resources.StyleText_Header_RightIndent))
                        subHelper.AddItem(MeasureHelper.ToString(MeasureHelper.Convert(style.RightIndent.Value,
                            MeasureUnit.Twips, MeasureUnit.Inches), MeasureUnit.Inches, 3));
                }
            }

            using (DescriptionHelper helper = new DescriptionHelper(builder))
            {
                // Alignment values other than the four listed add nothing.
                if (style.HasAlignment)
                {
                    if (style.Alignment.Value == ParagraphAlignment.Left)
                    {
                        helper.AddItem(Resources.StyleText_AlignLeft);
                    }
                    else if (style.Alignment.Value == ParagraphAlignment.Center)
                    {
                        helper.AddItem(Resources.StyleText_AlignCenter);
                    }
                    else if (style.Alignment.Value == ParagraphAlignment.Right)
                    {
                        helper.AddItem(Resources.StyleText_AlignRight);
                    }
                    else if (style.Alignment.Value == ParagraphAlignment.Justify)
                    {
                        helper.AddItem(Resources.StyleText_AlignJustify);
                    }
                }

                if (style.HasLineSpacing)
                {
                    // Line spacing gets its own builder-level helper, so its header starts a new
                    // group.
                    using (DescriptionHelper helper2 = new DescriptionHelper(builder, Resources.StyleText_Header_LineSpacing))
                    {
                        if (style.LineSpacing.Value.Mode == LineSpacingMode.Percentage)
                        {
                            // Exact float comparison picks the named cases. 1, 1.5 and 2 are
                            // exactly representable as floats, so stored amounts of those values
                            // match.
                            if (style.LineSpacing.Value.Amount == 1f)
                            {
                                helper2.AddItem(Resources.StyleText_LineSpacing_Single);
                            }
                            else if (style.LineSpacing.Value.Amount == 1.5f)
                            {
                                helper2.AddItem(Resources.StyleText_LineSpacing_OnePointFive);
                            }
                            else if (style.LineSpacing.Value.Amount == 2f)
                            {
                                helper2.AddItem(Resources.StyleText_LineSpacing_Double);
                            }
                            else
                            {
                                // Any other multiplier, such as 1.15, uses the multiple format.
                                // Dividing by 1.0 widens the float to a double before formatting.
                                helper2.AddItem(Resources.StyleText_LineSpacing_MultipleFormat, style.LineSpacing.Value.Amount / 1.0);
                            }
                        }
                        else if (style.LineSpacing.Value.Mode == LineSpacingMode.AtLeast)
                        {
                            // At-least and exact spacing hold a height in twips, shown in points
                            // with three decimals, so 360 twips reads as 18 points.
                            helper2.AddItem(Resources.StyleText_LineSpacing_AtLeastFormat,
                                MeasureHelper.ToString(MeasureHelper.Convert(style.LineSpacing.Value.Amount,
                                MeasureUnit.Twips, MeasureUnit.Points), MeasureUnit.Points, 3));
                        }
                        else if (style.LineSpacing.Value.Mode == LineSpacingMode.Exact)
                        {
                            helper2.AddItem(Resources.StyleText_LineSpacing_ExactlyFormat,
                                MeasureHelper.ToString(MeasureHelper.Convert(style.LineSpacing.Value.Amount,
                                MeasureUnit.Twips, MeasureUnit.Points), MeasureUnit.Points, 3));
                        }
                    }
                }

                // When top spacing is present, the bottom value follows it under the lighter
                // header resource. Bottom spacing alone uses the full header.
                if (style.HasTopSpacing)
                {
                    using (DescriptionHelper subHelper = new DescriptionHelper(builder, Resources.StyleText_Header_TopSpacing))
                        subHelper.AddItem(MeasureHelper.ToString(MeasureHelper.Convert(style.TopSpacing.Value,
                            MeasureUnit.Twips, MeasureUnit.Points), MeasureUnit.Points, 3));

                    if (style.HasBottomSpacing)
                    {
                        using (DescriptionHelper subHelper = new DescriptionHelper(builder, Resources.StyleText_Header_BottomSpacing_Light))
                            subHelper.AddItem(MeasureHelper.ToString(MeasureHelper.Convert(style.BottomSpacing.Value,
                                MeasureUnit.Twips, MeasureUnit.Points), MeasureUnit.Points, 3));
                    }
                }
                else if (style.HasBottomSpacing)
                {
                    using (DescriptionHelper subHelper = new DescriptionHelper(builder, Resources.StyleText_Header_BottomSpacing))
                        subHelper.AddItem(MeasureHelper.ToString(MeasureHelper.Convert(style.BottomSpacing.Value,
                            MeasureUnit.Twips, MeasureUnit.Points), MeasureUnit.Points, 3));
                }

                if (style.HasTabStops)
                {
                    // Tab stops share one header and are joined by the list separator instead of
                    // the item separator. The first stop follows the header directly, and each
                    // later stop is preceded by the list separator.
                    using (DescriptionHelper helper2 = new DescriptionHelper(builder,
                        Resources.StyleText_Header_TabStops, Resources.StyleText_ListSeparator))
                    {
                        foreach (TabStop tabStop in style.TabStops)
                        {
                            alignmentText = null;

                            if (tabStop.TabType == TabStopType.Left)
                            {
                                alignmentText = Resources.StyleText_TabStopType_Left;
                            }
                            else if (tabStop.TabType == TabStopType.Center)
                            {
                                alignmentText = Resources.StyleText_TabStopType_Center;
                            }
                            else if (tabStop.TabType == TabStopType.Right)
                            {
                                alignmentText = Resources.StyleText_TabStopType_Right;
                            }
                            else if (tabStop.TabType == TabStopType.Decimal)
                            {
                                alignmentText = Resources.StyleText_TabStopType_Decimal;
                            }

                            // Each entry passes the offset in inches, with three decimals, and the
                            // alignment text through the tab stop format.
                            helper2.AddItem(Resources.StyleText_TabStopFormat,
                                MeasureHelper.ToString(MeasureHelper.Convert(tabStop.Offset,
                                    MeasureUnit.Twips, MeasureUnit.Inches), MeasureUnit.Inches, 3),
                                alignmentText);
                        }
                    }
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Writes an optional header before its first item and separators between items, either
        /// into a StringBuilder directly or through a parent helper. A root helper owns the builder
        /// and tracks whether it has written anything. A nested helper forwards its header to the
        /// parent's AddItem and its raw text to the parent's append, so the parent's own header
        /// comes out first.
        /// </summary>
        class DescriptionHelper : IDisposable
        {
            /// <summary>
            /// Set only for a root helper, and ensureSeparator uses its presence to tell a root
            /// helper from a nested one.
            /// </summary>
            private StringBuilder mBuilder;
            /// <summary>
            /// Set only for a nested helper, and all of that helper's text then flows through this
            /// parent.
            /// </summary>
            private DescriptionHelper mHelper;
            /// <summary>
            /// Cleared once the first item writes it, so the header appears only once.
            /// </summary>
            private string mHeader;
            private string mSubItemSeparator;
            /// <summary>
            /// False until this root helper first asks for a separator. The first separator is the
            /// item separator, and later ones are the separator passed in.
            /// </summary>
            private bool mWroteFirstItem;

            public DescriptionHelper(StringBuilder builder)
                : this(builder, null)
            { }
            public DescriptionHelper(StringBuilder builder, string header)
                : this(builder, header, null)
            { }
            public DescriptionHelper(StringBuilder builder, string header, string subItemSeparator)
            {
                if (builder == null)
                    throw new ArgumentNullException("builder");

                mBuilder = builder;
                mHeader = header;
                // A null separator falls back to the item separator, so joining with any other
                // separator must be requested explicitly, as the tab stop group does.
                mSubItemSeparator = subItemSeparator ?? Resources.StyleText_ItemSeparator;
            }
            public DescriptionHelper(DescriptionHelper helper, string header)
                : this(helper, header, null)
            { }
            public DescriptionHelper(DescriptionHelper helper, string header, string subItemSeparator)
            {
                if (helper == null)
                    throw new ArgumentNullException("helper");

                mHelper = helper;
                mHeader = header;
                mSubItemSeparator = subItemSeparator ?? Resources.StyleText_ItemSeparator;
            }

            public string SubItemSeparator
            {
                get { return mSubItemSeparator; }
            }

            public void AddItem(object item)
            {
                // The item is passed as an argument to a plain {0} format, so braces inside the
                // item text are not read as placeholders.
                AddItem("{0}", item);
            }
            public void AddItem(string format, params object[] args)
            {
                // The header takes the place of the leading separator for the first item, and that
                // item follows the header with no separator between them.
                if (mHeader != null)
                {
                    appendHeader(string.Format(CultureInfo.CurrentCulture, Resources.StyleText_HeaderFormat, mHeader));
                    mHeader = null;
                }
                else
                {
                    ensureSeparator(mSubItemSeparator);
                }

                // With a null args array, the format text is appended as it is rather than being
                // formatted.
                if (args != null)
                {
                    append(string.Format(CultureInfo.CurrentCulture, format, args));
                }
                else
                {
                    append(format);
                }
            }

            private void appendHeader(string text)
            {
                // A nested helper hands its header to the parent as an ordinary item, so the
                // parent writes its own header or a separator first. For example, the left-indent
                // header comes right after the Indent header, while the right-indent header comes
                // after the Indent helper's separator.
                if (mHelper != null)
                {
                    mHelper.AddItem(text);
                }
                else
                {
                    // A root helper puts a separator before its header when the builder already
                    // holds earlier groups.
                    ensureSeparator(mSubItemSeparator);
                    mBuilder.Append(text);
                }
            }
            private void append(string text)
            {
                if (mHelper != null)
                {
                    mHelper.append(text);
                }
                else
                {
                    mBuilder.Append(text);
                }
            }
            private void ensureSeparator(string subItemSeparator)
            {
                // Only a root helper decides. Nested helpers pass their own sub-item separator up,
                // so the choice is made against the shared builder.
                if (mBuilder != null)
                {
                    // Nothing is written into an empty builder, so a description never starts with
                    // a separator.
                    if (mBuilder.Length > 0)
                    {
                        // The first separator a root helper writes is the item separator, which
                        // divides groups. After that it writes the separator passed in, which
                        // divides items within the group.
                        if (mWroteFirstItem)
                        {
                            append(subItemSeparator);
                        }
                        else
                        {
                            append(Resources.StyleText_ItemSeparator);
                        }
                    }

                    // Set even when nothing was written, so on an empty builder the helper's
                    // second item still gets the sub-item separator.
                    mWroteFirstItem = true;
                }
                else
                {
                    mHelper.ensureSeparator(subItemSeparator);
                }
            }

            #region IDisposable members

            public void Dispose()
            {
                // Suppressing finalization is all that disposal does here; the using blocks only
                // mark each helper's scope.
                GC.SuppressFinalize(this);
            }

            #endregion
        }

        #endregion

        #region Dialog events

        /// <summary>
        /// StyleDialogOpening event.
        /// </summary>
        public static event EventHandler StyleDialogOpening;

        /// <summary>
        /// The handler is copied to a local before the null check, so an unsubscribe between the
        /// check and the call cannot leave a null delegate. The sender is null because the event is
        /// static, and the closed event below follows the same pattern.
        /// </summary>
        private static void OnStyleDialogOpening(EventArgs e)
        {
            EventHandler handler1 = StyleDialogOpening;
            if(handler1 != null) {
                handler1(null, e);
            }
        }

        /// <summary>
        /// StyleDialogClosed event.
        /// </summary>
        public static event EventHandler StyleDialogClosed;

        private static void OnStyleDialogClosed(EventArgs e)
        {
            EventHandler handler1 = StyleDialogClosed;
            if(handler1 != null) {
                handler1(null, e);
            }
        }

        #endregion

        #region Style management

        /// <summary>
        /// The internal name of the default character style.
        /// </summary>
        internal static readonly string DefaultCharacterStyleName = "[Default]��";

        /// <summary>
        /// Converts between an RER paragraph style and a Dna style, returning the Dna style.
        /// </summary>
        /// <param name="project">The project context.</param>
        /// <param name="pStyle">The RER paragraph style to convert.</param>
        /// <returns>The matching Dna style, or null if none was found.</returns>
        public static DocumentStyle FindProjectStyle(Project project, RerParagraphStyle pStyle)
        {
            // A null editor style maps to no project style; otherwise matching goes by the name
            // alone.
            if (pStyle == null)
                return null;

            return findProjectStyleByName(project, pStyle.Name);
        }

        /// <summary>
        /// Converts between an RER character style and a Dna style, returning the Dna style.
        /// </summary>
        /// <param name="project">The project context.</param>
        /// <param name="cStyle">The RER character style to convert.</param>
        /// <returns>The matching Dna style, or null if none was found.</returns>
        public static DocumentStyle FindProjectStyle(Project project, RerCharacterStyle cStyle)
        {
            if (cStyle == null)
                return null;

            return findProjectStyleByName(project, cStyle.Name);
        }

        private static DocumentStyle findProjectStyleByName(Project project, string name)
        {
            // Names ending with the marker come from ConvertStyleIdToText and resolve by id, and
            // only the STL id type is looked up. A linked name ends in L after the marker, so it
            // takes the name-search branch instead.
            if (name.EndsWith("�", StringComparison.Ordinal))
            {
                // encoded name: look the style up by id.
                IdPair? value = ConvertTextToStyleId(name);
                if (value.HasValue && value.Value.IdType == "STL")
                {
                    return project.DocumentStyles.GetById(value.Value.Value);
                }
            }
            else
            {
                // non-encoded name: search for style anyway
                foreach (DocumentStyle style in project.DocumentStyles)
                {
                    // A linear search returns the first style whose name is exactly equal,
                    // compared case-sensitively. No match gives null.
                    if (style.Name == name)
                        return style;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the internal style name for a style.
        /// </summary>
        /// <param name="style">The style.</param>
        /// <returns>The internal style name for the specified style.</returns>
        public static string GetInternalStyleName(DocumentStyle style)
        {
            if (style == null)
                throw new ArgumentNullException("style");

            // The internal name is built from the id pair, so renaming a style in the project does
            // not change its name in the editor.
            return ConvertStyleIdToText(style.IdPair);
        }
        /// <summary>
        /// Gets the internal linked character style name for a paragraph style.
        /// </summary>
        /// <param name="style">The paragraph style.</param>
        /// <returns>The internal linked character style name for the paragraph style.</returns>
        public static string GetInternalLinkedStyleName(ParagraphStyle style)
        {
            if (style == null)
                throw new ArgumentNullException("style");

            // Appending L after the marker gives a paragraph style's linked character style a name
            // distinct from the paragraph style's own, so the two halves can be found separately.
            return ConvertStyleIdToText(style.IdPair) + "L";
        }

        private static string ConvertStyleIdToText(IdPair value)
        {
            // A null id type becomes empty, and XmlConvert renders the id culture-invariantly. A
            // style with type STL and id 42 becomes STL:42 followed by the marker.
            string idType = value.IdType ?? string.Empty;
            string id = XmlConvert.ToString(value.Value);
            return idType + ":" + id + "�";
        }

        private static IdPair? ConvertTextToStyleId(string text)
        {
            // Only text ending with the marker is parsed. The type is everything before the first
            // colon, and everything after that colon is handed to XmlConvert.ToInt64.
            if (!string.IsNullOrEmpty(text) && text.EndsWith("�"))
            {
                int colon = text.IndexOf(':');
                if (colon >= 0)
                {
                    string id = text.Substring(colon + 1, text.Length - colon - 1);
                    // A FormatException or OverflowException is swallowed and falls through to the
                    // null return, so callers see an unparseable name as having no id.
                    try
                    {
                        long id2 = XmlConvert.ToInt64(id);

                        return new IdPair(text.Substring(0, colon), id2);
                    }
                    catch (FormatException)
                    {

                    }
                    catch (OverflowException)
                    {

                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Finds a character style within the RER Document corresponding to a character style in a Dna Document.
        /// </summary>
        /// <param name="editor">The RER editor.</param>
        /// <param name="style">The Dna character style.</param>
        /// <returns>The RER character style. If one wasn't found, null is returned.</returns>
        public static RerCharacterStyle FindControlStyle(RichEditorPlus editor, CharacterStyle style)
        {
            if (editor == null)
                throw new ArgumentNullException("textControl");
            if (style == null)
                throw new ArgumentNullException("style");

            // When the editor shows readable names, styles are matched by their project display
            // name; otherwise they are matched by the id-based internal name. The collection
            // indexer is relied on to return null for an unknown name.
            if (editor.AreStyleNamesReadable)
            {
                return editor.Document.CharacterStyles[style.Name];
            }
            else
            {
                return editor.Document.CharacterStyles[GetInternalStyleName(style)];
            }
        }

        /// <summary>
        /// Finds a paragraph style within the RER Document corresponding to a paragraph style in a Dna Document.
        /// </summary>
        /// <param name="editor">The RER editor.</param>
        /// <param name="style">The Dna paragraph style.</param>
        /// <returns>The RER paragraph style. If one wasn't found, null is returned.</returns>
        public static RerParagraphStyle FindControlStyle(RichEditorPlus editor, ParagraphStyle style)
        {
            if (editor == null)
                throw new ArgumentNullException("textControl");
            if (style == null)
                throw new ArgumentNullException("style");

            if (editor.AreStyleNamesReadable)
            {
                return editor.Document.ParagraphStyles[style.Name];
            }
            else
            {
                return editor.Document.ParagraphStyles[GetInternalStyleName(style)];
            }
        }

        /// <summary>
        /// Finds the paragraph and character style within the RER Document corresponding to a paragraph style in a Dna Document.
        /// </summary>
        /// <param name="editor">The RER editor.</param>
        /// <param name="style">The Dna paragraph style.</param>
        /// <param name="foundParagraphStyle">The found paragraph style.</param>
        /// <param name="foundCharacterStyle">The found character style.</param>
        public static void FindControlStyle(RichEditorPlus editor, ParagraphStyle style, out RerParagraphStyle foundParagraphStyle, out RerCharacterStyle foundCharacterStyle)
        {
            if (editor == null)
                throw new ArgumentNullException("textControl");
            if (style == null)
                throw new ArgumentNullException("style");

            // In internal mode, the character half is found under the linked name with the L
            // suffix. In readable mode, both halves share the display name.
            if (editor.AreStyleNamesReadable)
            {
                foundParagraphStyle = editor.Document.ParagraphStyles[style.Name];
                foundCharacterStyle = editor.Document.CharacterStyles[style.Name];
            }
            else
            {
                foundParagraphStyle = editor.Document.ParagraphStyles[GetInternalStyleName(style)];
                foundCharacterStyle = editor.Document.CharacterStyles[GetInternalLinkedStyleName(style)];
            }
        }

        /// <summary>
        /// Creates a style in the control if it does not already exist.
        /// </summary>
        /// <param name="editor">The RER editor.</param>
        /// <param name="style">The Dna style.</param>
        /// <returns>The RER style corresponding to the Dna style.</returns>
        public static object EnsureStyle(RichEditorPlus editor, DocumentStyle style)
        {
            if (editor == null)
                throw new ArgumentNullException("editor");
            if (style == null)
                throw new ArgumentNullException("style");

            // At most one of these casts succeeds, and a style of neither type is rejected before
            // anything is created.
            ParagraphStyle pStyle = style as ParagraphStyle;
            CharacterStyle cStyle = style as CharacterStyle;

            RerParagraphStyle foundParagraphStyle;
            RerCharacterStyle foundCharacterStyle;

            if (pStyle != null)
            {
                FindControlStyle(editor, pStyle, out foundParagraphStyle, out foundCharacterStyle);

                // A paragraph style counts as present only when both halves exist. A missing half
                // sends it on to creation, which reuses whichever half was found.
                if (foundParagraphStyle != null && foundCharacterStyle != null)
                {
                    return foundParagraphStyle;
                }
            }
            else if (cStyle != null)
            {
                foundCharacterStyle = FindControlStyle(editor, cStyle);
                foundParagraphStyle = null; // for compiler

                if (foundCharacterStyle != null)
                {
                    return foundCharacterStyle;
                }
            }
            else
            {
                throw new ArgumentException("Style is not a recognized type.");
            }

            try
            {
                // Changes are batched in one editor update. The project is passed so that style
                // names are internalized for the right project while the new styles are named.
                using (editor.CreateUpdate())
                using (editor.InternalizeStyleNames(style.Project)) // use project to make sure we internalize the correct names
                {
                    object parent;

                    // The parent chain is ensured first, recursively, so the new style can be
                    // linked to an editor style that already exists.
                    if (style.ParentStyle != null)
                        parent = EnsureStyle(editor, style.ParentStyle);
                    else
                        parent = null;

                    if (pStyle != null)
                    {
                        GetInternalStyleName(style);

                        if (foundParagraphStyle == null)
                            foundParagraphStyle = editor.Document.ParagraphStyles.CreateNew();

                        if (foundCharacterStyle == null)
                            foundCharacterStyle = editor.Document.CharacterStyles.CreateNew();

                        // The paragraph style is linked to its character half before parents are
                        // set, which lets the parent paragraph's linked style become the parent of
                        // the character half.
                        foundParagraphStyle.LinkedStyle = foundCharacterStyle;

                        if (parent != null)
                        {
                            RerParagraphStyle parentStyle = (RerParagraphStyle)parent;

                            // The character half inherits from the parent paragraph style's linked
                            // character style, so the character hierarchy mirrors the paragraph
                            // hierarchy. The cast requires a paragraph style's parent to ensure
                            // into an editor paragraph style.
                            foundCharacterStyle.Parent = parentStyle.LinkedStyle;
                            foundParagraphStyle.Parent = parentStyle;
                        }

                        // Names are assigned before the styles are added, so the added styles
                        // already carry the names FindControlStyle looks for.
                        foundCharacterStyle.Name = GetInternalLinkedStyleName(pStyle);
                        foundParagraphStyle.Name = GetInternalStyleName(pStyle);

                        ApplyCharacterStyleToStyle(foundCharacterStyle, pStyle);
                        ApplyParagraphStyleToStyle(foundParagraphStyle, pStyle);

                        if (pStyle.FollowingStyle != null)
                        {
                            // A self-following style is wired directly. Calling EnsureStyle on
                            // itself would look the style up before it is added, find nothing and
                            // start over again.
                            if (pStyle.FollowingStyle != pStyle)
                                foundParagraphStyle.NextStyle = (RerParagraphStyle)EnsureStyle(editor, pStyle.FollowingStyle);
                            else
                                foundParagraphStyle.NextStyle = foundParagraphStyle;
                        }

                        // Only here are both halves added to the editor's collections, after their
                        // names, parents, formatting and next style are set.
                        editor.Document.ParagraphStyles.Add(foundParagraphStyle);
                        editor.Document.CharacterStyles.Add(foundCharacterStyle);

                        return foundParagraphStyle;
                    }
                    else if (cStyle != null)
                    {
                        GetInternalStyleName(style);

                        if (foundCharacterStyle == null)
                            foundCharacterStyle = editor.Document.CharacterStyles.CreateNew();

                        if (parent != null)
                        {
                            // A character style's parent may be a project paragraph style, in
                            // which case the editor parent is that paragraph style's linked
                            // character style.
                            RerParagraphStyle pParentStyle = parent as RerParagraphStyle;

                            if (pParentStyle != null)
                                foundCharacterStyle.Parent = pParentStyle.LinkedStyle;
                            else
                                foundCharacterStyle.Parent = (RerCharacterStyle)parent;
                        }

                        foundCharacterStyle.Name = GetInternalStyleName(cStyle);

                        ApplyCharacterStyleToStyle(foundCharacterStyle, cStyle);

                        editor.Document.CharacterStyles.Add(foundCharacterStyle);

                        return foundCharacterStyle;
                    }
                    else
                    {
                        throw new ArgumentException("Style is not a recognized type.");
                    }
                }
            }
            finally
            {
                // Undo history is cleared even when creation throws, so an undo cannot take the
                // editor back past the style changes made here.
                editor.ClearUndo();
            }
        }

        /// <summary>
        /// Updates the RER styles to match a Dna project.
        /// </summary>
        /// <param name="editor">The RER editor.</param>
        /// <param name="project">The project context.</param>
        public static void UpdateStyles(RichEditorPlus editor, Project project, bool justLoaded)
        {
            if (editor == null)
                throw new ArgumentNullException("editor");
            if (project == null)
                throw new ArgumentNullException("project");

            // Within one update batch, a naming scope is chosen. Names are internalized for the
            // project unless the document was just loaded and either has no paragraph styles or
            // has a first paragraph style whose name already ends with the marker; in that case
            // ForceFlagNamesAsInternal is used.
            using (editor.CreateUpdate())
            using (!justLoaded || ((editor.Document.ParagraphStyles.Count > 0) && !editor.Document.ParagraphStyles[0].Name.EndsWith("�", StringComparison.Ordinal)) ? editor.InternalizeStyleNames(project) : editor.ForceFlagNamesAsInternal(project))
            {
                HashSet<string> validNames = new HashSet<string>();

                // The editor's first character style is always given the default name and kept in
                // the valid set, so the purge below never deletes it. This assumes the editor has
                // at least one character style.
                if (editor.Document.CharacterStyles[0].Name != DefaultCharacterStyleName)
                    editor.Document.CharacterStyles[0].Name = DefaultCharacterStyleName;

                validNames.Add(DefaultCharacterStyleName);

                foreach (DocumentStyle documentStyle in project.DocumentStyles)
                {
                    // create paragraph and character style
                    ParagraphStyle pStyle = documentStyle as ParagraphStyle;

                    if (pStyle != null)
                    {
                        RerParagraphStyle paragraphStyle;
                        RerCharacterStyle characterStyle;
                        FindControlStyle(editor, pStyle, out paragraphStyle, out characterStyle);
                        // The second test reads as (paragraph missing) != (character missing),
                        // which is true when exactly one half exists, and EnsureStyle then creates
                        // the missing half. The Normal standard style always goes through
                        // EnsureStyle, so it is created even when both halves are missing. Any
                        // other paragraph style with both halves missing is not created here.
                        if (documentStyle.IsStandardStyle && documentStyle.StandardId == StandardStyleId.Normal
                            || paragraphStyle == null != (characterStyle == null))
                        {
                            EnsureStyle(editor, documentStyle);
                            FindControlStyle(editor, pStyle, out paragraphStyle, out characterStyle);
                        }

                        if (paragraphStyle != null && characterStyle != null)
                        {
                            // Only the names of styles that were found or created become valid,
                            // and every other editor style is removed below.
                            validNames.Add(GetInternalStyleName(pStyle));
                            validNames.Add(GetInternalLinkedStyleName(pStyle));

                            ApplyCharacterStyleToStyle(characterStyle, pStyle);
                            ApplyParagraphStyleToStyle(paragraphStyle, pStyle);

                            // EnsureStyle returns the existing editor style when the following
                            // style is already present, so this call only creates styles that are
                            // still missing.
                            if (pStyle.FollowingStyle != null)
                                paragraphStyle.NextStyle = (RerParagraphStyle)EnsureStyle(editor, pStyle.FollowingStyle);
                        }
                    }
                    else
                    {
                        CharacterStyle cStyle = documentStyle as CharacterStyle;

                        if (cStyle != null)
                        {
                            // A character style's name stays valid even when the editor lacks that
                            // style, and a missing character style is not created here.
                            validNames.Add(GetInternalStyleName(cStyle));

                            RerCharacterStyle characterStyle = FindControlStyle(editor, cStyle);
                            if (characterStyle != null)
                                ApplyCharacterStyleToStyle(characterStyle, cStyle);
                        }
                    }
                }

                // Invalid styles are gathered first and deleted afterwards, so the collection is
                // not changed while it is being enumerated.
                List<RerParagraphStyle> invalidParagraphStyles = new List<RerParagraphStyle>(editor.Document.ParagraphStyles.Count);
                foreach (RerParagraphStyle item in editor.Document.ParagraphStyles)
                {
                    if (!validNames.Contains(item.Name))
                        invalidParagraphStyles.Add(item);
                }
                foreach (RerParagraphStyle item in invalidParagraphStyles)
                {
                    DeleteStyle(editor, item);
                }

                // The same two-pass removal runs for character styles, including linked halves
                // whose paragraph style had no valid name.
                List<RerCharacterStyle> invalidCharacterStyles = new List<RerCharacterStyle>(editor.Document.CharacterStyles.Count);
                foreach (RerCharacterStyle item in editor.Document.CharacterStyles)
                {
                    if (!validNames.Contains(item.Name))
                        invalidCharacterStyles.Add(item);
                }
                foreach (RerCharacterStyle item in invalidCharacterStyles)
                {
                    DeleteStyle(editor, item);
                }
            }
            // because we release readonly/internal-flagging, we must prevent undo from returning us into that state
            editor.ClearUndo();
        }

        #endregion

        #region RER DOM style apply

        /// <summary>
        /// Applies the settings of a document style to an RER character style.
        /// </summary>
        /// <param name="cStyle">The RER character style to apply to.</param>
        /// <param name="documentStyle">The Dna document style to use as a source of settings.</param>
        public static void ApplyCharacterStyleToStyle(RerCharacterStyle cStyle, DocumentStyle documentStyle)
        {
            if (documentStyle == null)
                throw new ArgumentNullException("documentStyle");

            // Only the style's character formatting is applied here; paragraph formatting goes
            // through ApplyParagraphStyleToStyle.
            ApplyCharacterFormattingToStyle(cStyle, documentStyle.CharacterFormatting);
        }

        /// <summary>
        /// Applies the settings of a character formatting information instance to an RER character style.
        /// </summary>
        /// <param name="cStyle">The RER character style to apply to.</param>
        /// <param name="style">The formatting to use.</param>
        public static void ApplyCharacterFormattingToStyle(RerCharacterStyle cStyle, CharacterStyleInfo style)
        {
            if (cStyle == null)
                throw new ArgumentNullException("cStyle");
            if (style == null)
                throw new ArgumentNullException("style");

            // Resetting first clears the earlier settings, so properties absent from the
            // formatting info do not keep stale values from a previous sync.
            cStyle.Reset();
            DocumentUtility.ApplyCharacterStyle(cStyle, style);
        }

        /// <summary>
        /// Applies the settings of a paragraph style to an RER paragraph and linked character style.
        /// </summary>
        /// <param name="pStyle">The RER paragraph style to apply to.</param>
        /// <param name="documentStyle">The Dna paragraph style to use as a source of settings.</param>
        public static void ApplyParagraphStyleToStyle(RerParagraphStyle pStyle, Ralbevio.LannoRex.Dna.ParagraphStyle documentStyle)
        {
            if (documentStyle == null)
                throw new ArgumentNullException("documentStyle");

            // Only paragraph formatting is applied here; the linked character half gets its
            // formatting through ApplyCharacterStyleToStyle.
            ApplyParagraphFormattingToStyle(pStyle, documentStyle.ParagraphFormatting);
        }

        /// <summary>
        /// Applies the settings of the paragraph formatting information instance to an RER paragraph and linked character style.
        /// </summary>
        /// <param name="pStyle">The RER paragraph style to apply to.</param>
        /// <param name="style">The formatting to use.</param>
        public static void ApplyParagraphFormattingToStyle(RerParagraphStyle pStyle, ParagraphStyleInfo style)
        {
            // Attributes are applied to any paragraph style, but tab stops only when the style is
            // the library's NativeParagraphStyle implementation. Any other implementation keeps
            // its tab stops unchanged.
            DocumentUtility.ApplyParagraphStyleParagraphAttributes(pStyle, style);
            NativeParagraphStyle nativeStyle = pStyle as NativeParagraphStyle;
            if (nativeStyle != null)
            {
                DocumentUtility.ApplyParagraphStyleTabs(nativeStyle, style);
            }
        }

        #endregion

        /// <summary>
        /// UpdateStyles uses this overload to remove editor character styles outside its valid-name
        /// set, and the next overload to remove paragraph styles. Each clears the style's name
        /// before deleting it from the editor's collection.
        /// </summary>
        internal static void DeleteStyle(RichEditorPlus editor, RerCharacterStyle characterStyle)
        {
            characterStyle.Name = string.Empty;
            editor.Document.CharacterStyles.Delete(characterStyle);
        }

        internal static void DeleteStyle(RichEditorPlus editor, RerParagraphStyle paragraphStyle)
        {
            paragraphStyle.Name = string.Empty;
            editor.Document.ParagraphStyles.Delete(paragraphStyle);
        }
    }
}
