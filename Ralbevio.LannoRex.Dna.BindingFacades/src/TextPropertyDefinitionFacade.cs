/*
 * Wraps a TextPropertyDefinition, exposing its maximum length and name for editing, and its
 * property type, value type and default for reading. In the base facade both setters run
 * CheckReadOnly, create a CustomPropertyDefinitionPropertyActions action, check it and execute it
 * on the project controller; the direct subclass writes with SetPropertyDirect. Comparison and
 * serialization forward to the definition.
 */
using System;
using System.ComponentModel;
using Ralbevio.LannoRex.Dna;
using Ralbevio.LannoRex.Dna.Actions;

namespace Ralbevio.LannoRex.Dna
{
	public class TextPropertyDefinitionFacade : BindingFacade<TextPropertyDefinition>
	{
		public TextPropertyDefinitionFacade(TextPropertyDefinition target) : base(target)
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
		/// The int is passed through unchanged; the facade applies no range check, so zero or
		/// negative values reach the TextMaxLength action as given.
		/// </summary>
		public virtual int MaxLength
		{
			get
			{
				return TargetItem.MaxLength;
			}
			set
			{
				CheckReadOnly();
				var action = CustomPropertyDefinitionPropertyActions.TextMaxLength(TargetItem, value);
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
		/// The argument order is preserved, value2 first, as in the other property-definition
		/// facades.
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
	public sealed class TextPropertyDefinitionDirectFacade : TextPropertyDefinitionFacade
	{
		public TextPropertyDefinitionDirectFacade(TextPropertyDefinition target) : base(target)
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
		/// Reads go through base.MaxLength, so the value shown is the same whether writes use
		/// actions or SetPropertyDirect.
		/// </summary>
		public sealed override int MaxLength
		{
			get
			{
				return base.MaxLength;
			}
			set
			{
				CheckReadOnly();
				SetPropertyDirect("MaxLength", value);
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
