/*
 * Creates one command object per user action when the class is first used, and hands each one out
 * through a read-only static property. Ribbon buttons, menus, key bindings and handlers across the
 * UI therefore all refer to the same instance. Each RibbonCommand gets, in this order, a
 * serialization name, this class as owner, label text from Resources and, where given, a medium
 * image path and a small image path built by CommandUtility.MakeResourcePath, a description, and
 * key gestures built by CommandUtility.Gestures. Three commands are plain WPF RoutedUICommand
 * objects that carry only text, name and owner. The class holds no behaviour of its own: whatever
 * command binding handles a command decides what it does.
 */
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using Ralbevio.LannoRex.Dna.UI.Properties;
using System;
using System.Windows.Input;

namespace Ralbevio.LannoRex.Dna.UI.Commands {
    /// <summary>
    /// Static class that acts as the root of the application commands for 'Project'
    /// </summary>
    public static class ProjectCommands {
        // Define all the commands
        private static readonly RibbonCommand mDeleteSelectedItem = new RibbonCommand(
            "DeleteSelectedItem",                                   // The name of the command for XAML serialization
            typeof(ProjectCommands),                                // The type that declares the command
            Resources.ProjectCommands_DeleteSelectedItem_Name,      // The command display text
            CommandUtility.MakeResourcePath("/Images/Commands/RibbonDelete32.png"),     // The command's medium image URI resource path
            CommandUtility.MakeResourcePath("/Images/Commands/RibbonDelete.png"),       // The command's small image URI resource path
            Resources.ProjectCommands_DeleteSelectedItem_Description,    // The command's description
            CommandUtility.Gestures(
                new KeyGesture(Key.Delete)
            )
        );
        /// <summary>
        /// Returns the Delete command built in the field above. It is bound to the bare Delete key,
        /// which WPF's KeyGesture accepts with no modifier, unlike a letter key. All fields are set
        /// by static initializers before any member of the class is first reached, so this getter
        /// never yields null. If any initializer throws, for example from a resource lookup or a
        /// gesture the KeyGesture constructor rejects, every member of the class fails with
        /// TypeInitializationException.
        /// </summary>
        public static RibbonCommand DeleteSelectedItem {
            get { return mDeleteSelectedItem; }
        }

        /// <summary>
        /// Binds F4 with no modifier, which KeyGesture allows for function keys. The medium image
        /// slot gets null so that the later arguments keep their positions, and the small image
        /// Properties16.png is shared with SectionProperties.
        /// </summary>
        private static readonly RibbonCommand mSelectedItemProperties = new RibbonCommand(
            "SelectedItemProperties",                                   // The name of the command for XAML serialization
            typeof(ProjectCommands),                                    // The type that declares the command
            Resources.ProjectCommands_SelectedItemProperties_Name,      // The command display text
            null,                                                       // The command's medium image URI resource path
            CommandUtility.MakeResourcePath("/Images/Commands/Properties16.png"),       // The command's small image URI resource path
            Resources.ProjectCommands_SelectedItemProperties_Description,    // The command's description
            CommandUtility.Gestures(
                new KeyGesture(Key.F4)
            )
        );
        /// <summary>
        /// Returns the same instance on every call, so comparing a routed command against this
        /// property by reference identifies it.
        /// </summary>
        public static RibbonCommand SelectedItemProperties {
            get { return mSelectedItemProperties; }
        }

        /// <summary>
        /// Uses the three-argument constructor, so it gets only a serialization name, an owner and
        /// display text. No image, description or key gesture is declared for it here.
        /// </summary>
        private static readonly RibbonCommand mOpenSelectedItem = new RibbonCommand(
            "OpenSelectedItem",                                         // The name of the command for XAML serialization
            typeof(ProjectCommands),                                    // The type that declares the command
            Resources.ProjectCommands_OpenSelectedItem_Name             // The command display text
        );
        /// <summary>
        /// The display text is the only visible detail this shared command carries.
        /// </summary>
        public static RibbonCommand OpenSelectedItem {
            get { return mOpenSelectedItem; }
        }

        /// <summary>
        /// Gets a small image and a description but no gesture argument, so no shortcut key is
        /// declared for Exit in this class.
        /// </summary>
        private static readonly RibbonCommand mExit = new RibbonCommand(
            "Exit",                                                     // The name of the command for XAML serialization
            typeof(ProjectCommands),                                    // The type that declares the command
            Resources.ProjectCommands_Exit_Name,                        // The command display text
            null,                                                       // The command's medium image URI resource path
            CommandUtility.MakeResourcePath("/Images/Commands/Exit.png"),               // The command's small image URI resource path
            Resources.ProjectCommands_Exit_Description                  // The command's description
        );
        /// <summary>
        /// A single shared Exit instance serves the whole application.
        /// </summary>
        public static RibbonCommand Exit {
            get { return mExit; }
        }

