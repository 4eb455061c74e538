/*
 * A base class for objects that create workspace panes and decide whether an existing pane is the
 * one they would create. Each public method checks its arguments and then delegates to a protected
 * Core method that a subclass supplies. CreatePane also tags the pane with its creator and
 * context, which later lets MatchesPaneType and Matches compare creators through pane.Creator. By
 * default, two creators share a pane type when their runtime types are equal, and they match fully
 * when every public non-indexed property is equal as well.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI
{
	public abstract class ContentPaneCreator
	{
		#region Constructors/Destructor
		protected ContentPaneCreator()
		{
		}
		#endregion

		#region CreatePane
		protected abstract ContentPane CreatePaneCore(ApplicationContext context);

		public ContentPane CreatePane(ApplicationContext context)
		{
			if (context == null) throw new ArgumentNullException("context");

			// A subclass that returns null is treated as an error rather than passed on.
			ContentPane pane = CreatePaneCore(context);
			if (pane == null)
			{
				throw new InvalidOperationException(Resources.InvalidOperationException_NoPaneCreatedByCreator);
			}

			// Recording the creator is what lets Matches(ContentPane) and
			// MatchesPaneType(ContentPane) find it again later.
			pane.SetCreator(this);
			ContentPane.SetContext(pane, context);

			return pane;
		}
		#endregion

		#region InitializeNewPane
		protected abstract void InitializeNewPaneCore(ApplicationContext context, ContentPane pane);

		public void InitializeNewPane(ApplicationContext context, ContentPane pane)
		{
			if (context == null) throw new ArgumentNullException("context");
			if (pane == null) throw new ArgumentNullException("pane");

			InitializeNewPaneCore(context, pane);
		}
		#endregion

		#region InitializeMatchingPane
		public void InitializeMatchingPane(ApplicationContext context, ContentPane pane)
		{
			if (context == null) throw new ArgumentNullException("context");
			if (pane == null) throw new ArgumentNullException("pane");
			
			InitializeMatchingPaneCore(context, pane);
		}

		/// <summary>
		/// Does nothing by default; a subclass overrides it to update a pane that already matches.
		/// </summary>
		protected virtual void InitializeMatchingPaneCore(ApplicationContext context, ContentPane pane)
		{}
		#endregion

		#region IsValid
		public bool IsValid(ApplicationContext context)
		{
			if (context == null) throw new ArgumentNullException("context");

			return IsValidCore(context);
		}

		protected abstract bool IsValidCore(ApplicationContext context);
		#endregion

		#region MatchesPane
		public bool MatchesPaneType(ContentPane pane)
		{
			if (pane == null) return false;
			return MatchesPaneType(pane.Creator);
		}

		public bool MatchesPaneType(ContentPaneCreator other)
		{
			if (other == null) return false;
			// The same instance always matches, without consulting the subclass.
			if (Object.ReferenceEquals(other, this)) return true;
			
			return MatchesPaneTypeCore(other);
		}
		#endregion

		#region Matches
		public bool Matches(ContentPane pane)
		{
			if (pane == null) return false;
			return Matches(pane.Creator);
		}

		public bool Matches(ContentPaneCreator other)
		{
			if (other == null)
			{
				return false;
			}

			if (Object.ReferenceEquals(other, this))
			{
				return true;
			}

			// The type check runs first, so MatchesCore only ever sees creators of a compatible
			// pane type.
			if (!MatchesPaneType(other))
			{
				return false;
			}

			return MatchesCore(other);
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		protected virtual bool MatchesPaneTypeCore(ContentPaneCreator other)
		{
			return GetType() == other.GetType();
		}

		/// <summary>
		/// Compares every public instance property that has no index parameters, using
		/// EqualityComparer&lt;T&gt;.Default for the property's type, so overridden Equals methods
		/// are honoured. The properties are taken from this object's type and also read from other,
		/// which relies on other being of that type, as the default MatchesPaneTypeCore requires.
		/// For example, two creators of the same class whose only property holds equal values
		/// match, while any differing property returns false at once.
		/// </summary>
		protected virtual bool MatchesCore(ContentPaneCreator other)
		{
			foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (property.GetIndexParameters().Length == 0)
				{
					object value = property.GetValue(this, null);
					object otherValue = property.GetValue(other, null);

					Type comparerType = typeof(EqualityComparer<>).MakeGenericType(property.PropertyType);
					PropertyInfo comparerProperty = comparerType.GetProperty("Default", BindingFlags.Static | BindingFlags.Public);
					if (comparerProperty != null)
					{
						object comparer = comparerProperty.GetValue(null, null);
						if (comparer != null)
						{
							MethodInfo comparerEqualsMethod = comparerType.GetMethod("Equals", BindingFlags.Instance | BindingFlags.Public, null, new Type[] { property.PropertyType, property.PropertyType }, null);
							if (comparerEqualsMethod != null)
							{
								if ((bool)comparerEqualsMethod.Invoke(comparer, new object[] { value, otherValue }) == false)
								{
									return false;
								}
							}
						}
					}
				}
			}

			return true;
		}
		#endregion
	}
}
