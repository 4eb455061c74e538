/*
 * Records, for each property, which kinds of outside access a proxy facade allows and, for
 * indirect access, which action carries the change. The constructor checks the action when the
 * attribute is built: a type that implements ISystemAction is kept as it is. Any other type must
 * supply a public static method, named by actionMethodName, that returns an ISystemAction and
 * takes two parameters, the first being a ProjectItem. The accepted type or method is kept in one
 * MemberInfo field, and the Action* properties split it again by its runtime kind. Equality
 * compares the access flags and the action member, so IsDefaultAttribute can recognize the None
 * default.
 */
using System;
using System.Reflection;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna
{
	/// <summary>
	/// An attribute that defines how outside access to an item's properties
	/// are handled through a dynamic proxy facade.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
	public sealed class FacadeAccessAttribute : Attribute
	{
		
		
		/// <summary>
		/// Shared default with FacadeAccess.None and no action member; the parameterless
		/// constructor copies its fields, and IsDefaultAttribute compares against it.
		/// </summary>
		[SuppressMessage("Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes")]
		public static readonly FacadeAccessAttribute Default = new FacadeAccessAttribute(FacadeAccess.None);

		private readonly FacadeAccess mAccess;
		/// <summary>
		/// Holds either the action Type or the resolved MethodInfo; it stays null unless the
		/// Indirect flag is set, even when an action type is passed.
		/// </summary>
		private readonly MemberInfo mActionMember;
		
		public FacadeAccessAttribute()
		{
			this.mAccess = FacadeAccessAttribute.Default.mAccess;
			this.mActionMember = FacadeAccessAttribute.Default.mActionMember;
		}

		public FacadeAccessAttribute(FacadeAccess access)
			: this(access, (Type)null)
		{
		}
		
		public FacadeAccessAttribute(FacadeAccess access, Type actionType)
			: this(access, actionType, (string)null)
		{
		}
		
		public FacadeAccessAttribute(FacadeAccess access, Type actionType, string actionMethodName)
		{
			if((access & FacadeAccess.Indirect) == FacadeAccess.Indirect)
			{
				mActionMember = actionType;
				if(actionType == null)
				{
					throw new ArgumentException(Resources.ArgumentException_IndirectFacadeAccessWithoutActionType, "access");
				}
				// A type that itself implements ISystemAction needs no method, so the method name
				// is ignored and the type is kept.
				if(!typeof(ISystemAction).IsAssignableFrom(actionType))
				{
					if(string.IsNullOrEmpty(actionMethodName))
					{
						throw new ArgumentException(Resources.ArgumentException_IndirectFacadeAccessWithoutActionMethod, "actionType");
					}
					MethodInfo actionMethod = actionType.GetMethod(actionMethodName, BindingFlags.Public | BindingFlags.Static);
					mActionMember = actionMethod;
					if(actionMethod == null)
					{
						throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Resources.ArgumentException_IndirectFacadeAccessActionMethodNotFound, actionMethodName, actionType.FullName), "actionMethodName");
					}
					if(!typeof(ISystemAction).IsAssignableFrom(actionMethod.ReturnType))
					{
						throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Resources.ArgumentException_IndirectFacadeAccessInvalidMethodReturnType, actionMethod.Name, actionType.FullName), "actionMethodName");
					}
					ParameterInfo[] actionMethodParameters = actionMethod.GetParameters();
					// The first parameter must be ProjectItem or a type derived from it; the
					// second parameter's type is not checked, only that there are exactly two.
					if(actionMethodParameters == null || actionMethodParameters.Length != 2 || !typeof(ProjectItem).IsAssignableFrom(actionMethodParameters[0].ParameterType))
					{
						throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Resources.ArgumentException_IndirectFacadeAccessInvalidActiomMethodSignature, actionMethod.Name, actionType.FullName), "actionMethodName");
					}
				}
			}
			this.mAccess = access;
		}

		public FacadeAccess Access
		{
			get
			{
				return this.mAccess;
			}
		}

		public bool AllowDirectAccess
		{
			get
			{
				return (this.mAccess & FacadeAccess.Direct) == FacadeAccess.Direct;
			}
		}

		public bool AllowIndirectAccess
		{
			get
			{
				return (this.mAccess & FacadeAccess.Indirect) == FacadeAccess.Indirect;
			}
		}

		/// <summary>
		/// True only when a method was resolved; a stored Type is a MemberInfo but not a
		/// MethodInfo, so it reads false.
		/// </summary>
		public bool UsesActionMethod
		{
			get
			{
				return mActionMember is MethodInfo;
			}
		}

		public Type ActionType
		{
			get
			{
				// Returns the stored Type, or null when nothing was stored, as with Direct-only or
				// None access.
				if(!this.UsesActionMethod)
				{
					return (Type)this.mActionMember;
				}

				return null;				
			}
		}

		public MethodInfo ActionMethod
		{
			get
			{
				if(this.UsesActionMethod)
				{
					return (MethodInfo)this.mActionMember;
				}

				return null;				
			}
		}

		public override bool IsDefaultAttribute()
		{
			return this.Equals(FacadeAccessAttribute.Default);
		}

		/// <summary>
		/// Method members are compared by MethodHandle and type members by Type equality, and a
		/// method never matches a type.
		/// </summary>
		public override bool Equals(object obj)
		{
			FacadeAccessAttribute attribute = obj as FacadeAccessAttribute;
			if(attribute == null)
			{
				return false;
			}
			if(this.mAccess != attribute.mAccess)
			{
				return false;
			}
			if((this.mActionMember == null) != (attribute.mActionMember == null))
			{
				return false;
			}
			if(this.mActionMember == null)
			{
				return true;
			}
			MethodInfo thisMethod = this.mActionMember as MethodInfo;
			MethodInfo thatMethod = attribute.mActionMember as MethodInfo;
			if((thisMethod == null) != (thatMethod == null))
			{
				return false;
			}
			if(thisMethod != null)
			{
				return thisMethod.MethodHandle.Equals(thatMethod.MethodHandle);
			}
			else
			{
				return ((Type)this.mActionMember).Equals((Type)attribute.mActionMember);
			}
		}

		public override int GetHashCode()
		{
			if(this.mActionMember != null)
			{
				return this.mAccess.GetHashCode() ^ mActionMember.GetHashCode();
			}

			return this.mAccess.GetHashCode();
		}
	}
}
