/*
 * Marks a project item class as proxied through facades and can name the indirect and direct
 * facade types to use. The two-type constructor requires both types and always sets HasFacade,
 * while the bool constructor leaves both types null. Equality and the hash code depend on
 * HasFacade alone, so IsDefaultAttribute is true exactly when HasFacade is false, whatever types
 * are set.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Ralbevio.LannoRex.Dna
{
	/// <summary>
	/// An attribute that defines the facades to use when proxifying a project item.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
	public sealed class BindingFacadeAttribute : Attribute
	{

		[SuppressMessage("Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes")]
		public static readonly BindingFacadeAttribute Default = new BindingFacadeAttribute(false);

		private readonly bool mHasFacade;
		private readonly Type mIndirectFacadeType;
		private readonly Type mDirectFacadeType;
		
		/// <summary>
		/// Copies the false flag from Default, so an attribute written without arguments means the
		/// class has no facade.
		/// </summary>
		public BindingFacadeAttribute()
		{
			this.mHasFacade = BindingFacadeAttribute.Default.mHasFacade;
		}
		
		public BindingFacadeAttribute(bool hasFacade)
		{
			mHasFacade = hasFacade;
		}
		
		public BindingFacadeAttribute(Type indirectFacadeType, Type directFacadeType)
		{
			if(indirectFacadeType == null)
			{
				throw new ArgumentNullException("indirectFacadeType");
			}
			if(directFacadeType == null)
			{
				throw new ArgumentNullException("directFacadeType");
			}
			mIndirectFacadeType = indirectFacadeType;
			mDirectFacadeType = directFacadeType;
			mHasFacade = true;
		}
		
		public bool HasFacade
		{
			get
			{
				return this.mHasFacade;
			}
		}
		
		public Type IndirectFacadeType
		{
			get
			{
				return mIndirectFacadeType;
			}
		}

		public Type DirectFacadeType
		{
			get
			{
				return mDirectFacadeType;
			}
		}
		
		public override bool IsDefaultAttribute()
		{
			return this.Equals(BindingFacadeAttribute.Default);
		}
		
		public override bool Equals(object obj)
		{
			BindingFacadeAttribute attr = obj as BindingFacadeAttribute;
			if(attr == null)
			{
				return false;
			}
			return attr.mHasFacade == this.mHasFacade;
		}
		
		public override int GetHashCode()
		{
			return this.mHasFacade.GetHashCode();
		}
	}
}
