/*
 * Lets the user edit one list level. It shows either the numbering options or the bullet options,
 * depending on the level's type. Setting Level runs OnLevelChanged, which updates two read-only
 * visibility properties that the view binds to. The control also owns three up-down editors and
 * disposes them in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI
{
    /// <summary>
    /// Represents a control for editing list levels.
    /// </summary>
    internal partial class ListSetupEditor : UserControl, IDisposable
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ListSetupEditor" /> object.
        /// </summary>
        public ListSetupEditor()
        {
            this.InitializeComponent();
            // Registers udNumberPosition with FocusHelper as the control's initial element.
            FocusHelper.SetInitialElement(this, udNumberPosition);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called when the level number changed.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        static void OnLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A value that is not a ListLevelInfo, including null, is handled like an empty level.
            ListLevelInfo info = e.NewValue as ListLevelInfo;
            if (info != null)
            {
                // Exactly one option group becomes visible for NumberList or BulletList levels; any
                // other type collapses both.
                d.SetValue(NumberVisibilityPropertyKey, info.Type == ListLevelType.NumberList ? Visibility.Visible : Visibility.Collapsed);
                d.SetValue(BulletVisibilityPropertyKey, info.Type == ListLevelType.BulletList ? Visibility.Visible : Visibility.Collapsed);
            }
            else
            {
                // With no level, both option groups are hidden.
                d.SetValue(NumberVisibilityPropertyKey, Visibility.Collapsed);
                d.SetValue(BulletVisibilityPropertyKey, Visibility.Collapsed);
            }
        }
        #endregion

        #region Dependency Properties

        /// <summary>
		/// LevelProperty dependency property.
		/// </summary>
		public static readonly DependencyProperty LevelProperty =
			DependencyProperty.Register("Level", typeof(ListLevelInfo), typeof(ListSetupEditor),
            new FrameworkPropertyMetadata(OnLevelChanged));
        /// <summary>
        /// Level dependency property.
        /// </summary>
        public static DependencyProperty LevelIndexProperty =
            DependencyProperty.Register("LevelIndex", typeof(int), typeof(ListSetupEditor),
            new FrameworkPropertyMetadata(-1));

        /// <summary>
        /// NumberVisibility read-only dependency property key.
        /// </summary>
        static DependencyPropertyKey NumberVisibilityPropertyKey =
            DependencyProperty.RegisterReadOnly("NumberVisibility", typeof(Visibility), typeof(ListSetupEditor),
            new FrameworkPropertyMetadata(Visibility.Collapsed));
        /// <summary>
        /// NumberVisibility dependency property.
        /// </summary>
        public static DependencyProperty NumberVisibilityProperty = NumberVisibilityPropertyKey.DependencyProperty;

        /// <summary>
        /// BulletVisibility read-only dependency property key.
        /// </summary>
        static DependencyPropertyKey BulletVisibilityPropertyKey =
            DependencyProperty.RegisterReadOnly("BulletVisibility", typeof(Visibility), typeof(ListSetupEditor),
            new FrameworkPropertyMetadata(Visibility.Collapsed));
        /// <summary>
        /// BulletVisibility dependency property.
        /// </summary>
        public static DependencyProperty BulletVisibilityProperty = BulletVisibilityPropertyKey.DependencyProperty;
        #endregion

        #region Properties

        /// <summary>
		/// Gets or sets value to the level number.
		/// </summary>
		public int LevelIndex
        {
            get { return (int)this.GetValue(LevelIndexProperty); }
            set { this.SetValue(LevelIndexProperty, value); }
        }

        /// <summary>
        /// Gets a value indicating the visibility of the numbering options.
        /// </summary>
        public Visibility NumberVisibility
        {
            get { return (Visibility)this.GetValue(NumberVisibilityProperty); }
            // The private setter goes through the key, because read-only properties cannot be set
            // through the public property.
            private set { this.SetValue(NumberVisibilityPropertyKey, value); }
        }

        /// <summary>
        /// Gets a value indicating the visibility of the bullete options.
        /// </summary>
        public Visibility BulletVisibility
        {
            get { return (Visibility)this.GetValue(BulletVisibilityProperty); }
            private set { this.SetValue(BulletVisibilityPropertyKey, value); }
        }

        /// <summary>
		/// Gets or sets the List level that is being edited.
		/// </summary>
		public ListLevelInfo Level
        {
            get { return (ListLevelInfo)this.GetValue(LevelProperty); }
            set { this.SetValue(LevelProperty, value); }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases all resources used by the object.
        /// </summary>
        public void Dispose()
        {
            // Only the managed path is used; the up-down editors are disposed once per call.
            Dispose(true);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the tool and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing"><b>true</b> to release both managed and unmanaged resources; <b>false</b> to release only unmanaged resources.</param>
        void Dispose(bool disposing)
        {
            // With disposing false nothing is released.
            if (disposing)
            {
                udNumberPosition.Dispose();
                udTextPosition.Dispose();
                udStartNumber.Dispose();
            }
        }
        #endregion
    }
}