        /// <summary>
        /// Passes null for the medium image and puts ProjectProperties32.png in the next slot. The
        /// argument's position, not the file name, decides which image role a path fills.
        /// </summary>
        private static readonly RibbonCommand mProperties = new RibbonCommand(
            "Properties",                                               // The name of the command for XAML serialization
            typeof(ProjectCommands),                                    // The type that declares the command
            Resources.ProjectCommands_Properties_Name,                  // The command display text
            null,                                                       // The command's medium image URI resource path
            CommandUtility.MakeResourcePath("/Images/Commands/ProjectProperties32.png"),    // The command's small image URI resource path
            Resources.ProjectCommands_Properties_Description            // The command's description
        );
        /// <summary>
        /// Inside this class the simple name Properties means this member, not the
        /// Ralbevio.LannoRex.Dna.UI.Properties namespace. That is why Resources is reached through
        /// the using directive at the top rather than through a qualified name.
        /// </summary>
        public static RibbonCommand Properties {
            get { return mProperties; }
        }

        /// <summary>
        /// Bound to bare Insert, while AddCategory uses Alt+Insert. KeyGesture matches the exact
        /// set of held modifiers, so pressing Alt+Insert does not match this gesture, and bare
        /// Insert does not match AddCategory's.
        /// </summary>
        private static readonly RibbonCommand mAddRequirement = new RibbonCommand(
            "AddRequirement",                                           // The name of the command for XAML serialization
            typeof(ProjectCommands),                                    // The type that declares the command
            Resources.ProjectCommands_AddRequirement_Name,              // The command display text
            null,                                                       // The command's medium image URI resource path
            CommandUtility.MakeResourcePath("/Images/Commands/NewRequirement.png"),      // The command's small image URI resource path
            Resources.ProjectCommands_AddRequirement_Description,       // The command's description
            CommandUtility.Gestures(
                new KeyGesture(Key.Insert)
            )
        );
        /// <summary>
        /// Shared instance; its Insert gesture is the only bare-Insert binding in the class.
        /// </summary>
        public static RibbonCommand AddRequirement {
            get { return mAddRequirement; }
        }
        /// <summary>
        /// Uses the same NewRequirement.png icon as AddRequirement but is a separate command with
        /// its own text, description and Ctrl+Shift+A gesture. Shift alone would not be enough
        /// here: KeyGesture rejects a letter key unless Control, Alt or Windows is held, and throws
        /// at construction, which would break the static initialization of the whole class.
        /// </summary>
        private static readonly RibbonCommand mAlternateAddRequirement = new RibbonCommand(
            "AlternateAddRequirement",                                  // The name of the command for XAML serialization
            typeof(ProjectCommands),                                    // The type that declares the command
            Resources.ProjectCommands_AlternateAddRequirement_Name,     // The command display text
            null,                                                       // The command's medium image URI resource path
            CommandUtility.MakeResourcePath("/Images/Commands/NewRequirement.png"),      // The command's small image URI resource path
            Resources.ProjectCommands_AlternateAddRequirement_Description,       // The command's description
            CommandUtility.Gestures(
                new KeyGesture(Key.A, ModifierKeys.Control | ModifierKeys.Shift)
            )
        );
        /// <summary>
        /// Returns the command separately from AddRequirement, so a handler can tell the two apart
        /// by instance even though they look alike.
        /// </summary>
        public static RibbonCommand AlternateAddRequirement {
            get { return mAlternateAddRequirement; }
        }

        /// <summary>
        /// The constructor call closes after the small image, so this command gets no description
        /// and no gesture. Both images are taken from /Images/ rather than /Images/Commands/. Its
        /// Resources key also has no _Name suffix, so renaming the resource or moving an image
        /// means editing this call to match.
        /// </summary>
        private static readonly RibbonCommand mToggleRequirementIsDefined = new RibbonCommand(
            "ToggleRequirementIsDefined",                               // The name of the command for XAML serialization
            typeof(ProjectCommands),                                    // The type that declares the command
            Resources.ProjectCommands_ToggleRequirementIsDefined,       // The command display text
            CommandUtility.MakeResourcePath("/Images/CompletedFlag32.png"),        // The command's medium image URI resource path
            CommandUtility.MakeResourcePath("/Images/CompletedFlag.png"));     // The command's small image URI resource path
        /// <summary>
        /// Shared toggle command; it exposes no gesture, so it is raised only from wherever a UI
        /// element or code names it.
        /// </summary>
        public static RibbonCommand ToggleRequirementIsDefined {
            get { return mToggleRequirementIsDefined; }
        }
        /// <summary>
        /// Bound to Ctrl+Shift+D. The letter D is also used by FillDown as Ctrl+D and by
        /// DefineRequirement as Alt+Shift+D. Because gestures match exact modifier sets, these
        /// three never trigger one another, but any new gesture on D must use a combination not
        /// already taken.
        /// </summary>
        private static readonly RibbonCommand mAlternateRemoveRequirement = new RibbonCommand(
            "AlternateRemoveRequirement",                               // The name of the command for XAML serialization
            typeof(ProjectCommands),                                    // The type that declares the command
            Resources.ProjectCommands_AlternateRemoveRequirement_Name,  // The command display text
            null,                                                       // The command's medium image URI resource path
            CommandUtility.MakeResourcePath("/Images/Commands/DeleteRequirement.png"),   // The command's small image URI resource path
            Resources.ProjectCommands_AlternateRemoveRequirement_Description, // The command's description
            CommandUtility.Gestures(
                new KeyGesture(Key.D, ModifierKeys.Control | ModifierKeys.Shift)
            )
        );
        /// <summary>
        /// Shared instance, separate from DeleteSelectedItem and from RemoveRequirementFromSection,
        /// so each removal path can be handled on its own.
        /// </summary>
        public static RibbonCommand AlternateRemoveRequirement {
            get { return mAlternateRemoveRequirement; }
        }

