/*
 * Wraps a Requirement for binding, exposing its text, type, ranking fields, category and
 * definition flag for editing, and its rank, status and dates for reading. In the base facade
 * every setter runs CheckReadOnly, builds the matching RequirementPropertyActions action,
 * validates it with CheckCreatedAction and executes it on the controller for TargetItem.Project.
 * The facade also relays the target's CustomPropertyChanged event through a static key registered
 * in RegisterEvents. The direct subclass writes through SetPropertyDirect by property name, except
 * for Category, which it refuses.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using Ralbevio.LannoRex.Dna;
using Ralbevio.LannoRex.Dna.Actions;

namespace Ralbevio.LannoRex.Dna
{
	public class RequirementFacade : BindingFacade<Requirement>
	{
		public RequirementFacade(Requirement target) : base(target)
		{
		}
		public override bool IsDirectFacade
		{
			get
			{
				return false;
			}
		}
		#region ---- Properties - Wrapped ----
		public virtual string Name
		{
			get
			{
				return TargetItem.Name;
			}
			set
			{
				CheckReadOnly();
				var action = RequirementPropertyActions.Name(TargetItem, value);
				CheckCreatedAction(action);
				// One assignment executes one action, so setting Priority, Effort and Risk
				// together produces three separate executions.
				ActionController.GetProjectController(TargetItem.Project).Execute(action);
			}
		}
		public virtual string Description
		{
			get
			{
				return TargetItem.Description;
			}
			set
			{
				CheckReadOnly();
				var action = RequirementPropertyActions.Description(TargetItem, value);
				CheckCreatedAction(action);
				ActionController.GetProjectController(TargetItem.Project).Execute(action);
			}
		}
		/// <summary>
		/// The facade property is named RequirementType, but the factory it calls is
		/// RequirementPropertyActions.Type, so the two names differ.
		/// </summary>
		public virtual RequirementType RequirementType
		{
			get
			{
				return TargetItem.RequirementType;
			}
			set
			{
				CheckReadOnly();
				var action = RequirementPropertyActions.Type(TargetItem, value);
				CheckCreatedAction(action);
				ActionController.GetProjectController(TargetItem.Project).Execute(action);
			}
		}
		public virtual RequirementRank Priority
		{
			get
			{
				return TargetItem.Priority;
			}
			set
			{
				CheckReadOnly();
				var action = RequirementPropertyActions.Priority(TargetItem, value);
				CheckCreatedAction(action);
				ActionController.GetProjectController(TargetItem.Project).Execute(action);
			}
		}
		public virtual RequirementRank Effort
		{
			get
			{
				return TargetItem.Effort;
			}
			set
			{
				CheckReadOnly();
				var action = RequirementPropertyActions.Effort(TargetItem, value);
				CheckCreatedAction(action);
				ActionController.GetProjectController(TargetItem.Project).Execute(action);
			}
		}
		public virtual RequirementRank Risk
		{
			get
			{
				return TargetItem.Risk;
			}
			set
			{
				CheckReadOnly();
				var action = RequirementPropertyActions.Risk(TargetItem, value);
				CheckCreatedAction(action);
				ActionController.GetProjectController(TargetItem.Project).Execute(action);
			}
		}
		/// <summary>
		/// Rank, Status and both dates are get-only on the facade, so bindings cannot write them
		/// through this class.
		/// </summary>
		public virtual double Rank
		{
			get
			{
				return TargetItem.Rank;
			}
		}
		public virtual DateTimeOffset DateCreated
		{
			get
			{
				return TargetItem.DateCreated;
			}
		}
		public virtual DateTimeOffset DateLastModified
		{
			get
			{
				return TargetItem.DateLastModified;
			}
		}
		public virtual bool IsDefined
		{
			get
			{
				return TargetItem.IsDefined;
			}
			set
			{
				CheckReadOnly();
				var action = RequirementPropertyActions.IsDefined(TargetItem, value);
				CheckCreatedAction(action);
				ActionController.GetProjectController(TargetItem.Project).Execute(action);
			}
		}
		public virtual Category Category
		{
			get
			{
				return TargetItem.Category;
			}
			set
			{
				CheckReadOnly();
				var action = RequirementPropertyActions.Category(TargetItem, value);
				CheckCreatedAction(action);
				ActionController.GetProjectController(TargetItem.Project).Execute(action);
			}
		}
		public virtual RequirementStatus Status
		{
			get
			{
				return TargetItem.Status;
			}
		}
		#endregion
		#region ---- Events - Wrapped ----
		/// <summary>
		/// Handlers are stored under the CustomPropertyChangedEvent key rather than in a delegate
		/// field, which pairs each add and remove with the key registered in RegisterEvents.
		/// </summary>
		public event EventHandler<CustomPropertyChangedEventArgs> CustomPropertyChanged
		{
			add
			{
				AddEventHandler(CustomPropertyChangedEvent, value);
			}
			remove
			{
				RemoveEventHandler(CustomPropertyChangedEvent, value);
			}
		}
		/// <summary>
		/// The field is static, so all instances share one key object; its identity links the event
		/// accessors to the registration.
		/// </summary>
		private static readonly object CustomPropertyChangedEvent = new object();
		protected override void RegisterEvents()
		{
			// The event is found by this name string, which must match the event declared above.
			// Renaming the event without changing the string leaves the lookup pointing at the old
			// name.
			RegisterEvent(GetEventInfo("CustomPropertyChanged"), CustomPropertyChangedEvent);
		}
		#endregion
		#region ---- Methods - Wrapped ----
		public override String ToString()
		{
			return TargetItem.ToString();
		}
		/// <summary>
		/// The facade passes the requirement's array through without copying or reordering it.
		/// </summary>
		public Category[] GetCategoryChain()
		{
			return TargetItem.GetCategoryChain();
		}
		/// <summary>
		/// HasCustomProperty and GetCustomProperty both forward the definition unchanged, so a null
		/// definition behaves exactly as it does on the requirement.
		/// </summary>
		public bool HasCustomProperty(CustomPropertyDefinition propertyDefinition)
		{
			return TargetItem.HasCustomProperty(propertyDefinition);
		}
		public Object GetCustomProperty(CustomPropertyDefinition propertyDefinition)
		{
			return TargetItem.GetCustomProperty(propertyDefinition);
		}
		#endregion
	}
	/// <summary>
	/// Overrides every writable property. All of them except Category pair CheckReadOnly with
	/// SetPropertyDirect, using the property's name as a string.
	/// </summary>
	public sealed class RequirementDirectFacade : RequirementFacade
	{
		public RequirementDirectFacade(Requirement target) : base(target)
		{
		}
		public override bool IsDirectFacade
		{
			get
			{
				return true;
			}
		}
		public sealed override string Name
		{
			get
			{
				return base.Name;
			}
			set
			{
				CheckReadOnly();
				SetPropertyDirect("Name", value);
			}
		}
		public sealed override string Description
		{
			get
			{
				return base.Description;
			}
			set
			{
				CheckReadOnly();
				SetPropertyDirect("Description", value);
			}
		}
		public sealed override RequirementType RequirementType
		{
			get
			{
				return base.RequirementType;
			}
			set
			{
				CheckReadOnly();
				SetPropertyDirect("RequirementType", value);
			}
		}
		public sealed override RequirementRank Priority
		{
			get
			{
				return base.Priority;
			}
			set
			{
				CheckReadOnly();
				SetPropertyDirect("Priority", value);
			}
		}
		public sealed override RequirementRank Effort
		{
			get
			{
				return base.Effort;
			}
			set
			{
				CheckReadOnly();
				SetPropertyDirect("Effort", value);
			}
		}
		public sealed override RequirementRank Risk
		{
			get
			{
				return base.Risk;
			}
			set
			{
				CheckReadOnly();
				SetPropertyDirect("Risk", value);
			}
		}
		public sealed override bool IsDefined
		{
			get
			{
				return base.IsDefined;
			}
			set
			{
				CheckReadOnly();
				SetPropertyDirect("IsDefined", value);
			}
		}
		public sealed override Category Category
		{
			get
			{
				return base.Category;
			}
			set
			{
				// Any assignment throws NotSupportedException, whatever the value and without a
				// read-only check, so a direct requirement facade cannot change its category.
				throw new NotSupportedException();
			}
		}
	}
}
