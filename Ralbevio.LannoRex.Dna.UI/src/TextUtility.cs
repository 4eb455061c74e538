/*
 * Joins collection items into one separated string, tests words or text spans against a fixed
 * stop-word set that ignores case, and stops auto-selection in Xceed AutoSelectTextBox controls
 * while a registered context menu is open over them. Registering a menu creates a listener that
 * hooks the menu's Opened and Closed events: on open it saves the target box's AutoSelectBehavior
 * and forces Never, and on close it puts the saved value back. Listeners are kept in a static list
 * of weak references, and dead entries are pruned at the start of every register or unregister
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Windows.Controls;
using System.Windows;

using Xceed.Wpf.Controls;

namespace Ralbevio.LannoRex.Dna.UI
{
  /// <summary>
  /// A utility class to provide methods for manipulating text.
  /// </summary>
  internal static class TextUtility
  {
    #region Public methods
    /// <summary>
    /// Creates a string that is a combined list of the strings of the items in a collection.
    /// </summary>
    /// <typeparam name="T">The type of the items in the collection.</typeparam>
    /// <param name="items">The collection of items.</param>
    /// <param name="separator">The separator between the items.</param>
    /// <returns>A string that is a combined list of the strings of the items.</returns>
    /// <exception cref="ArgumentNullException">If <paramref name="items"/> is <b>null</b>.</exception>
    /// <remarks>
    /// This method calls <see cref="Object.ToString"/> on each item in the collection.
    /// </remarks>
    public static string CreateList<T>( IEnumerable<T> items, string separator )
    {
      // A null item becomes an empty string, so "a", null, "b" joined with ", " gives "a, , b".
      return CreateList<T>( items, separator, delegate( T item ) { return ( item != null ) ? item.ToString() : string.Empty; } );
    }
    

    /// <summary>
    /// Creates a string that is a combined list of the strings of the items in a collection.
    /// </summary>
    /// <typeparam name="T">The type of the items in the collection.</typeparam>
    /// <param name="items">The collection of items.</param>
    /// <param name="separator">The separator between the items.</param>
    /// <param name="convertToString">A function that converts an item to a string.</param>
    /// <returns>A string that is a combined list of the strings of the items.</returns>
    /// <exception cref="ArgumentNullException">Either <paramref name="items"/> or <paramref name="convertToString"/> is <b>null</b>.</exception>
    public static string CreateList<T>( IEnumerable<T> items, string separator, Func<T, string> convertToString )
    {
      if( items == null )
        throw new ArgumentNullException( "items" );

      if( convertToString == null )
        throw new ArgumentNullException( "convertToString" );

      // An empty collection never enters the loop and yields an empty string.
      StringBuilder sb = new StringBuilder();

      foreach( T item in items )
      {
        // The separator is added only once something has been written, so leading items that
        // convert to empty strings add no separator: null, "b" joined with "," gives "b".
        if( sb.Length > 0 )
          sb.Append( separator );

        sb.Append( convertToString( item ) );
      }

      return sb.ToString();
    }


    /// <summary>
    /// Gets a value indicating whether or not a word is a stop word.
    /// </summary>
    /// <param name="word">The word to check.</param>
    /// <returns>A value indicating whether or not <paramref name="word"/> is a stop word.</returns>
    /// <remarks>
    /// A stop word is a common word that is not normally worth considering when processing text.
    /// </remarks>
    public static bool IsStopWord( string word )
    {
      // The set was built with a current-culture, case-insensitive comparer, so "The" and "THE"
      // both match.
      return mStopWords.Contains( word );
    }


    /// <summary>
    /// Gets a value indicating whether or not a word is a stop word.
    /// </summary>
    /// <param name="text">The text to check within.</param>
    /// <param name="startIndex">The position within <paramref name="text"/> to check at.</param>
    /// <param name="length">The length of the word to consider.</param>
    /// <returns>A value indicating whether or not the value at <paramref name="startIndex"/> in <paramref name="text"/> is a stop word.</returns>
    /// <remarks>
    /// A stop word is a common word that is not normally worth considering when processing text.
    /// </remarks>
    public static bool IsStopWord( string text, int startIndex, int length )
    {
      // The span is compared in place rather than cut out as a substring, so every call scans the
      // whole word set.
      foreach( string word in mStopWords )
      {
        // The length test must come first; without it, comparing only word.Length characters would
        // let "the" match the start of "then". Example: in "in the box", startIndex 3 with length
        // 3 matches "the".
        if( ( length == word.Length )
            && ( string.Compare( word, 0, text, startIndex, word.Length, StringComparison.CurrentCultureIgnoreCase ) == 0 ) )
          return true;
      }

      return false;
    }
    #endregion

    #region Assembly members
    /// <summary>
    /// A menu is registered at most once, because a second listener would hook the same Opened and
    /// Closed events again.
    /// </summary>
    internal static void RegisterTextBoxContextMenu( ContextMenu menu )
    {
      clearExtraListeners();

      foreach( WeakReference reference in mTextBoxContextMenuListeners )
      {
        TextBoxContextMenuListener listener = reference.Target as TextBoxContextMenuListener;
        if( ( listener != null ) && ( listener.ContextMenu == menu ) )
          return;
      }

      // The list holds the listener only weakly, but the menu's event handlers reference it, so it
      // lives as long as the menu does.
      WeakReference wr = new WeakReference( new TextBoxContextMenuListener( menu ) );
      mTextBoxContextMenuListeners.Add( wr );
    }


    /// <summary>
    /// Unhooking drops the menu's handlers before the entry is removed. The break is required
    /// because the list is changed during its own foreach, and the next MoveNext would throw.
    /// </summary>
    internal static void UnregisterTextBoxContextMenu( ContextMenu menu )
    {
      clearExtraListeners();

      foreach( WeakReference reference in mTextBoxContextMenuListeners )
      {
        TextBoxContextMenuListener listener = reference.Target as TextBoxContextMenuListener;
        if( ( listener != null ) && ( listener.ContextMenu == menu ) )
        {
          listener.Unhook();
          mTextBoxContextMenuListeners.Remove( reference );
          break;
        }
      }
    }
    #endregion

    #region Private methods
    /// <summary>
    /// Lives as long as its menu, whose Opened and Closed handlers it wires in the constructor; the
    /// fields below hold the menu and the behavior saved on open.
    /// </summary>
    private class TextBoxContextMenuListener
    {
      private ContextMenu mContextMenu;
      /// <summary>
      /// Holds the behavior from the most recent open only, so one listener serves every text box
      /// the menu is shown over, one open at a time.
      /// </summary>
      private AutoSelectBehavior mPreviousAutoSelectBehavior;


      public TextBoxContextMenuListener( ContextMenu contextMenu )
      {
        if( contextMenu == null )
          throw new ArgumentNullException( "contextMenu" );

        mContextMenu = contextMenu;

        mContextMenu.Opened += mContextMenu_Opened;
        mContextMenu.Closed += mContextMenu_Closed;
      }


      public ContextMenu ContextMenu
      {
        get { return mContextMenu; }
      }


      public void Unhook()
      {
        mContextMenu.Opened -= mContextMenu_Opened;
        mContextMenu.Closed -= mContextMenu_Closed;
      }


      private void mContextMenu_Opened( object sender, RoutedEventArgs e )
      {
        ContextMenu menu = sender as ContextMenu;
        if( menu != null )
        {
          AutoSelectTextBox textBox = menu.PlacementTarget as AutoSelectTextBox;
          if( textBox != null )
          {
            // The current behavior must be saved before forcing Never, so that Closed can restore
            // it.
            mPreviousAutoSelectBehavior = textBox.AutoSelectBehavior;
            textBox.AutoSelectBehavior = AutoSelectBehavior.Never;
          }
        }
      }


      private void mContextMenu_Closed( object sender, RoutedEventArgs e )
      {
        ContextMenu menu = sender as ContextMenu;
        if( menu != null )
        {
          AutoSelectTextBox textBox = menu.PlacementTarget as AutoSelectTextBox;
          // The saved behavior is restored only if the box is still at Never, so a value set by
          // other code while the menu was open is kept.
          if( ( textBox != null ) && ( textBox.AutoSelectBehavior == AutoSelectBehavior.Never ) )
            textBox.AutoSelectBehavior = mPreviousAutoSelectBehavior;
        }
      }
    }


    private static HashSet<string> initializeStopWords()
    {
      return new HashSet<string>( StringComparer.CurrentCultureIgnoreCase ) 
      {
        "I",   "a",   "about", "an",  "and", "are", "as",   "at",   "be",  "by", "can", "cannot", "de",  "en", "for", "from",  "how", "in", "is",
        "it",  "la",  "not",   "of",  "on",  "or",  "that", "the",  "this", "to", "was", "what",   "when", "where", "who",  "will",  "with", "und", "the"
      };
    }


    /// <summary>
    /// Walks backwards so that RemoveAt does not shift entries that have not been checked yet.
    /// </summary>
    private static void clearExtraListeners()
    {
      for( int i = mTextBoxContextMenuListeners.Count - 1; i >= 0; i-- )
      {
        if( !mTextBoxContextMenuListeners[i].IsAlive )
          mTextBoxContextMenuListeners.RemoveAt( i );
      }
    }
    #endregion

    #region Private data members
    private static HashSet<string> mStopWords = initializeStopWords();

    private static List<WeakReference> mTextBoxContextMenuListeners = new List<WeakReference>();
    #endregion
  }
}