        /// <summary>
        /// Supplies both images, NewCategory32.png as medium and NewCategory.png as small, plus
        /// Alt+Insert. Bare Insert is already taken by AddRequirement.
        /// </summary>
        private static readonly RibbonCommand mAddCategory = new RibbonCommand(
            "AddCategory",                                              // The name of the command for XAML serialization
            typeof(ProjectCommands),                                    // The type that declares the command
            Resources.ProjectCommands_AddCategory_Name,                 // The command display text
            CommandUtility.MakeResourcePath("/Images/Commands/NewCategory32.png"),       // The command's medium image URI resource path
            CommandUtility.MakeResourcePath("/Images/Commands/NewCategory.png"),        // The command's small image URI resource path
            Resources.ProjectCommands_AddCategory_Description,          // The command's description
            CommandUtility.Gestures(
                new KeyGesture(Key.Insert, ModifierKeys.Alt)
            )
        );
        /// <summary>
        /// The getter returns the field set once at type initialization and never replaces it.
        /// </summary>
        public static RibbonCommand AddCategory {
            get { return mAddCategory; }
        }

        /// <summary>
        /// Bound to Alt+Shift+C. Alt satisfies KeyGesture's rule for letter keys; Shift only sets
        /// it apart from a plain Alt+C.
        /// </summary>
        private static readonly RibbonCommand mConvertRequirement = new RibbonCommand(
            "ConvertRequirement",                                       // The name of the command for XAML serialization
            typeof(ProjectCommands),                                    // The type that declares the command
            Resources.ProjectCommands_ConvertRequirement_Name,          // The command display text
            null,                                                       // The command's medium image URI resource path
            CommandUtility.MakeResourcePath("/Images/Commands/Convert.png"),            // The command's small image URI resource path
            Resources.ProjectCommands_ConvertRequirement_Description,           // The command's description
            CommandUtility.Gestures(
                new KeyGesture(Key.C, ModifierKeys.Alt | ModifierKeys.Shift)
            )
        );
        /// <summary>
        /// Shared convert command with a small Convert.png image and a description.
        /// </summary>
        public static RibbonCommand ConvertRequirement {
            get { return mConvertRequirement; }
        }

        /// <summary>
        /// Bound to Alt+Shift+D. It differs from AlternateRemoveRequirement's Ctrl+Shift+D only by
        /// Alt in place of Control, so both can coexist.
        /// </summary>
        private static readonly RibbonCommand mDefineRequirement = new RibbonCommand(
            "DefineRequirement",                                        // The name of the command for XAML serialization
            typeof(ProjectCommands),                                    // The type that declares the command
            Resources.ProjectCommands_DefineRequirement_Name,           // The command display text
            null,                                                       // The command's medium image URI resource path
            CommandUtility.MakeResourcePath("/Images/Commands/Define.png"),             // The command's small image URI resource path
            Resources.ProjectCommands_DefineRequirement_Description,           // The command's description
            CommandUtility.Gestures(
                new KeyGesture(Key.D, ModifierKeys.Alt | ModifierKeys.Shift)
            )
        );
        /// <summary>
        /// Shared define command; it has its own Define.png image, separate from the CompletedFlag
        /// images of ToggleRequirementIsDefined.
        /// </summary>
        public static RibbonCommand DefineRequirement {
            get { return mDefineRequirement; }
        }

        /// <summary>
        /// Text-only command built with the three-argument constructor, so it has no image,
        /// description or gesture.
        /// </summary>
        private static readonly RibbonCommand mSelectCategory = new RibbonCommand(
            "SelectCategory",                               // The name of the command for XAML serialization
            typeof(ProjectCommands),                        // The type that declares the command
            Resources.ProjectCommands_SelectCategory_Name   // The command display text
        );
        /// <summary>
        /// Returns the shared select-category command; the label is the only detail it carries.
        /// </summary>
        public static RibbonCommand SelectCategory {
            get { return mSelectCategory; }
        }

