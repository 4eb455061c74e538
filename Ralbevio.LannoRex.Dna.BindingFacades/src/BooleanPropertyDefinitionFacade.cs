/*
 * Wraps a BooleanPropertyDefinition for binding. Its type, value type and default are read-only
 * pass-throughs, and only Name can be changed. The base facade renames the definition through a
 * CustomPropertyDefinitionPropertyActions action, which it executes on the target project's
 * controller after CheckReadOnly and CheckCreatedAction; the direct subclass calls
 * SetPropertyDirect instead. CompareValues, SerializeValue and DeserializeValue forward to the
 * definition unchanged.
 */
using System;
using System.ComponentModel;
using Ralbevio.LannoRex.Dna;
using Ralbevio.LannoRex.Dna.Actions;

namespace Ralbevio.LannoRex.Dna
{
	public class BooleanPropertyDefinitionFacade : BindingFacade<BooleanPropertyDefinition>
	{
		public BooleanPropertyDefinitionFacade(BooleanPropertyDefinition target) : base(target)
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
		/// The arguments are forwarded in the order they are given, value2 first, so the result is
		/// whatever the definition returns for that order.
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
	public sealed class BooleanPropertyDefinitionDirectFacade : BooleanPropertyDefinitionFacade
	{
		public BooleanPropertyDefinitionDirectFacade(BooleanPropertyDefinition target) : base(target)
		{
		}
		public override bool IsDirectFacade
		{
			get
			{
				return true;
			}
		}
		/// <summary>
		/// Name is the only override because it is the sole writable property. The getter reads
		/// through base, so reads match those of the action-based facade.
		/// </summary>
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
