/*
 * Wraps a single project item for WPF data binding. The constructor subscribes to the item's
 * PropertyChanged through the weak PropertyChangedEventManager, and every change is re-raised
 * unchanged from the facade, so bindings on the facade refresh without the item keeping the facade
 * alive. Other item events are routed through TargetEventManager, one weak manager per event id,
 * into a table of delegates per id that subclasses fill with AddEventHandler. That table and the
 * item event subscriptions are created together on the first AddEventHandler call. Subclasses may
 * also set properties directly through setter delegates handed in by
 * PopulateDirectPropertySetters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Diagnostics;
using System.Windows;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna
{
    /// <summary>
    /// Provides properties and methods for implementing functionality to
    /// adapt the Dna domain model for data binding in the user interface.
    /// </summary>
    /// <typeparam name="T">
    /// Type of the target knowledge element being adapted.
    /// </typeparam>
    /// <remarks>
    /// <para>
    /// The binding facade encapsulates actions needed to make properties bindable and provides
    /// mechanisms to route property changes from the target element to the binding engine,
    /// and to route changes in properties marked as bound to the target.
    /// </para>
    /// </remarks>
    [DebuggerDisplay("~{IdPair}")]
    public abstract class BindingFacade<T> : INotifyPropertyChanged where T : ProjectItem
    {
        #region Private Members

        private T mTargetItem;
        /// <summary>
        /// Kept in a field because the weak event manager holds its listeners only weakly, so
        /// without this reference the listener could be collected and stop forwarding changes.
        /// </summary>
        private PropertyChangedListener mPropertyChangedListener;
        /// <summary>
        /// Null until PopulateDirectPropertySetters runs; SetPropertyDirect throws while it is
        /// null.
        /// </summary>
        private Dictionary<string, Delegate> mDirectPropertyBinders;
        /// <summary>
        /// Created lazily by ensureEvents together with mEventListener. It is keyed by event id,
        /// and each value is the combined delegate of every handler added for that id.
        /// </summary>
        private Dictionary<object, Delegate> mEvents;
        private TargetEventListener mEventListener;
        private bool mIsReadOnly;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BindingFacade&lt;T&gt;"/> class for the 
        /// specified source object.
        /// </summary>
        /// <param name="targetItem">Target model item.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="targetItem"/> is a null reference (<i>Nothing</i> in Visual Basic).
        /// </exception>
        protected BindingFacade(T targetItem)
        {
            if (targetItem == null)
                throw new ArgumentNullException("targetItem");

            mTargetItem = targetItem;
            mPropertyChangedListener = new PropertyChangedListener(this);
            // String.Empty subscribes to changes of every property of the item, not just one named
            // property.
            PropertyChangedEventManager.AddListener(targetItem, mPropertyChangedListener, String.Empty);
        }

        #endregion

        #region Private Nested Classes

        /// <summary>
        /// Encapsulates logic to listen to events on the target <see cref="BindingFacade&lt;T&gt;"/> implementor.
        /// </summary>
        private class PropertyChangedListener : IWeakEventListener
        {
            private BindingFacade<T> mOwner;
            public PropertyChangedListener(BindingFacade<T> owner)
            {
                mOwner = owner;
            }

            public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
            {
                // Every PropertyChanged delivery returns true, but only changes whose sender is
                // this facade's own item are forwarded.
                if (managerType == typeof(PropertyChangedEventManager))
                {
                    if (sender == mOwner.mTargetItem)
                    {
                        PropertyChangedEventArgs args = e as PropertyChangedEventArgs;
                        if (args != null)
                        {
                            mOwner.handlePropertyChanged(args.PropertyName);
                        }
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }


        /// <summary>
        /// Encapsulates logic to listen to events on the target <see cref="BindingFacade&lt;T&gt;"/> implementor.
        /// </summary>
        private class TargetEventListener : IWeakEventListener
        {
            private BindingFacade<T> mOwner;
            public TargetEventListener(BindingFacade<T> owner)
            {
                mOwner = owner;
            }

            public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
            {
                if (managerType == typeof(TargetEventManager))
                {
                    // The cast holds because this manager type delivers only through
                    // TargetEventManager.OnEvent, which always wraps the original arguments in
                    // TargetEventArgs.
                    TargetEventArgs args = (TargetEventArgs)e;
                    mOwner.handleTargetEvent(args.EventId, args.OriginalArgs);

                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Container for signaling events from providers.
        /// </summary>
        private class TargetEventArgs : EventArgs
        {
            public object EventId;
            public EventArgs OriginalArgs;

            public TargetEventArgs(EventArgs args, object eventId)
            {
                OriginalArgs = args;
                EventId = eventId;
            }
        }


        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the target model item to which this facade integrates.
        /// </summary>
        protected T TargetItem
        {
            get { return mTargetItem; }
        }

        /// <summary>
        /// Gets whether this facade may be modified. This property 
        /// corresponds to whether an instance of <see cref="Project"/>
        /// is being viewed or edited.
        /// </summary>
        public bool IsReadOnly
        {
            get { return mIsReadOnly; }
            // Only code in this assembly can switch the facade to read-only; after that,
            // CheckReadOnly throws.
            internal set { mIsReadOnly = value; }
        }

        /// <summary>
        /// Gets the project of the target model item.
        /// </summary>
        public Project Project
        {
            get { return mTargetItem.Project; }
        }

        /// <summary>
        /// Gets the ID of the target model item.
        /// </summary>
        public long Id
        {
            get { return mTargetItem.Id; }
        }

        /// <summary>
        /// Gets the ID type of the target model item.
        /// </summary>
        public string IdType
        {
            get { return mTargetItem.IdType; }
        }

        /// <summary>
        /// Gets the ID pair of the target model item.
        /// </summary>
        public IdPair IdPair
        {
            get { return mTargetItem.IdPair; }
        }

        /// <summary>
        /// Gets whether the direct property setters are available. This means the 
        /// binding lib for this type indicates it is safe to use direct property 
        /// setters.
        /// </summary>
        public abstract bool IsDirectFacade
        {
            get;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Sets the value of the specified property on the target item directly,
        /// rather than by applying an action.
        /// </summary>
        /// <typeparam name="TProperty">
        /// Type of the property being set.
        /// </typeparam>
        /// <param name="propertyName">
        /// Name of the property being set.
        /// </param>
        /// <param name="value">
        /// Value to set on the property.
        /// </param>
        protected void SetPropertyDirect<TProperty>(string propertyName, TProperty value)
        {
            if (mDirectPropertyBinders == null)
                throw new InvalidOperationException(Resources.InvalidOperationException_BindableCannotSetDirect);
            Delegate setterDelegate;
            if (!mDirectPropertyBinders.TryGetValue(propertyName, out setterDelegate))
                throw new InvalidOperationException(String.Format(
                    CultureInfo.CurrentCulture,
                    Resources.InvalidOperationException_BindableDirectSetterNotFound,
                    propertyName));

            // The stored delegate must convert to Action<T, TProperty>. For example, calling with
            // TProperty int for a property whose setter was stored as Action<T, string> throws
            // here rather than when the setter is invoked.
            Action<T, TProperty> setter = setterDelegate as Action<T, TProperty>;
            if (setter == null)
                throw new InvalidOperationException(String.Format(
                    CultureInfo.CurrentCulture,
                    Resources.InvalidOperationException_BindableDirectSetterInvalid,
                    propertyName));

            setter.Invoke(mTargetItem, value);
        }

        /// <summary>
        /// Checks that this facade can make changes to the target.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// <see cref="IsReadOnly"/> is <see langword="true"/>.
        /// </exception>
        protected void CheckReadOnly()
        {
            if (IsReadOnly)
                throw new InvalidOperationException(Resources.InvalidOperationException_BindablePropertyReadOnly);
        }

        /// <summary>
        /// Checks that a crated action was successfully created.
        /// </summary>
        /// <param name="action">
        /// Action to check.
        /// </param>
        protected void CheckCreatedAction(ISystemAction action)
        {
            if (action == null)
                throw new InvalidOperationException(Resources.InvalidOperationException_FailedToCreateSetterAction);
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Directs this instance to retrieve the lookup table containing
        /// key/value pairs of property names and their direct property setters.
        /// The names are the names of the properties on the target element
        /// that support getting and setting of their values directly (not through 
        /// an <see cref="ISystemAction"/> object).
        /// </summary>
        /// <param name="binderTable">
        /// Table containing <see cref="Action{T,TProperty}"/> entries keyed
        /// on the name of the property which is set using the callback.
        /// The names are the names of properties that have direct setters.
        /// </param>
        internal void PopulateDirectPropertySetters(Dictionary<string, Delegate> binderTable)
        {
            // The table is kept by reference, not copied, so later additions by the caller are
            // also seen by SetPropertyDirect.
            mDirectPropertyBinders = binderTable;
        }

        #endregion

        #region Model Events

        /// <summary>
        /// Registers a custom target element event.
        /// </summary>
        /// <param name="eventInfo">
        /// The metatdata for the custom target element event.
        /// </param>
        /// <param name="eventId">
        /// Id of the event.
        /// </param>
        protected void RegisterEvent(EventInfo eventInfo, object eventId)
        {
            if (eventInfo == null)
                throw new ArgumentNullException("eventInfo");
            if (eventId == null)
                throw new ArgumentNullException("eventId");

            // Uses mEventListener, which exists only after ensureEvents. RegisterEvents, where
            // this is meant to be called, runs only after that listener has been created.
            TargetEventManager.AddListener(mTargetItem, eventInfo, eventId, mEventListener);
        }

        /// <summary>
        /// Gets the metadata for a public instance event declared by the model
        /// element type or one of its base types below <see cref="ProjectItem"/>.
        /// </summary>
        /// <param name="eventName">
        /// The name of hte event to search for.
        /// </param>
        /// <returns>
        /// <see cref="EventInfo"/> instance if the event is accessible in 
        /// the model element, and <see langword="null"/> otherwise.
        /// </returns>
        protected EventInfo GetEventInfo(string eventName)
        {
            Type elementType = mTargetItem.GetType();
            // Each level of the type chain is searched with DeclaredOnly, from the item's runtime
            // type up to but not including ProjectItem, so events declared on ProjectItem or its
            // bases are never found.
            while (elementType != typeof(ProjectItem))
            {
                EventInfo result;
                    result = elementType.GetEvent(eventName,
                        BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (result != null)
                    return result;
                elementType = elementType.BaseType;
            }
            return null;
        }

        /// <summary>
        /// Provides a mechanism to add handlers to the binding facade's event.
        /// </summary>
        /// <param name="eventId">
        /// Id of the event.
        /// </param>
        /// <param name="handler">
        /// Handler for the event.
        /// </param>
        protected void AddEventHandler(object eventId, Delegate handler)
        {
            // The first handler added for any id creates the table and triggers RegisterEvents,
            // which subscribes to the item's events.
            ensureEvents();
            Delegate adder;
            if (!mEvents.TryGetValue(eventId, out adder))
                adder = handler;
            else
                adder = Delegate.Combine(adder, handler);
            mEvents[eventId] = adder;
        }

        /// <summary>
        /// Provides a mechanism to remove handlers from the binding facade's event.
        /// </summary>
        /// <param name="eventId">
        /// ID of the event.
        /// </param>
        /// <param name="handler">
        /// Delegate to remove.
        /// </param>
        protected void RemoveEventHandler(object eventId, Delegate handler)
        {
            if (mEvents != null)
            {
                Delegate remover;
                if (mEvents.TryGetValue(eventId, out remover))
                {
                    remover = Delegate.Remove(remover, handler);
                    // Delegate.Remove yields null once the last handler is gone, and the entry is
                    // then dropped rather than stored as null. Removing before any handler was
                    // added does nothing, because the table does not exist yet.
                    if (remover == null)
                        mEvents.Remove(eventId);
                    else
                        mEvents[eventId] = remover;
                }
            }
        }

        /// <summary>
        /// Directs the facade to construct the events dictionary.
        /// </summary>
        /// <remarks>
        /// Although this method is ridiculous, it is used to isolate the event mechanism
        /// and localize anything that might happen to it.
        /// </remarks>
        private void ensureEvents()
        {
            if (mEvents == null)
            {
                mEvents = new Dictionary<object, Delegate>();
                // The listener must exist before RegisterEvents runs, because RegisterEvent hands
                // it to TargetEventManager.
                mEventListener = new TargetEventListener(this);
                RegisterEvents();
            }
        }

        internal class TargetEventManager : WeakEventManager
        {
            /// <summary>
            /// Serves as the manager-type key, so that WeakEventManager's lookup by type yields one
            /// manager per event id instead of a single manager for every TargetEventManager.
            /// </summary>
            private class ManagerType : TypeDelegator
            {
                private object mEventId;

                public ManagerType(object eventId)
                    : base(typeof(TargetEventManager))
                {
                    mEventId = eventId;
                }

                public override int GetHashCode()
                {
                    return base.GetHashCode() ^ mEventId.GetHashCode();
                }

                public override bool Equals(object o)
                {
                    ManagerType other = o as ManagerType;
                    // Event ids are compared by reference, so two keys match only when they hold
                    // the very same id object. Boxed value-type ids created separately therefore
                    // count as different keys.
                    return other != null && other.mEventId == mEventId;
                }

                public override string ToString()
                {
                    return base.ToString() + ":" + mEventId.GetHashCode().ToString(CultureInfo.InvariantCulture);
                }
            }

            private object mEventId;
            private EventInfo mEventInfo;
            /// <summary>
            /// Found once by reflection. StartListening and StopListening wrap it in delegates of
            /// the item event's own handler type.
            /// </summary>
            private static MethodInfo OnEventMethod =
                typeof(TargetEventManager).GetMethod("OnEvent", BindingFlags.Public | BindingFlags.Instance);

            public static void AddListener(T source, EventInfo eventInfo, object eventId, IWeakEventListener listener)
            {
                // The EventInfo is used only when the manager for this id is first created. Later
                // calls with the same id reuse that manager and its original EventInfo.
                TargetEventManager currentManager = getCurrentManager(eventId, eventInfo);
                currentManager.ProtectedAddListener(source, listener);
            }

            public static void RemoveListener(T source, EventInfo eventInfo, object eventId, IWeakEventListener listener)
            {
                TargetEventManager currentManager = getCurrentManager(eventId, eventInfo);
                currentManager.ProtectedRemoveListener(source, listener);
            }


            private static TargetEventManager getCurrentManager(object eventId, EventInfo eventInfo)
            {
                Type managerType = new ManagerType(eventId);
                TargetEventManager result = WeakEventManager.GetCurrentManager(managerType) as TargetEventManager;
                if (result == null)
                {
                    result = new TargetEventManager(eventId, eventInfo);
                    WeakEventManager.SetCurrentManager(managerType, result);
                }
                return result;
            }

            private TargetEventManager(object eventId, EventInfo eventInfo)
            {
                mEventId = eventId;
                mEventInfo = eventInfo;
            }

            protected override void StartListening(object source)
            {
                // Called by the weak event manager when the first listener for a source is added.
                // CreateDelegate binds OnEvent to the event's handler type, which works when that
                // type takes a sender and an argument derived from EventArgs.
                mEventInfo.AddEventHandler(source, Delegate.CreateDelegate(mEventInfo.EventHandlerType, this, OnEventMethod));
            }

            protected override void StopListening(object source)
            {
                // A newly created delegate still removes the one added earlier, because delegates
                // with the same target and method compare equal.
                mEventInfo.RemoveEventHandler(source, Delegate.CreateDelegate(mEventInfo.EventHandlerType, this, OnEventMethod));
            }

            public void OnEvent(object sender, EventArgs e)
            {
                // Tags the original arguments with this manager's event id, so that
                // TargetEventListener can route them to the right handler list.
                DeliverEvent(sender, new TargetEventArgs(e, mEventId));
            }
        }

        #endregion



        #region INotifyPropertyChanged Members

        /// <summary>
        /// Event raised when the value of a property has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion 
        #region INotifyPropertyChanged helper methods

        /// <summary>
        /// Raise the <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="propertyName">
        /// The name of the property that has changed.
        /// </param>
        protected void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raise the <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="e">
        /// The <see cref="PropertyChangedEventArgs"/> instance encapsulating 
        /// information about the property that has changed.
        /// </param>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Copying the event to a local first means a handler removed on another thread between
            // the null check and the call cannot cause a null invocation.
            var handler = this.PropertyChanged;
            if (handler != null)
                handler(this, e);
        }

        #endregion

        #region Property Changed Support

        private void handlePropertyChanged(string propertyName)
        {
            // The item's property name is re-raised unchanged, so facade properties that should
            // refresh must use the same names as the item's properties.
            OnPropertyChanged(propertyName);
        }

        #endregion

        #region Event Support

        private void handleTargetEvent(object eventId, EventArgs e)
        {
            Delegate handlers;
            // mEvents is not null here, because the listener delivering this call is created
            // together with it. Handlers receive the facade, not the item, as sender, and
            // DynamicInvoke wraps any exception they throw in TargetInvocationException.
            if (mEvents.TryGetValue(eventId, out handlers))
            {
                handlers.DynamicInvoke(this, e);
            }
        }

        #endregion

        /// <summary>
        /// Subclasses override this to find item events with GetEventInfo and subscribe to them
        /// with RegisterEvent. It runs once, on the first AddEventHandler call.
        /// </summary>
        protected virtual void RegisterEvents()
        {
        }
    }
}