        /// <summary>
        /// Gets a small AddSection.png image and a description, but no gesture.
        /// </summary>
        private static readonly RibbonCommand mAddSection = new RibbonCommand(
            "AddSection",                                   // The name of the command for XAML serialization
            typeof(ProjectCommands),                        // The type that declares the command
            Resources.ProjectCommands_AddSection_Name,      // The command display text
            null,                                           // The command's medium image URI resource path
            CommandUtility.MakeResourcePath("/Images/Commands/AddSection.png"),         // The command's small image URI resource path
            Resources.ProjectCommands_AddSection_Description       // The command's description
        );
        /// <summary>
        /// Shared add-section command.
        /// </summary>
        public static RibbonCommand AddSection {
            get { return mAddSection; }
        }

        /// <summary>
        /// Shares Properties16.png with SelectedItemProperties but is a separate instance. A
        /// handler can therefore tell section properties apart from item properties even though
        /// both show the same icon. Unlike SelectedItemProperties, it declares no F4 gesture.
        /// </summary>
        private static readonly RibbonCommand mSectionProperties = new RibbonCommand(
            "SectionProperties",                            // The name of the command for XAML serialization
            typeof(ProjectCommands),                        // The type that declares the command
            Resources.ProjectCommands_SectionProperties_Name,       // The command display text
            null,                                           // The command's medium image URI resource path
            CommandUtility.MakeResourcePath("/Images/Commands/Properties16.png"),       // The command's small image URI resource path
            Resources.ProjectCommands_SectionProperties_Description    // The command's description
        );
        /// <summary>
        /// Shared section-properties command.
        /// </summary>
        public static RibbonCommand SectionProperties {
            get { return mSectionProperties; }
        }

        /// <summary>
        /// Gets a small image and a description but no gesture. Removing a requirement from a
        /// section is a separate command from the requirement-removal commands above.
        /// </summary>
        private static readonly RibbonCommand mRemoveRequirementFromSection = new RibbonCommand(
            "RemoveRequirementFromSection",                 // The name of the command for XAML serialization
            typeof(ProjectCommands),                        // The type that declares the command
            Resources.ProjectCommands_RemoveRequirementFromSection_Name,       // The command display text
            null,                                           // The command's medium image URI resource path
            CommandUtility.MakeResourcePath("/Images/Commands/RemoveRequirementFromSection.png"),       // The command's small image URI resource path
            Resources.ProjectCommands_RemoveRequirementFromSection_Description    // The command's description
        );
        /// <summary>
        /// Shared instance for removing a requirement from a section.
        /// </summary>
        public static RibbonCommand RemoveRequirementFromSection {
            get { return mRemoveRequirementFromSection; }
        }

        /// <summary>
        /// The description slot gets null so that the gestures argument can follow in its fixed
        /// position, binding Ctrl+D. The blank line before the closing parenthesis has no effect.
        /// </summary>
        private static readonly RibbonCommand mFillDown = new RibbonCommand(
            "FillDown",                                     // The name of the command for XAML serialization
            typeof(ProjectCommands),                        // The type that declares the command
            Resources.ProjectCommands_FillDown_Name,        // The command display text
            null,                                           // The command's medium image URI resource path
            CommandUtility.MakeResourcePath("/Images/Commands/FillDown.png"),           // The command's small image URI resource path
            null,                                           // The command's description
            CommandUtility.Gestures(
                new KeyGesture(Key.D, ModifierKeys.Control)
            )

        );
        /// <summary>
        /// Shared fill-down command.
        /// </summary>
        public static RibbonCommand FillDown {
            get { return mFillDown; }
        }

        /// <summary>
        /// The call stops after the small image, so FillUp has no description and no gesture,
        /// unlike FillDown's Ctrl+D.
        /// </summary>
        private static readonly RibbonCommand mFillUp = new RibbonCommand(
            "FillUp",                                       // The name of the command for XAML serialization
            typeof(ProjectCommands),                        // The type that declares the command
            Resources.ProjectCommands_FillUp_Name,          // The command display text
            null,                                           // The command's medium image URI resource path
            CommandUtility.MakeResourcePath("/Images/Commands/FillUp.png")             // The command's small image URI resource path
        );
        /// <summary>
        /// Shared fill-up command.
        /// </summary>
        public static RibbonCommand FillUp {
            get { return mFillUp; }
        }

