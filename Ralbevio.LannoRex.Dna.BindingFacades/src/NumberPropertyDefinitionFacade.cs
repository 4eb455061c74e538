/*
 * Wraps a NumberPropertyDefinition, exposing its optional lower and upper bounds and its name for
 * editing, and its type and default for reading. Each bound has a flag and a value held as
 * separate properties. Each base-facade setter creates and executes its own
 * CustomPropertyDefinitionPropertyActions action on the target project's controller after
 * CheckReadOnly and CheckCreatedAction. The direct subclass writes the same five properties with
 * SetPropertyDirect, and value comparison and string conversion forward to the definition.
 */
using System;
using System.ComponentModel;
using Ralbevio.LannoRex.Dna;
using Ralbevio.LannoRex.Dna.Actions;

namespace Ralbevio.LannoRex.Dna
{
	public class NumberPropertyDefinitionFacade : BindingFacade<NumberPropertyDefinition>
	{
		public NumberPropertyDefinitionFacade(NumberPropertyDefinition target) : base(target)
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
		public virtual CustomPropertyType PropertyType
		{
			get
			{
				return TargetItem.PropertyType;
			}
		}
		public virtual Type PropertyValueType
		{
			get
			{
				return TargetItem.PropertyValueType;
			}
		}
		public virtual Object DefaultValue
		{
			get
			{
				return TargetItem.DefaultValue;
			}
		}
		/// <summary>
		/// Setting a bound takes two independent writes. For example, enabling a minimum of 5 means
		/// setting HasMinValue to true and MinValue to 5, which executes two separate actions in
		/// the order the caller assigns them.
		/// </summary>
		public virtual bool HasMinValue
		{
			get
			{
				return TargetItem.HasMinValue;
			}
			set
			{
				CheckReadOnly();
				var action = CustomPropertyDefinitionPropertyActions.NumberHasMinValue(TargetItem, value);
				CheckCreatedAction(action);
				ActionController.GetProjectController(TargetItem.Project).Execute(action);
			}
		}
		public virtual bool HasMaxValue
		{
			get
			{
				return TargetItem.HasMaxValue;
			}
			set
			{
				CheckReadOnly();
				var action = CustomPropertyDefinitionPropertyActions.NumberHasMaxValue(TargetItem, value);
				CheckCreatedAction(action);
				ActionController.GetProjectController(TargetItem.Project).Execute(action);
			}
		}
		/// <summary>
		/// The double is passed on unchanged; the facade itself neither compares it with MaxValue
		/// nor checks HasMinValue.
		/// </summary>
		public virtual double MinValue
		{
			get
			{
				return TargetItem.MinValue;
			}
			set
			{
				CheckReadOnly();
				var action = CustomPropertyDefinitionPropertyActions.NumberMinValue(TargetItem, value);
				CheckCreatedAction(action);
				ActionController.GetProjectController(TargetItem.Project).Execute(action);
			}
		}
		public virtual double MaxValue
		{
			get
			{
				return TargetItem.MaxValue;
			}
			set
			{
				CheckReadOnly();
				var action = CustomPropertyDefinitionPropertyActions.NumberMaxValue(TargetItem, value);
				CheckCreatedAction(action);
				ActionController.GetProjectController(TargetItem.Project).Execute(action);
			}
		}
		public virtual string Name
		{
			get
			{
				return TargetItem.Name;
			}
			set
			{
				CheckReadOnly();
				var action = CustomPropertyDefinitionPropertyActions.Name(TargetItem, value);
				CheckCreatedAction(action);
				ActionController.GetProjectController(TargetItem.Project).Execute(action);
			}
		}
		#endregion
		#region ---- Events - Wrapped ----
		#endregion
		#region ---- Methods - Wrapped ----
		public override String ToString()
		{
			return TargetItem.ToString();
		}
		/// <summary>
		/// The argument order is kept exactly as given, value2 first.
		/// </summary>
		public int CompareValues(Object value2, Object value)
		{
			return TargetItem.CompareValues(value2, value);
		}
		public String SerializeValue(Object value)
		{
			return TargetItem.SerializeValue(value);
		}
		public Object DeserializeValue(string value)
		{
			return TargetItem.DeserializeValue(value);
		}
		#endregion
	}
	/// <summary>
	/// Reads stay on the base getters, so both facade kinds report the same values. Only the five
	/// setters differ, and each still calls CheckReadOnly first.
	/// </summary>
	public sealed class NumberPropertyDefinitionDirectFacade : NumberPropertyDefinitionFacade
	{
		public NumberPropertyDefinitionDirectFacade(NumberPropertyDefinition target) : base(target)
		{
		}
		public override bool IsDirectFacade
		{
			get
			{
				return true;
			}
		}
		public sealed override bool HasMinValue
		{
			get
			{
				return base.HasMinValue;
			}
			set
			{
				CheckReadOnly();
				SetPropertyDirect("HasMinValue", value);
			}
		}
		public sealed override bool HasMaxValue
		{
			get
			{
				return base.HasMaxValue;
			}
			set
			{
				CheckReadOnly();
				SetPropertyDirect("HasMaxValue", value);
			}
		}
		public sealed override double MinValue
		{
			get
			{
				return base.MinValue;
			}
			set
			{
				CheckReadOnly();
				SetPropertyDirect("MinValue", value);
			}
		}
		public sealed override double MaxValue
		{
			get
			{
				return base.MaxValue;
			}
			set
			{
				CheckReadOnly();
				SetPropertyDirect("MaxValue", value);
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
	}
}
