/*
 * Holds the list formatting of paragraph content as a simple-list flag plus exactly MaxLevelCount
 * level descriptions, and offers three shared defaults that are built on first use and then
 * locked. Stored levels are never edited in place: SetLevel, AddAttributes and Load each build a
 * new level, lock it and swap it in. Once Lock is called on the style, checkLocked makes every
 * mutating member throw InvalidOperationException. Matches, AddAttributes and GetDifferences
 * compare, merge and diff two styles level by level. The IDnaSerializable members write and read
 * the flag and the nine levels as named data and items.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using Ralbevio.LannoRex.Dna.Serialization;
using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna
{
  /// <summary>
  /// Immutable class that describes the list style of a paragraph content.
  /// </summary>
  [SuppressMessage("Microsoft.Naming", "CA1708:IdentifiersShouldDifferByMoreThanCase")]
  public class ListStyleInfo : INotifyPropertyChanged, IDnaSerializable
  {
    /// <summary>
    /// Specifies the maximum number of list levels.
    /// </summary>
    public const int MaxLevelCount = 9;

    /// <summary>
    /// All three default getters share this one lock object, so building one default briefly blocks
    /// the others.
    /// </summary>
    private static object mDefaultLock = new Object();
    /// <summary>
    /// Each default is created on first access and then locked, so callers cannot modify the shared
    /// instance.
    /// </summary>
    private static ListStyleInfo mDefaultBullet;
    private static ListStyleInfo mDefaultNumbering;
    private static ListStyleInfo mDefaultMultilevel;

    /// <summary>
    /// Null means the flag is unset, which HasIsSimpleList reports and which GetDifferences,
    /// AddAttributes and Save treat as having no value.
    /// </summary>
    private bool? mIsSimpleList;
    /// <summary>
    /// The constructor sizes this to MaxLevelCount and it is never resized; entries are swapped for
    /// new instances rather than edited.
    /// </summary>
    private ListLevelInfo[] mLevels;
    /// <summary>
    /// Only Lock sets this and nothing clears it; checkLocked reads it before every change.
    /// </summary>
    private bool mIsLocked;

    /// <summary>
    /// Gets the default list style for a bullet list.
    /// </summary>
    /// <value>
    /// An instance of the <see cref="ListStyleInfo"/> class that represents the default list style for a bullet list.
    /// </value>
    public static ListStyleInfo DefaultBullet
    {
      get
      {
        // Double-checked locking: the outer test skips the lock once the default exists, and the
        // inner test stops two threads that both saw null from creating it twice.
        if( mDefaultBullet == null )
        {
          lock( mDefaultLock )
          {
            if( mDefaultBullet == null )
            {
              ListStyleInfo style = StyleUtility.CreateDefaultBulletListStyle();
              // Locked so that setters called on the shared default throw instead of changing it
              // for every user.
              style.Lock();
              System.Threading.Thread.MemoryBarrier();
              mDefaultBullet = style;
            }
          }
        }

        return mDefaultBullet;
      }
    }

    /// <summary>
    /// Gets the default list style for a numbering list.
    /// </summary>
    /// <value>
    /// An instance of the <see cref="ListStyleInfo"/> class that represents the default list style for a numbering list.
    /// </value>
    public static ListStyleInfo DefaultNumbering
    {
      get
      {
        if( mDefaultNumbering == null )
        {
          lock( mDefaultLock )
          {
            if( mDefaultNumbering == null )
            {
              ListStyleInfo style = StyleUtility.CreateDefaultNumberingListStyle();
              style.Lock();
              System.Threading.Thread.MemoryBarrier();
              mDefaultNumbering = style;
            }
          }
        }

        return mDefaultNumbering;
      }
    }

    /// <summary>
    /// Gets the default list style for a multilevel list.
    /// </summary>
    /// <value>
    /// An instance of the <see cref="ListStyleInfo"/> class that represents the default list style for a multilevel list.
    /// </value>
    public static ListStyleInfo DefaultMultilevel
    {
      get
      {
        if( mDefaultMultilevel == null )
        {
          lock( mDefaultLock )
          {
            if( mDefaultMultilevel == null )
            {
              ListStyleInfo style = StyleUtility.CreateDefaultMultilevelListStyle();
              style.Lock();
              System.Threading.Thread.MemoryBarrier();
              mDefaultMultilevel = style;
            }
          }
        }

        return mDefaultMultilevel;
      }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ListStyleInfo"/> class.
    /// </summary>
    public ListStyleInfo()
    {
      // The style itself stays unlocked; only its nine new levels are locked, so a level is
      // changed by replacing it through SetLevel.
      mLevels = new ListLevelInfo[MaxLevelCount];

      for( var i = 0; i < mLevels.Length; i++ )
      {
        mLevels[i] = new ListLevelInfo();
        mLevels[i].Lock();
      }
    }

    /// <summary>
    /// Gets whether this instance of the <see cref="ListStyleInfo"/> class has been locked.
    /// </summary>
    /// <value>
    /// <see langword="true"/> if this instance of the <see cref="ListStyleInfo"/> class has been locked;
    /// otherwise <see langword="false"/>.
    /// </value>
    public bool IsLocked
    {
      get
      {
        return mIsLocked;
      }
    }

    /// <summary>
    /// Gets value indicating whether the <see cref="IsSimpleList"/> property of this instance is assigned.
    /// </summary>
    /// <value>
    /// <see langword="true"/> if the <see cref="IsSimpleList"/> property of this instance is assigned;
    /// otherwise <see langword="false"/>.
    /// </value>
    /// <seealso cref="IsSimpleList"/>
    public bool HasIsSimpleList
    {
      get
      {
        return mIsSimpleList.HasValue;
      }
    }

    /// <summary>
    /// Gets or sets value indicating if when list levels only make use of the first level.
    /// </summary>
    /// <value>
    /// <see langword="true"/> if the instance uses the first level only; otherwise <see langword="false"/>.
    /// </value>
    public bool? IsSimpleList
    {
      get
      {
        return mIsSimpleList;
      }
      set
      {
        // Throws before any state changes when the style is locked.
        checkLocked();

        // Lifted nullable comparison: null against null counts as equal, and null against a value
        // counts as different. Example: null to true raises IsSimpleList and HasIsSimpleList; true
        // to false raises only IsSimpleList, because HasIsSimpleList stays true.
        if( value != mIsSimpleList )
          {
            var hadValue = HasIsSimpleList;

            mIsSimpleList = value;
            OnPropertyChanged( "IsSimpleList" );

            if( hadValue != HasIsSimpleList )
            {
              OnPropertyChanged( "HasIsSimpleList" );
            }
          }
      }
    }

    /// <summary>
    /// Gets a <see cref="ListLevelInfo"/> that describes one list level.
    /// </summary>
    /// <value>
    /// A <see cref="ListLevelInfo"/> that describes a list level.
    /// </value>
    public ListLevelInfo Level0
    {
      get
      {
        // Level0 through Level8 are thin wrappers over GetLevel and SetLevel with a fixed index,
        // and their names match the change notification that SetLevel raises.
        return GetLevel( 0 );
      }
      set
      {
        SetLevel( 0, value );
      }
    }

    /// <summary>
    /// Gets a <see cref="ListLevelInfo"/> that describes one list level.
    /// </summary>
    /// <value>
    /// A <see cref="ListLevelInfo"/> that describes a list level.
    /// </value>
    public ListLevelInfo Level1
    {
      get
      {
        return GetLevel( 1 );
      }
      set
      {
        SetLevel( 1, value );
      }
    }

    /// <summary>
    /// Gets a <see cref="ListLevelInfo"/> that describes one list level.
    /// </summary>
    /// <value>
    /// A <see cref="ListLevelInfo"/> that describes a list level.
    /// </value>
    public ListLevelInfo Level2
    {
      get
      {
        return GetLevel( 2 );
      }
      set
      {
        SetLevel( 2, value );
      }
    }

    /// <summary>
    /// Gets a <see cref="ListLevelInfo"/> that describes one list level.
    /// </summary>
    /// <value>
    /// A <see cref="ListLevelInfo"/> that describes a list level.
    /// </value>
    public ListLevelInfo Level3
    {
      get
      {
        return GetLevel( 3 );
      }
      set
      {
        SetLevel( 3, value );
      }
    }

    /// <summary>
    /// Gets a <see cref="ListLevelInfo"/> that describes one list level.
    /// </summary>
    /// <value>
    /// A <see cref="ListLevelInfo"/> that describes a list level.
    /// </value>
    public ListLevelInfo Level4
    {
      get
      {
        return GetLevel( 4 );
      }
      set
      {
        SetLevel( 4, value );
      }
    }

    /// <summary>
    /// Gets a <see cref="ListLevelInfo"/> that describes one list level.
    /// </summary>
    /// <value>
    /// A <see cref="ListLevelInfo"/> that describes a list level.
    /// </value>
    public ListLevelInfo Level5
    {
      get
      {
        return GetLevel( 5 );
      }
      set
      {
        SetLevel( 5, value );
      }
    }

    /// <summary>
    /// Gets a <see cref="ListLevelInfo"/> that describes one list level.
    /// </summary>
    /// <value>
    /// A <see cref="ListLevelInfo"/> that describes a list level.
    /// </value>
    public ListLevelInfo Level6
    {
      get
      {
        return GetLevel( 6 );
      }
      set
      {
        SetLevel( 6, value );
      }
    }

    /// <summary>
    /// Gets a <see cref="ListLevelInfo"/> that describes one list level.
    /// </summary>
    /// <value>
    /// A <see cref="ListLevelInfo"/> that describes a list level.
    /// </value>
    public ListLevelInfo Level7
    {
      get
      {
        return GetLevel( 7 );
      }
      set
      {
        SetLevel( 7, value );
      }
    }

    /// <summary>
    /// Gets a <see cref="ListLevelInfo"/> that describes one list level.
    /// </summary>
    /// <value>
    /// A <see cref="ListLevelInfo"/> that describes a list level.
    /// </value>
    public ListLevelInfo Level8
    {
      get
      {
        return GetLevel( 8 );
      }
      set
      {
        SetLevel( 8, value );
      }
    }

    /// <summary>
    /// Gets a <see cref="ListLevelInfo"/> that defines the attributes of a single list level.
    /// </summary>
    /// <param name="index">The zero-based index of the list level from which to retrieve the value of the
    /// <see cref="ListStyleInfo"/> property.</param>
    /// <returns>
    /// A <see cref="ListLevelInfo"/> instance from which to retrieve the settings used for a single list level.
    /// </returns>
    public ListLevelInfo GetLevel( int index )
    {
      // Returns the stored instance itself, not a copy; an index outside 0 to 8 throws
      // IndexOutOfRangeException from the array.
      return mLevels[index];
    }

    /// <summary>
    /// Sets the <see cref="ListLevelInfo"/> that defines the attributes of a single list level.
    /// </summary>
    /// <param name="index">The zero-based index of the list level to assign the specified <see cref="ListLevelInfo"/>
    /// instance to.</param>
    /// <param name="level">A <see cref="ListLevelInfo"/> instance that contains the settings used for a single list
    /// level.</param>
    /// <exception cref="System.ArgumentNullException">The <paramref name="level"/> argument must not be <see
    /// langword="null"/>.</exception>
    public void SetLevel( int index, ListLevelInfo level )
    {
      // The null check comes before checkLocked, so a null argument on a locked style raises
      // ArgumentNullException, not InvalidOperationException.
      if( level == null )
        throw new ArgumentNullException( "level" );

      checkLocked();

      // A matching level causes no replacement and no notification.
      if( !mLevels[index].Matches( level ) )
      {
        // The caller's instance is not stored; a locked clone is, so the caller keeps its own
        // object.
        var newLevel = level.Clone();
        newLevel.Lock();

        mLevels[index] = newLevel;
        // Builds names such as Level3, matching the Level0 to Level8 properties so bindings
        // refresh.
        OnPropertyChanged( "Level" + XmlConvert.ToString( index ) );
      }
    }

    /// <summary>
    /// Gets value indicating whether all attributes of this list style are set.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    internal bool HasAllAttributes
    {
      get
      {
        // An unset IsSimpleList alone makes the result false without looking at the levels.
        // Otherwise all nine levels must report all attributes, and the loop stops at the first
        // that does not.
        if( mIsSimpleList.HasValue )
        {
          var allAttributesSet = true;

          for( int i = 0; i < mLevels.Length; i++ )
          {
            if( !mLevels[i].HasAllAttributes )
            {
              allAttributesSet = false;
              break;
            }
          }

          return allAttributesSet;
        }
        else
        {
          return false;
        }
      }
    }

    /// <summary>
    /// Creates a new <see cref="ListStyleInfo"/> that is a copy of the current <see cref="ListStyleInfo"/>
    /// instance.
    /// </summary>
    /// <remarks>
    /// The new <see cref="ListStyleInfo"/> is a read/write <see cref="ListStyleInfo"/>.
    /// </remarks>
    /// <returns>
    /// The new copy of the <see cref="ListStyleInfo"/> instance.
    /// </returns>
    public ListStyleInfo Clone()
    {
      // The clone starts unlocked whatever the state of this instance, so the copy can be edited.
      var clone = new ListStyleInfo();
      clone.mIsSimpleList = mIsSimpleList;

      for( var i = 0; i < mLevels.Length; i++ )
      {
        // Each level is replaced by its own clone, so the two styles do not share level instances.
        clone.mLevels[i] = mLevels[i].Clone();
      }

      return clone;
    }

    /// <summary>
    /// Determines whether the specified ListStyleInfo instance is equal to the current Object.
    /// </summary>
    /// <param name="other">The ListStyleInfo instance to compare with the current ListStyleInfo.</param>
    /// <returns>
    /// <see langword="true"/> if the specified object is equal to the current object; otherwise, <see langword="false"/>.
    /// </returns>
    public bool Matches( ListStyleInfo other )
    {
      if( other == null )
        return false;

      // Nullable Equals: two unset flags match, but an unset flag and a set flag do not.
      if( !mIsSimpleList.Equals( other.mIsSimpleList ) )
        return false;

      // For a simple list only level 0 is compared. Example: two styles with IsSimpleList true
      // that differ only in Level3 still match; with the flag false or null, the same pair does
      // not match.
      if( mIsSimpleList.HasValue && mIsSimpleList.Value )
      {
        if( !mLevels[0].Matches( other.mLevels[0] ) )
          return false;
      }
      else
      {
        for( var i = 0; i < mLevels.Length; i++ )
        {
          if( !mLevels[i].Matches( other.mLevels[i] ) )
            return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Adds all attributes of the specified <see cref="ListStyleInfo"/> that are not set on the current
    /// <see cref="ListStyleInfo"/> instance.
    /// </summary>
    /// <param name="fromStyle">A <see cref="ListStyleInfo"/> instance that provides the attributes to be added to 
    /// the current <see cref="ListStyleInfo"/> instance.</param>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    internal void AddAttributes( ListStyleInfo fromStyle )
    {
      // Throws for a locked style, so nothing can be merged into the shared defaults.
      checkLocked();

      // Keeps its own flag when set and takes fromStyle's otherwise, which may itself be null.
      mIsSimpleList = mIsSimpleList.HasValue ? mIsSimpleList.GetValueOrDefault() : fromStyle.mIsSimpleList;

      for( var i = 0; i < mLevels.Length; i++ )
      {
        // Each level is cloned, merged with fromStyle's level at the same index, locked and
        // swapped in. No PropertyChanged event is raised by this merge.
        var mergedLevel = mLevels[i].Clone();
        mergedLevel.AddAttributes( fromStyle.mLevels[i] );
        mergedLevel.Lock();

        mLevels[i] = mergedLevel;
      }
    }

    /// <summary>
    /// Gets a <see cref="ListStyleInfo"/> struct representing the current <see cref="ListStyleInfo"/> instance if
    /// the current <see cref="ListStyleInfo"/> instance is compared to the supplied <see cref="ListStyleInfo"/>.
    /// </summary>
    /// <param name="otherStyle">A <see cref="ListStyleInfo"/> instance that is to be compared to the current
    /// <see cref="ListStyleInfo"/> instance.</param>
    /// <returns>
    /// A <see cref="ListStyleInfo"/> instance representing only properties that are different between the current
    /// <see cref="ListStyleInfo"/> instance and the supplied <see cref="ListStyleInfo"/> instance.
    /// </returns>
    /// <exception cref="System.ArgumentNullException">The <paramref name="otherStyle"/> argument must not be
    /// <see langword="null"/>.</exception>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    public ListStyleInfo GetDifferences( ListStyleInfo otherStyle )
    {
      if( otherStyle == null )
        throw new ArgumentNullException( "otherStyle" );

      // The result is a fresh unlocked style, and anything not copied into it stays unset.
      var difference = new ListStyleInfo();

      // The flag is kept only when this style has one and the other has none or a different one.
      // Example: true against null gives true, true against true gives null, and null against
      // false gives null.
      if( mIsSimpleList.HasValue )
      {
        if( !otherStyle.mIsSimpleList.HasValue || ( mIsSimpleList.Value != otherStyle.mIsSimpleList.Value ) )
        {
          difference.mIsSimpleList = mIsSimpleList;
        }
      }

      for( var i = 0; i < mLevels.Length; i++ )
      {
        // ListLevelInfo computes each level diff, which is locked before it is stored, so all nine
        // levels of the result are replaced.
        var levelDifference = mLevels[i].GetDifferences( otherStyle.mLevels[i] );
        levelDifference.Lock();

        difference.mLevels[i] = levelDifference;
      }

      return difference;
    }

    /// <summary>
    /// Locks the current list style.
    /// </summary>
    internal void Lock()
    {
      // A second call does nothing and raises no event.
      if( !IsLocked )
      {
        mIsLocked = true;

        for( var i = 0; i < mLevels.Length; i++ )
        {
          // Levels are locked as well, including clones that Clone stored without locking them.
          mLevels[i].Lock();
        }

        OnPropertyChanged( "IsLocked" );
      }
    }

    private void checkLocked()
    {
      if( mIsLocked )
      {
        throw new InvalidOperationException( Resources.InvalidOperationException_CannotModifyLockedStyle );
      }
    }

    #region IDnaSerializable Members

    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    void IDnaSerializable.Save( IDnaSerializationContext context )
    {
      // The flag is written only when set, so Load reads its absence back as null.
      if( HasIsSimpleList )
      {
        context.WriteData( "IsSimpleList", XmlConvert.ToString( IsSimpleList.Value ) );
      }

      var count = mLevels.Length;
      for( var i = 0; i < count; i++ )
      {
        // Items are written in index order under the names Level0 to Level8, and Load expects them
        // in that order.
        context.WriteItem( "Level" + XmlConvert.ToString( i ), mLevels[i] );
      }
    }

    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    void IDnaSerializable.Load( IDnaDeserializationContext context )
    {
      // Loading replaces all state, so it is refused on a locked style.
      checkLocked();

      if( context.HasData( "IsSimpleList" ) )
      {
        mIsSimpleList = XmlConvert.ToBoolean( context.ReadString( "IsSimpleList" ) );
      }
      else
      {
        mIsSimpleList = null;
      }

      var count = mLevels.Length;
      for( var i = 0; i < count; i++ )
      {
        var level = new ListLevelInfo();

        // Reads only when the next item carries the expected name; otherwise this index keeps a
        // newly constructed level.
        if( context.NextItem() == "Level" + XmlConvert.ToString( i ) )
        {
          context.ReadItem( level );
        }

        // Loaded levels are locked before they are stored, like all other levels.
        level.Lock();
        mLevels[i] = level;
      }

      // An empty property name tells listeners that all properties may have changed, since many
      // values were replaced without individual events.
      OnPropertyChanged( string.Empty );
    }

    #endregion

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged( string propertyName )
    {
      OnPropertyChanged( new PropertyChangedEventArgs( propertyName ) );
    }

    private void OnPropertyChanged( PropertyChangedEventArgs e )
    {
      // Copying the handler to a local means a subscriber removed on another thread between the
      // null test and the call cannot cause a NullReferenceException.
      var handler = PropertyChanged;
      if( handler != null )
        handler( this, e );
    }
  }
}