        /// <summary>
        /// RoutedUICommand takes the display text first, then the name, then the owner type, which
        /// is the reverse of RibbonCommand's name-then-text order. Swapping the first two arguments
        /// would show the serialization name as the label. This type has no image or description
        /// slots, and no gesture is given.
        /// </summary>
        private static readonly RoutedUICommand mNavigateTo = new RoutedUICommand(    // The command display text
            Resources.ProjectCommands_NavigateTo_Name,
            "NavigateTo",                                   // The name of the command for XAML serialization
            typeof(ProjectCommands)                         // The type that declares the command
            );
        /// <summary>
        /// Returns a plain RoutedUICommand, so code expecting a RibbonCommand cannot take this
        /// property without a cast.
        /// </summary>
        public static RoutedUICommand NavigateTo {
            get { return mNavigateTo; }
        }

        /// <summary>
        /// Follows the RoutedUICommand order of text, name, owner. It is separate from Undo and
        /// declares no gesture, so Ctrl+Z belongs only to Undo in this class.
        /// </summary>
        private static RoutedUICommand mUndoTo = new RoutedUICommand (
            Resources.ProjectCommands_UndoTo_Name,           // The command display text
            "UndoTo",                                       // The name of the command for XAML serialization
            typeof(ProjectCommands)                         // The type that declares the command
            );
        /// <summary>
        /// Returns the shared UndoTo instance stored in the field above.
        /// </summary>
        public static RoutedUICommand UndoTo {
            get { return mUndoTo; }                
            }
        /// <summary>
        /// Follows the same text, name, owner order as UndoTo. It declares no gesture, so Ctrl+Y
        /// stays with Redo.
        /// </summary>
        private static RoutedUICommand mRedoTo = new RoutedUICommand(
            Resources.ProjectCommands_RedoTo_Name,           // The command display text
            "RedoTo",                                       // The name of the command for XAML serialization
            typeof(ProjectCommands)                         // The type that declares the command
            );
        /// <summary>
        /// Returns the shared RedoTo instance.
        /// </summary>
        public static RoutedUICommand RedoTo {
            get { return mRedoTo; }
        }

        /// <summary>
        /// The serialization name is ShowFlatRequirements, while the property is FlatRequirements,
        /// so anything that resolves the command by its name string must use ShowFlatRequirements.
        /// Only a medium image is given, the small slot is null, and the gesture is Alt+Shift+F.
        /// </summary>
        private static readonly RibbonCommand mFlatRequirements = new RibbonCommand(
            "ShowFlatRequirements",                         // The name of the command for XAML serialization
            typeof(ProjectCommands),                        // The type that declares the command
            Resources.ProjectCommands_FlatRequirements_Name,       // The command display text
            CommandUtility.MakeResourcePath("/Images/Commands/GroupAndFilter.png"),       // The command's medium image URI resource path
            null,                                           // The command's small image URI resource path
            Resources.ProjectCommands_FlatRequirements_Description,       // The command's description
            CommandUtility.Gestures(
                new KeyGesture(Key.F, ModifierKeys.Alt | ModifierKeys.Shift)
            )
        );
        /// <summary>
        /// XAML that reaches this command through x:Static uses the property name FlatRequirements,
        /// not the serialization string.
        /// </summary>
        public static RibbonCommand FlatRequirements {
            get { return mFlatRequirements; }
        }

        /// <summary>
        /// The serialization name is ShowSectionEditor, while the property is SectionEditor. It is
        /// bound to Alt+Shift+E, and its medium image SectionEditor.png is also the medium image of
        /// EditSection.
        /// </summary>
        private static readonly RibbonCommand mSectionEditor = new RibbonCommand(
            "ShowSectionEditor",                            // The name of the command for XAML serialization
            typeof(ProjectCommands),                        // The type that declares the command
            Resources.ProjectCommands_SectionEditor_Name,       // The command display text
            CommandUtility.MakeResourcePath("/Images/Commands/SectionEditor.png"),       // The command's medium image URI resource path
            null,                                           // The command's small image URI resource path
            Resources.ProjectCommands_SectionEditor_Description,       // The command's description
            CommandUtility.Gestures(
                new KeyGesture(Key.E, ModifierKeys.Alt | ModifierKeys.Shift)
            )
        );
        /// <summary>
        /// As with FlatRequirements, x:Static references use the property name SectionEditor.
        /// </summary>
        public static RibbonCommand SectionEditor {
            get { return mSectionEditor; }
        }

        /// <summary>
        /// The fourth argument, GoToRequirement32.png, fills the medium image slot by position. The
        /// command is bound to Ctrl+G.
        /// </summary>
        private static readonly RibbonCommand mGoToRequirement = new RibbonCommand(
            "GoToRequirement",                              // The name of the command for XAML serialization
            typeof(ProjectCommands),                        // The type that declares the command
            Resources.ProjectCommands_GoToRequirement_Name,       // The command display text
            CommandUtility.MakeResourcePath("/Images/Commands/GoToRequirement32.png"),
            CommandUtility.MakeResourcePath("/Images/Commands/GoToRequirement.png"),       // The command's small image URI resource path
            Resources.ProjectCommands_GoToRequirement_Description,       // The command's description
            CommandUtility.Gestures(
                new KeyGesture(Key.G, ModifierKeys.Control)
            )
        );
        /// <summary>
        /// Shared go-to-requirement command.
        /// </summary>
        public static RibbonCommand GoToRequirement {
            get { return mGoToRequirement; }
        }

