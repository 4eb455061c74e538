/*
 * Keeps one shared RapidSpellChecker and two weak registries: one of plain checkers and one of
 * as-you-type checkers paired with their document editor or text box adapter. Every creation path
 * registers the checker and at once applies CurrentSettings. The UpdateAll methods walk the
 * registries backwards, drop entries whose objects were collected, and reapply settings or a
 * caller's callback. As-you-type checkers are deactivated first and reactivated afterwards,
 * depending on the control's state. Dictionary files are looked up beside the executing assembly.
 * If the configured file fails, the culture-matched file is used, then an empty path.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using Keyoti.RapidSpell;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using Ralbevio.LannoRex.Dna.UI.Properties;
using Ralbevio.LannoRex.Dna;
using System.Diagnostics.CodeAnalysis;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Provides a number of spell-checking utilities.
	/// </summary>
	internal class SpellCheckHelper
	{
		#region EnableRapidSpell property

		/// <summary>
		/// Identifies the EnableRapidSpell attached dependency property.
		/// </summary>
		public static readonly DependencyProperty EnableRapidSpellProperty = DependencyProperty.RegisterAttached(
			"EnableRapidSpell",
			typeof(bool),
			typeof(SpellCheckHelper),
			new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender, OnEnableRapidSpellChanged));

		/// <summary>
		/// Only TextBox targets react. True starts spell checking through WpfTextBoxAdapter and
		/// false ends it; other element types ignore the value.
		/// </summary>
		private static void OnEnableRapidSpellChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TextBox textBox = d as TextBox;
			if (textBox != null)
			{
				bool enable = (bool)e.NewValue;
				if (enable)
					WpfTextBoxAdapter.BeginSpellChecking(textBox);
				else
					WpfTextBoxAdapter.EndSpellChecking(textBox);
			}
		}

		/// <summary>
		/// Gets the EnableRapidSpell attached property setting for the specified text box.
		/// </summary>
		[AttachedPropertyBrowsableForType(typeof(TextBox))]
		public static bool GetEnableRapidSpell(TextBox textBox)
		{
			if (textBox == null)
				throw new ArgumentNullException("textBox");

			return (bool)textBox.GetValue(EnableRapidSpellProperty);
		}

		/// <summary>
		/// Sets the EnableRapidSpell attached property setting for the specified text box.
		/// </summary>
		public static void SetEnableRapidSpell(TextBox textBox, bool value)
		{
			if (textBox == null)
				throw new ArgumentNullException("textBox");

			textBox.SetValue(EnableRapidSpellProperty, value);
		}

		#endregion

		#region Creation

		/// <summary>
		/// Gets the shared <see cref="RapidSpellChecker"/> instance.
		/// </summary>
		/// <returns></returns>
		public static RapidSpellChecker CreateSpellChecker()
		{
			return CreateSpellChecker(false);
		}

		/// <summary>
		/// Gets the spell checker instance.
		/// </summary>
		/// <param name="forceNew">Indicates whether a new instance should be created.</param>
		/// <returns>The spell checker object.</returns>
		public static RapidSpellChecker CreateSpellChecker(bool forceNew)
		{
			// A forced instance is still added to the weak registry, so UpdateAllSpellCheckers
			// reaches it while it is alive, but it never replaces the shared instance.
			if (forceNew)
			{
				RapidSpellChecker spellChecker = new RapidSpellChecker();
				initializeSpellChecker(spellChecker);
				return spellChecker;
			}

			// The shared instance is built and configured on first use only. The static field
			// holds it strongly, so its weak registry entry never dies.
			if (mSpellChecker == null)
			{
				RapidSpellChecker spellChecker = new RapidSpellChecker();

				initializeSpellChecker(spellChecker);

				mSpellChecker = spellChecker;
			}
			return mSpellChecker;
		}

		/// <summary>
		/// Creates a new <see cref="DocumentSpellChecker"/> instance.
		/// </summary>
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		public static DocumentSpellChecker CreateDocumentChecker(DocumentEditor owner)
		{
			// The document checker wraps the shared engine, so settings pushed to that engine
			// apply to every document checker.
			DocumentSpellChecker documentChecker = new DocumentSpellChecker(CreateSpellChecker());

			initializeRealtimeChecker(documentChecker, owner);

			return documentChecker;
		}

		/// <summary>
		/// Creates a new <see cref="TextBoxSpellChecker"/> instance.
		/// </summary>
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		public static TextBoxSpellChecker CreateAsYouType(WpfTextBoxAdapter adapter)
		{
			TextBoxSpellChecker textBoxChecker = new TextBoxSpellChecker();

			textBoxChecker.RapidSpellChecker = CreateSpellChecker();

			// Registers the pair weakly, applies the settings and the text box defaults, then
			// activates only if the box is editable and enabled.
			initializeRealtimeChecker(textBoxChecker, adapter);

			return textBoxChecker;
		}

		/// <summary>
		/// Gets or sets the settings used for spell checking.
		/// Used when initializing a new spell-checker object.
		/// </summary>
		public static SpellCheckSettings CurrentSettings
		{
			get
			{
				// If no settings are stored yet, a new object is created and written back, so
				// later reads return the same instance.
				SpellCheckSettings settings = Ralbevio.LannoRex.Dna.UI.Properties.Settings.Default.SpellCheck_Settings;

				
				if (settings == null)
				{
					settings = new SpellCheckSettings(true);
					Ralbevio.LannoRex.Dna.UI.Properties.Settings.Default.SpellCheck_Settings = settings;
				}
				else
				{
					settings.ResumeUpdate();
				}

				// Seeds the table from the library's built-in autocorrect map. A temporary
				// as-you-type object with a temporary engine exposes AutoCorrectionMap, and each
				// key/value pair becomes an AutocorrectEntry. The table is stored in the settings,
				// so only the first read pays this cost.
				if (settings.AutocorrectTable == null)
				{
					Hashtable autocorrectMap;

					using (RapidSpellAsYouType spellChecker = new RapidSpellAsYouType())
					{ 
						RapidSpellChecker rsc = new RapidSpellChecker();
						spellChecker.RapidSpellChecker = rsc;
						autocorrectMap = spellChecker.AutoCorrectionMap;
						// The using block disposes only the as-you-type object, so the temporary
						// engine is disposed here.
						rsc.Dispose();
					}

					AutocorrectTable autocorrectTable = new AutocorrectTable();
					foreach (DictionaryEntry entry in autocorrectMap)
						autocorrectTable.Add(new AutocorrectEntry(entry.Key as string, entry.Value as string));

					settings.AutocorrectTable = autocorrectTable;
				}

				return settings;
			}
		}

		#endregion

		#region Cleanup

		/// <summary>
		/// Removes the specified spell-checker from the collection.
		/// </summary>
		public static void RemoveRealtimeChecker(IRealtimeSpellChecker checker)
		{
			if (checker == null)
				return;
			
			// Every removal is followed by break, because changing the list would make the foreach
			// enumerator throw on its next step.
			foreach (RealtimeCheckerReference entry in mRealtimeCheckers)
			{
				TextBoxSpellChecker textBoxChecker = entry.TextBoxChecker;
				DocumentSpellChecker documentChecker = entry.DocumentChecker;

				// A document checker is only unregistered. A text box checker is also detached
				// from its adapter and given its own engine.
				if (documentChecker == checker)
				{
					mRealtimeCheckers.Remove(entry);
					break;
				}

				if (textBoxChecker == checker)
				{
					mRealtimeCheckers.Remove(entry);

					WpfTextBoxAdapter adapter = entry.Adapter;

					if (adapter != null)
					{
						try
						{
							// Detaching may fail with a NullReferenceException, either directly or
							// wrapped in nested TargetInvocationExceptions. Both cases count as
							// already detached.
							textBoxChecker.RemoveTextComponent(adapter);
						}
						catch (NullReferenceException)
						{
							// Ignore
						}
						catch (TargetInvocationException e)
						{
							// Some versions of the DLL throw a repackaged exception
							TargetInvocationException tie;
							// Unwraps to the innermost TargetInvocationException. If its inner
							// exception is a NullReferenceException it is swallowed; otherwise the
							// bare throw rethrows the original outer exception, not the unwrapped
							// one.
							while ((tie = e.InnerException as TargetInvocationException) != null)
								e = tie;

							if (!(e.InnerException is NullReferenceException))
								throw;
						}
					}

					try
					{
						// A fresh private engine stops the removed checker from holding or
						// changing the shared instance. Exceptions are filtered the same way as
						// above.
						textBoxChecker.RapidSpellChecker = new RapidSpellChecker();
					}
					catch (NullReferenceException)
					{
						// Ignore
					}
					catch (TargetInvocationException e)
					{
						// Some versions of the DLL throw a repackaged exception
						TargetInvocationException tie;
						while ((tie = e.InnerException as TargetInvocationException) != null)
							e = tie;

						if (!(e.InnerException is NullReferenceException))
							throw;
					}

					break;
				}
			}
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets a collection of spell-check dictionaries.
		/// </summary>
		public static IEnumerable<SpellCheckDictionary> Dictionaries
		{
			get
			{
				// Yields from the array so callers can enumerate the list but cannot replace its
				// entries.
				foreach (SpellCheckDictionary d in mDictionaries)
					yield return d;
			}
		}

		/// <summary>
		/// Gets a collection of spell-check dictionaries that are present on disk.
		/// </summary>
		public static IEnumerable<SpellCheckDictionary> AvailableDictionaries
		{
			get
			{
				foreach (SpellCheckDictionary d in Dictionaries)
				{
					// File existence is checked again on every enumeration, and the result keeps
					// the array's order.
					if (File.Exists(GenerateDictionaryPath(d.FileName)))
						yield return d;
				}
			}
		}

		#endregion

		#region Update

		/// <summary>
		/// Updates all active spell-checkers.
		/// </summary>
		/// <param name="callback">The update callback. Specify null to use the default update method.</param>
		public static void UpdateAllSpellCheckers(Action<RapidSpellChecker> callback)
		{
			// Iterating backwards lets RemoveAt drop collected entries without skipping the next
			// one. A null callback reapplies CurrentSettings through updateSpellChecker.
			for (int i = mSpellCheckers.Count - 1; i >= 0; --i)
			{
				RapidSpellChecker checker = mSpellCheckers[i].Target as RapidSpellChecker;

				if (checker == null)
				{
					mSpellCheckers.RemoveAt(i);
				}
				else
				{
					if (callback != null)
						callback(checker);
					else
						updateSpellChecker(checker);
				}
			}
		}

		/// <summary>
		/// Updates all active spell-checkers.
		/// </summary>
		/// <param name="callback">The update callback.</param>
		public static void UpdateAllRealtimeCheckers(Action<IRealtimeSpellChecker> callback)
		{
			// The callback must be non-null, because the lambda calls it directly. The control
			// argument is dropped.
			UpdateAllRealtimeCheckersWithControls((checker, control) => callback(checker));
		}

		/// <summary>
		/// Updates all active spell-checkers.
		/// </summary>
		/// <param name="callback">The update callback. Specify null to use the default update method.</param>
		public static void UpdateAllRealtimeCheckersWithControls(Action<IRealtimeSpellChecker, object> callback)
		{
			for (int i = mRealtimeCheckers.Count - 1; i >= 0; --i)
			{
				TextBoxSpellChecker textBoxChecker = mRealtimeCheckers[i].TextBoxChecker;
				DocumentSpellChecker documentChecker = mRealtimeCheckers[i].DocumentChecker;
				WpfTextBoxAdapter adapter = mRealtimeCheckers[i].Adapter;
				DocumentEditor editor = mRealtimeCheckers[i].DocumentEditor;


				// An entry is pruned when its checker or its owning control has been collected.
				if ((textBoxChecker == null && documentChecker == null) || ((editor == null && adapter == null)))
				{
					mRealtimeCheckers.RemoveAt(i);
				}

				else
				{
					//Checker 1: rich text document editor spell checker
					if (documentChecker != null && editor != null)
					{
						// A disposed editor is not deactivated, but the callback still runs.
						// ResetRealtimeChecker afterwards decides the final active state,
						// overriding any activation done inside updateRealtimeChecker.
						if (!editor.IsDisposed)
							documentChecker.Deactivate();

						if( callback != null)
							callback(documentChecker, editor);
						else
							updateRealtimeChecker(documentChecker, editor);

						ResetRealtimeChecker(documentChecker, editor);
					}

					//Checker 2: wpf text box spell checker
					else if (textBoxChecker != null && adapter != null)
					{
						// Same sequence for text boxes: deactivate, update, then let
						// ResetRealtimeChecker reactivate according to the box's state.
						textBoxChecker.Deactivate();

						if (callback != null)
							callback(textBoxChecker, adapter);
						else
							updateRealtimeChecker(textBoxChecker, adapter);

						ResetRealtimeChecker(textBoxChecker, adapter);
					}
				}
			}
		}

		internal static void ResetRealtimeChecker(DocumentSpellChecker checker, DocumentEditor editor)
		{
			// A disposed editor is left untouched. Otherwise the checker is reactivated only when
			// the editor is editable and enabled and the underline-while-typing option is on.
			if (!editor.IsDisposed)
			{
				checker.Deactivate();

				// F1 bug 115
				if (!editor.IsReadOnly && editor.IsEnabled && CurrentSettings.UnderlineWhileTyping)
					checker.Activate();
			}
		}

		internal static void ResetRealtimeChecker(TextBoxSpellChecker checker, WpfTextBoxAdapter adapter)
		{
			checker.Deactivate();

			// F1 bug 115
			if (checker.TextComponent == null)
				checker.TextComponent = adapter;

			if (!adapter.TextBox.IsReadOnly && adapter.TextBox.IsEnabled && CurrentSettings.UnderlineWhileTyping)
				checker.Activate();
		}

		internal static SpellCheckDictionary FindDefaultDictionary()
		{
			// Compares each available file's culture name with the current culture, ignoring case.
			// For example, "en-US" matches "EN-US" from "DICT-EN-US-USEnglish.dict". With no
			// match, the first available file in array order is returned, or null when none exist
			// on disk.
			string name = System.Globalization.CultureInfo.CurrentCulture.Name;
			SpellCheckDictionary first = null;

			foreach (SpellCheckDictionary dictionary in AvailableDictionaries)
			{
				if (first == null)
					first = dictionary;

				if (string.Compare(dictionary.CultureName, name, StringComparison.OrdinalIgnoreCase) == 0)
					return dictionary;
			}

			return first;
		}

		#endregion

		#region Private methods

		private static void initializeSpellChecker(RapidSpellChecker spellChecker)
		{
			if (spellChecker == null)
				throw new ArgumentNullException("spellChecker");

			// Look for the old value
			for (int i = mSpellCheckers.Count - 1; i >= 0; --i)
			{
				RapidSpellChecker oldChecker = mSpellCheckers[i].Target as RapidSpellChecker;

				// Check if it already exists
				if (oldChecker == spellChecker)
					return;

				if (oldChecker == null)
					mSpellCheckers.RemoveAt(i);
			}

			mSpellCheckers.Add(new WeakReference(spellChecker));

			// Settings are applied only after the engine is registered, so a later
			// UpdateAllSpellCheckers reaches it.
			updateSpellChecker(spellChecker);
		}

		private static void initializeRealtimeChecker(DocumentSpellChecker checker, DocumentEditor owner)
		{
			RealtimeCheckerReference r = new RealtimeCheckerReference(checker, owner);
			initializeRealtimeCheckerCore(checker, r);

			// The reset runs even when the core step returned early for an already registered
			// checker.
			ResetRealtimeChecker(checker, owner);
		}

		private static void initializeRealtimeChecker(TextBoxSpellChecker checker, WpfTextBoxAdapter adapter)
		{
			initializeRealtimeCheckerCore(checker, new RealtimeCheckerReference(checker, adapter));

			ResetRealtimeChecker(checker, adapter);
		}

		private static void initializeRealtimeCheckerCore(IRealtimeSpellChecker checker, RealtimeCheckerReference reference)
		{
			if (checker == null)
				throw new ArgumentNullException("checker");

			// Look for the old reference

			for (int i = mRealtimeCheckers.Count - 1; i >= 0; --i)
			{
				DocumentSpellChecker oldDocument = mRealtimeCheckers[i].DocumentChecker;
				TextBoxSpellChecker oldTextBox = mRealtimeCheckers[i].TextBoxChecker;

				// Check if current checker already exists
				if (oldDocument == checker || oldTextBox == checker)
					return;

				if (oldDocument == null && oldTextBox == null)
					mRealtimeCheckers.RemoveAt(i);
			}

			mRealtimeCheckers.Add(reference);

			TextBoxSpellChecker robustChecker = checker as TextBoxSpellChecker;
			// Text box checkers skip disabled and read-only boxes, hide the built-in suggestions
			// menu, and use a dotted underline. They also enable the engine's autocorrect; whether
			// it is used is then set through SetAutoCorrect. Menu texts come from the localized
			// resources.
			if (robustChecker != null)
			{
				// Assign defaults
				robustChecker.CheckDisabledTextBoxes = false;
				robustChecker.CheckReadOnlyTextBoxes = false;
				robustChecker.IncludeUserDictionaryInSuggestions = true;
				robustChecker.V2Parser = true;
				robustChecker.ShowSuggestionsContextMenu = false;
				robustChecker.AutoCorrectEnabled = true;
				robustChecker.UnderlineStyle = Keyoti.RapidSpell.UnderlineStyle.DotDot;

				// Set the context menu text
				robustChecker.IgnoreAllMenuText = Resources.SpellCheck_Menu_IgnoreAll;
				robustChecker.AddMenuText = Resources.SpellCheck_Menu_AddToDictionary;
				robustChecker.RemoveDuplicateWordText = Resources.SpellCheck_Menu_RemoveRepeat;
				
				robustChecker.Options.Enabled = false;
			}

			// Pass in the owner
			object context = reference.DocumentEditor;
			if (context == null)
				context = reference.Adapter;

			updateRealtimeChecker(checker, context);
		}

		private static void updateSpellChecker(RapidSpellChecker spellChecker)
		{
			SpellCheckSettings settings = CurrentSettings;

			spellChecker.CheckCompoundWords = settings.CheckCompoundWords;

			// The dictionary path goes through the setDictionary fallback chain, so a failed
			// configured file falls back to the culture default or to an empty path.
			setDictionary(settings, fileName => spellChecker.DictFilePath = fileName);

			spellChecker.FindCapitalizedSuggestions = settings.FindCapitalizedSuggestions;
			spellChecker.IgnoreXML = settings.IgnoreXml;
			spellChecker.LanguageParser = (LanguageType)settings.LanguageType;
			spellChecker.LookIntoHyphenatedText = settings.LookIntoHyphenatedText;
			spellChecker.SuggestSplitWords = settings.SuggestSplitWords;
			spellChecker.WarnDuplicates = settings.WarnForDuplicateWords;

			spellChecker.AllowAnyCase = settings.AllowAnyCase;
			spellChecker.AllowMixedCase = settings.AllowMixedCase;
			spellChecker.SetIgnoreCapitalizedWords(settings.IgnoreCapitalizedWords);
			spellChecker.IgnoreURLsAndEmailAddresses = settings.IgnoreUrlsAndEmailAddresses;
			spellChecker.IgnoreWordsWithDigits = settings.IgnoreWordsWithDigits;

			spellChecker.SetIncludeUserDictionaryInSuggestions(settings.UseCustomDictionary);
			spellChecker.SetUserDictionary(settings.CustomDictionary);
		}

		private static void updateRealtimeChecker(IRealtimeSpellChecker checker, object control)
		{
			SpellCheckSettings settings = CurrentSettings;

			try
			{
				// Deactivating first keeps the running checker from working while its settings
				// change. The finally block reactivates it whenever underline-while-typing is on,
				// even if an assignment threw.
				checker.Deactivate();

				// Update basic things
				setDictionary(settings, fileName => checker.DictFilePath = fileName);
				// The culture comes from the configured file name; for example,
				// "DICT-DE-CH-SwissGerman.dict" gives "DE-CH". A name that doesn't follow the
				// pattern gives the invariant culture.
				checker.Culture = new SpellCheckDictionary(settings.Dictionary, null).Culture;
				checker.CheckCompoundWords = settings.CheckCompoundWords;

				checker.FindCapitalizedSuggestions = settings.FindCapitalizedSuggestions;
				checker.IgnoreXML = settings.IgnoreXml;
				checker.LanguageParser = (LanguageType)settings.LanguageType;
				checker.LookIntoHyphenatedText = settings.LookIntoHyphenatedText;
				checker.SuggestSplitWords = settings.SuggestSplitWords;
				checker.WarnDuplicates = settings.WarnForDuplicateWords;

				checker.AllowAnyCase = settings.AllowAnyCase;
				checker.AllowMixedCase = settings.AllowMixedCase;
				checker.IgnoreCapitalizedWords = settings.IgnoreCapitalizedWords;
				checker.IgnoreURLsAndEmailAddresses = settings.IgnoreUrlsAndEmailAddresses;
				checker.IgnoreWordsWithDigits = settings.IgnoreWordsWithDigits;

				checker.IncludeUserDictionaryInSuggestions = settings.UseCustomDictionary;
				checker.UserDictionary = settings.CustomDictionary;

				// Do autocorrect
				AutocorrectTable autoTable = settings.AutocorrectTable;

				if (autoTable == null)
				{
					Hashtable autoMap;

					using (RapidSpellAsYouType rsc = new RapidSpellAsYouType())
					{
						RapidSpellChecker rsccheck = new RapidSpellChecker();
						rsc.RapidSpellChecker = rsccheck;
						autoMap = rsc.AutoCorrectionMap;
						rsccheck.Dispose();
					}
					
					

					autoTable = new AutocorrectTable();

					foreach (DictionaryEntry entry in autoMap)
						autoTable.Add(new AutocorrectEntry(entry.Key as string, entry.Value as string));

					settings.AutocorrectTable = autoTable;
				}

				// Passes the owning control along with the use-autocorrect flag and the table, so
				// autocorrect is applied to that specific editor or text box.
				checker.SetAutoCorrect(settings.UseAutocorrect, autoTable, control);

			}
			finally
			{
				if(settings.UnderlineWhileTyping)
					checker.Activate();
			}
		}

		private static void setDictionary(SpellCheckSettings settings, Action<string> setCallback)
		{
			// Three steps: the configured file, then the default dictionary, then an empty path.
			// Only IO, security and access exceptions thrown by the callback move on to the next
			// step; any other exception propagates.
			bool complete = false;

			try
			{
				setCallback(GenerateDictionaryPath(settings.Dictionary));
				complete = true;
			}
			catch(IOException)
			{
				// Ignore
			}
			catch(System.Security.SecurityException)
			{
				// Ignore
			}
			catch(UnauthorizedAccessException)
			{
				// Ignore
			}

			if (!complete)
			{
				try
				{
					SpellCheckDictionary defaultDictionary = FindDefaultDictionary();
					if (defaultDictionary != null)
					{
						setCallback(GenerateDictionaryPath(defaultDictionary.FileName));
						complete = true;
					}
				}
				catch (IOException)
				{
					// Ignore
				}
				catch (System.Security.SecurityException)
				{
					// Ignore
				}
				catch (UnauthorizedAccessException)
				{
					// Ignore
				}

				// Reached when no dictionary file exists on disk or the default also failed to
				// load.
				if (!complete)
				{
					setCallback(string.Empty);
				}
			}
		}

		internal static string GenerateDictionaryPath(string dictionary)
		{
			// The file name is combined with the directory of the executing assembly. A null or
			// empty name yields an empty string instead.
			if (!string.IsNullOrEmpty(dictionary))
			{
				return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), dictionary);
			}

			return string.Empty;
		}

		#endregion

		#region Private fields

		/// <summary>
		/// Holds the checker and its owning control only weakly, so the registry never keeps either
		/// alive. Each typed getter returns null once its target is collected or is of the other
		/// kind.
		/// </summary>
		private class RealtimeCheckerReference
		{
			public RealtimeCheckerReference(DocumentSpellChecker checker, DocumentEditor editor)
			{
				mChecker = new WeakReference(checker);
				mOwner = new WeakReference(editor);
			}

			public RealtimeCheckerReference(TextBoxSpellChecker textBoxChecker, WpfTextBoxAdapter adapter)
			{
				mChecker = new WeakReference(textBoxChecker);
				mOwner = new WeakReference(adapter);
			}

			public TextBoxSpellChecker TextBoxChecker { get { return mChecker.Target as TextBoxSpellChecker; } }
			public DocumentSpellChecker DocumentChecker { get { return mChecker.Target as DocumentSpellChecker; } }

			public DocumentEditor DocumentEditor { get { return mOwner.Target as DocumentEditor; } }
			public WpfTextBoxAdapter Adapter { get { return mOwner.Target as WpfTextBoxAdapter; } }

			private WeakReference mChecker;
			private WeakReference mOwner;
		}

		/// <summary>
		/// The strongly held shared engine, created lazily by CreateSpellChecker.
		/// </summary>
		private static RapidSpellChecker mSpellChecker;

		/// <summary>
		/// Weak registries walked by the UpdateAll methods; collected entries are pruned as they
		/// are met.
		/// </summary>
		private static List<WeakReference> mSpellCheckers = new List<WeakReference>();
		private static List<RealtimeCheckerReference> mRealtimeCheckers = new List<RealtimeCheckerReference>();

		/// <summary>
		/// Array order decides the fallback in FindDefaultDictionary. Each file name carries its
		/// culture in characters five to nine, as read by CultureName.
		/// </summary>
		private static SpellCheckDictionary[] mDictionaries
			= new SpellCheckDictionary[] {
				new SpellCheckDictionary("DICT-EN-US-USEnglish.dict", Resources.SpellCheck_Dictionary_EnUs),
				new SpellCheckDictionary("DICT-EN-UK-UKEnglish.dict", Resources.SpellCheck_Dictionary_EnGb),
				new SpellCheckDictionary("DICT-EN-G-UK+US.dict", Resources.SpellCheck_Dictionary_EnUsGb),
				new SpellCheckDictionary("DICT-DA-DA-Danish.dict", Resources.SpellCheck_Dictionary_DaDa),
				new SpellCheckDictionary("DICT-NL-NL-Dutch.dict", Resources.SpellCheck_Dictionary_NlNl),
				new SpellCheckDictionary("DICT-FR-FR-French.dict", Resources.SpellCheck_Dictionary_FrFr),
				new SpellCheckDictionary("DICT-DE-DE-German.dict", Resources.SpellCheck_Dictionary_DeDe),
				new SpellCheckDictionary("DICT-EL-GR-Greek.dict", Resources.SpellCheck_Dictionary_ElGr),
				new SpellCheckDictionary("DICT-IT-IT-Italian.dict", Resources.SpellCheck_Dictionary_ItIt),
				new SpellCheckDictionary("DICT-NO-NO-Norwegian.dict", Resources.SpellCheck_Dictionary_NoNo),
				new SpellCheckDictionary("DICT-PT-PT-Portuguese.dict", Resources.SpellCheck_Dictionary_PtPt),
				new SpellCheckDictionary("DICT-PT-BR-BrazilianPortuguese.dict", Resources.SpellCheck_Dictionary_PtBr),
				new SpellCheckDictionary("DICT-ES-ES-Spanish.dict", Resources.SpellCheck_Dictionary_EsEs),
				new SpellCheckDictionary("DICT-DE-CH-SwissGerman.dict", Resources.SpellCheck_Dictionary_DeCh),
				new SpellCheckDictionary("DICT-EN-AU-Australian.dict", Resources.SpellCheck_Dictionary_EnAu),
				new SpellCheckDictionary("DICT-EN-CA-Canadian.dict", Resources.SpellCheck_Dictionary_EnCa)
			};

		#endregion
	}
}