        /// <summary>
        /// The description slot gets null so that the Ctrl+Z gesture can follow in its fixed
        /// position. Only a small image is supplied.
        /// </summary>
        private static readonly RibbonCommand mUndo = new RibbonCommand(
            "Undo",                                         // The name of the command for XAML serialization
            typeof(ProjectCommands),                        // The type that declares the command
            Resources.ProjectCommands_Undo_Name,            // The command display text
            null,                                           // The command's medium image URI resource path
            CommandUtility.MakeResourcePath("/Images/Commands/Undo.png"),               // The command's small image URI resource path
            null,                                           // The command's description
            CommandUtility.Gestures(
                new KeyGesture(Key.Z, ModifierKeys.Control)
            )
        );
        /// <summary>
        /// Shared Undo instance, distinct from the UndoTo RoutedUICommand.
        /// </summary>
        public static RibbonCommand Undo {
            get { return mUndo; }
        }
        /// <summary>
        /// Mirrors Undo: the description is null so that the Ctrl+Y gesture sits in the gestures
        /// slot, and only a small image is supplied.
        /// </summary>
        private static readonly RibbonCommand mRedo = new RibbonCommand(
            "Redo",                                         // The name of the command for XAML serialization
            typeof(ProjectCommands),                        // The type that declares the command
            Resources.ProjectCommands_Redo_Name,            // The command display text
            null,                                           // The command's medium image URI resource path
            CommandUtility.MakeResourcePath("/Images/Commands/Redo.png"),               // The command's small image URI resource path
            null,                                           // The command's description
            CommandUtility.Gestures(
                new KeyGesture(Key.Y, ModifierKeys.Control)
            )
        );
        /// <summary>
        /// Shared Redo instance, distinct from RedoTo.
        /// </summary>
        public static RibbonCommand Redo {
            get { return mRedo; }
        }

        /// <summary>
        /// Supplies only a medium image; the small image and the description are both null, and no
        /// gesture is declared.
        /// </summary>
        private static readonly RibbonCommand mEditCustomProperties = new RibbonCommand(
            "EditCustomProperties",                         // The name of the command for XAML serialization
            typeof(ProjectCommands),                        // The type that declares the command
            Resources.ProjectCommands_EditCustomProperties_Name,       // The command display text
            CommandUtility.MakeResourcePath("/Images/Commands/Placeholder32.png"),      // The command's medium image URI resource path
            null,                                           // The command's small image URI resource path
            null                                            // The command's description
        );
        /// <summary>
        /// Shared command for editing custom properties.
        /// </summary>
        public static RibbonCommand EditCustomProperties {
            get { return mEditCustomProperties; }
        }

        /// <summary>
        /// This and the next three property-definition commands share one shape: display text plus
        /// a small image, with no description and no gesture. Each has its own image, so text,
        /// whole-number, number and boolean definitions look different in the UI.
        /// </summary>
        private static readonly RibbonCommand mAddTextPropertyDefinition = new RibbonCommand(
            "AddTextPropertyDefinition",                    // The name of the command for XAML serialization
            typeof(ProjectCommands),                        // The type that declares the command
            Resources.ProjectCommands_AddTextPropertyDefinition_Name,  // The command display text
            null,                                           // The command's medium image URI resource path
            CommandUtility.MakeResourcePath("/Images/Commands/AddTextProperty.png")     // The command's small image URI resource path
        );
        /// <summary>
        /// Shared command for adding a text property definition; handlers tell the four
        /// add-definition commands apart by instance.
        /// </summary>
        public static RibbonCommand AddTextPropertyDefinition {
            get { return mAddTextPropertyDefinition; }
        }
        /// <summary>
        /// Same shape as AddTextPropertyDefinition, with its own text and
        /// AddWholeNumberProperty.png image.
        /// </summary>
        private static readonly RibbonCommand mAddWholeNumberPropertyDefinition = new RibbonCommand(
            "AddWholeNumberPropertyDefinition",                    // The name of the command for XAML serialization
            typeof(ProjectCommands),                        // The type that declares the command
            Resources.ProjectCommands_AddWholeNumberPropertyDefinition_Name,  // The command display text
            null,                                           // The command's medium image URI resource path
            CommandUtility.MakeResourcePath("/Images/Commands/AddWholeNumberProperty.png")     // The command's small image URI resource path
        );
        /// <summary>
        /// Shared command for adding a whole-number property definition.
        /// </summary>
        public static RibbonCommand AddWholeNumberPropertyDefinition {
            get { return mAddWholeNumberPropertyDefinition; }
        }
        /// <summary>
        /// Same shape again, with AddNumberProperty.png as its small image.
        /// </summary>
        private static readonly RibbonCommand mAddNumberPropertyDefinition = new RibbonCommand(
            "AddNumberPropertyDefinition",                    // The name of the command for XAML serialization
            typeof(ProjectCommands),                        // The type that declares the command
            Resources.ProjectCommands_AddNumberPropertyDefinition_Name,  // The command display text
            null,                                           // The command's medium image URI resource path
            CommandUtility.MakeResourcePath("/Images/Commands/AddNumberProperty.png")     // The command's small image URI resource path
        );
        /// <summary>
        /// Shared command for adding a number property definition.
        /// </summary>
        public static RibbonCommand AddNumberPropertyDefinition {
            get { return mAddNumberPropertyDefinition; }
        }
        /// <summary>
        /// Same shape again, with AddBooleanProperty.png as its small image.
        /// </summary>
        private static readonly RibbonCommand mAddBooleanPropertyDefinition = new RibbonCommand(
            "AddBooleanPropertyDefinition",                    // The name of the command for XAML serialization
            typeof(ProjectCommands),                        // The type that declares the command
            Resources.ProjectCommands_AddBooleanPropertyDefinition_Name,  // The command display text
            null,                                           // The command's medium image URI resource path
            CommandUtility.MakeResourcePath("/Images/Commands/AddBooleanProperty.png")     // The command's small image URI resource path
        );
        /// <summary>
        /// Shared command for adding a boolean property definition.
        /// </summary>
        public static RibbonCommand AddBooleanPropertyDefinition {
            get { return mAddBooleanPropertyDefinition; }
        }
        /// <summary>
        /// Uses Delete.png rather than the RibbonDelete images of DeleteSelectedItem, and declares
        /// no gesture, so the bare Delete key is bound only to DeleteSelectedItem in this class.
        /// </summary>
        private static readonly RibbonCommand mDeletePropertyDefinition = new RibbonCommand(
            "DeletePropertyDefinition",                   // The name of the command for XAML serialization
            typeof(ProjectCommands),                        // The type that declares the command
            Resources.ProjectCommands_DeletePropertyDefinition_Name,  // The command display text
            null,                                           // The command's medium image URI resource path
            CommandUtility.MakeResourcePath("/Images/Commands/Delete.png")     // The command's small image URI resource path
        );
        /// <summary>
        /// Shared command for deleting a property definition.
        /// </summary>
        public static RibbonCommand DeletePropertyDefinition {
            get { return mDeletePropertyDefinition; }
        }

        /// <summary>
        /// Supplies a medium image and a description, with null for the small image and no gesture.
        /// </summary>
        private static readonly RibbonCommand mGlobalRequirementSearch = new RibbonCommand(
            "GlobalRequirementSearch",                       // The name of the command for XAML serialization
            typeof(ProjectCommands),                        // The type that declares the command
            Resources.ProjectCommands_GlobalRequirementSearch_Name,  // The command display text
            CommandUtility.MakeResourcePath("/Images/Commands/GlobalRequirementSearch.png"),                                           // The command's medium image URI resource path
            null,     // The command's small image URI resource path
            Resources.ProjectCommands_GlobalRequirementSearch_Description
        );
        /// <summary>
        /// Shared global search command.
        /// </summary>
        public static RibbonCommand GlobalRequirementSearch {
            get { return mGlobalRequirementSearch; }
        }
        /// <summary>
        /// Supplies a small ShowAllSections.png image and a description, but no medium image and no
        /// gesture.
        /// </summary>
        private static readonly RibbonCommand mToggleShowingAllSections = new RibbonCommand(
            "ToggleShowingAllSections",                     // The name of the command for XAML serialization
            typeof(ProjectCommands),                        // The type that declares the command
            Resources.ProjectCommands_ToggleShowingAllSections_Name,       // The command display text
            null,       // The command's medium image URI resource path
            CommandUtility.MakeResourcePath("/Images/Commands/ShowAllSections.png"),       // The command's small image URI resource path
            Resources.ProjectCommands_ToggleShowingAllSections_Description
        );
        /// <summary>
        /// Shared toggle for showing all sections.
        /// </summary>
        public static RibbonCommand ToggleShowingAllSections {
            get { return mToggleShowingAllSections; }
        }

        /// <summary>
        /// Uses SectionEditor.png as its medium image, the same file as the SectionEditor command.
        /// The small image slot is the last argument, so it has no description and no gesture.
        /// </summary>
        private static readonly RibbonCommand mEditSection = new RibbonCommand(
            "EditSection",                          // The name of the command for XAML serialization
            typeof(ProjectCommands),                        // The type that declares the command
            Resources.ProjectCommands_EditSection_Name,       // The command display text
            CommandUtility.MakeResourcePath("/Images/Commands/SectionEditor.png"),     // The command's medium image URI resource path
            null       // The command's small image URI resource path
        );
        /// <summary>
        /// Shared instance separate from SectionEditor, so the two can be handled differently
        /// despite the shared icon.
        /// </summary>
        public static RibbonCommand EditSection {
            get { return mEditSection; }
        }

        /// <summary>
        /// Supplies a medium image and a description, with null for the small image and no gesture.
        /// </summary>
        private static readonly RibbonCommand mGenerateRequirementReport = new RibbonCommand(
            "GenerateRequirementReport",                     // The name of the command for XAML serialization
            typeof(ProjectCommands),                        // The type that declares the command
            Resources.ProjectCommands_GenerateRequirementReport_Name,  // The command display text
            CommandUtility.MakeResourcePath("/Images/Commands/GenerateRequirementReport.png"),                                                     // The command's medium image URI resource path
            null,     // The command's small image URI resource path
            Resources.ProjectCommands_GenerateRequirementReport_Description
        );

        /// <summary>
        /// Shared requirement report command.
        /// </summary>
        public static RibbonCommand GenerateRequirementReport {
            get { return mGenerateRequirementReport; }
        }
        /// <summary>
        /// Gets its own display text, description and medium image SetFullComparison32.png, which
        /// set it apart from GenerateRequirementReport on screen. The small image is null and no
        /// gesture is given.
        /// </summary>
        private static readonly RibbonCommand mGenerateComparisonRequirementReport = new RibbonCommand(
            "GenerateComparisonRequirementReport",           // The name of the command for XAML serialization
            typeof(ProjectCommands),                        // The type that declares the command
            Resources.ProjectCommands_GenerateComparisonRequirementReport_Name,  // The command display text
            CommandUtility.MakeResourcePath("/Images/Commands/SetFullComparison32.png"),                                                     // The command's medium image URI resource path
            null,     // The command's small image URI resource path
            Resources.ProjectCommands_GenerateComparisonRequirementReport_Description
        );

        /// <summary>
        /// Returns its own instance, separate from GenerateRequirementReport.
        /// </summary>
        public static RibbonCommand GenerateComparisonRequirementReport {
            get { return mGenerateComparisonRequirementReport; }
        }
        /// <summary>
        /// Supplies a medium Import32.png image and a description, with no small image and no
        /// gesture.
        /// </summary>
        private static RibbonCommand mImport = new RibbonCommand(
            "Import",                              // The name of the command for XAML serialization
            typeof(ProjectCommands),                        // The type that declares the command
            Resources.ProjectCommands_Import_Name,  // The command display text
            CommandUtility.MakeResourcePath("/Images/Commands/Import32.png"),                              // The command's medium image URI resource path
            null,     // The command's small image URI resource path
            Resources.ProjectCommands_Import_Description
        );

        /// <summary>
        /// Returns the import command stored in the field above.
        /// </summary>
        public static RibbonCommand Import {
            get { return mImport; }
        }

        /// <summary>
        /// Supplies a medium Gear32.png image and a description, following the same pattern as
        /// Import.
        /// </summary>
        private static RibbonCommand mImportSetup = new RibbonCommand(
            "ImportSetup",                              // The name of the command for XAML serialization
            typeof(ProjectCommands),                        // The type that declares the command
            Resources.ProjectCommands_ImportSetup_Name,  // The command display text
            CommandUtility.MakeResourcePath("/Images/Commands/Gear32.png"),                              // The command's medium image URI resource path
            null,     // The command's small image URI resource path
            Resources.ProjectCommands_ImportSetup_Description
        );

        /// <summary>
        /// Returns the import setup command stored in the field above.
        /// </summary>
        public static RibbonCommand ImportSetup {
            get { return mImportSetup; }
        }

        /// <summary>
        /// Supplies only a small HideShipped.png image, with no medium image, no description and no
        /// gesture.
        /// </summary>
        private static RibbonCommand mToggleHideShippedVersions = new RibbonCommand(
            "ToggleHideShippedVersions",                     // The name of the command for XAML serialization
            typeof(ProjectCommands),                        // The type that declares the command
            Resources.ProjectCommands_ToggleHideShippedVersions_Name,       // The command display text
            null,       // The command's medium image URI resource path
            CommandUtility.MakeResourcePath("/Images/Commands/HideShipped.png")
        );
        /// <summary>
        /// Returns the toggle for hiding shipped versions, the last command declared in the class.
        /// </summary>
        public static RibbonCommand ToggleHideShippedVersions {
            get { return mToggleHideShippedVersions; }
        }


    }
}
