/*
 * Builds two lookup tables that map a property name to the set of diagram types whose property
 * carries a StylingAttribute with the Automatic or the Copied flag. Private Type subclasses let
 * each Shape value and each library image act as its own type: they forward reflection to
 * DiagramShape or DiagramImage but keep their own identity and instance test. GetTypeForObject
 * maps an item to the matching wrapper, or else to its runtime type. All tables are built lazily
 * on first use. The wrapper dictionaries are filled before the style tables are scanned, so both
 * sides hold the same wrapper instances.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Ralbevio.LannoRex.Dna.Diagram;
using System.Windows.Media;
using System.Reflection;
using System.Globalization;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	internal class StyleHelper
	{
		/// <summary>
		/// Stands in for DiagramShape limited to one Shape value, so the style tables can hold a
		/// separate entry for each shape kind.
		/// </summary>
		private class ShapeType : WrapperType
		{
			private Shape mShape;
			private string mName;

			public ShapeType(Shape shape)
				: base(typeof(DiagramShape))
			{
				mShape = shape;
				// Joins the inner type's name and the Shape value's text; a value printing as
				// Ellipse gives DiagramShape_Ellipse. FullName builds on this, so each wrapper
				// reports a distinct name.
				mName = InnerType.Name + "_" + mShape.ToString();
			}

			protected override bool Matches(object o)
			{
				DiagramShape shape = o as DiagramShape;
				// Null or non-shape objects fail the cast and do not match. A shape matches only
				// when its Shape equals the value this wrapper was made for.
				return shape != null && shape.Shape == mShape;
			}

			public override string Name
			{
				get { return mName; }
			}
		}

		/// <summary>
		/// Stands in for DiagramImage limited to images that carry one library name.
		/// </summary>
		private class LibraryImageType : WrapperType
		{
			private string mImageName;
			private string mName;

			public LibraryImageType(ImageSource libraryImage)
				: base(typeof(DiagramImage))
			{
				mImageName = ImageLibrary.GetLibraryName(libraryImage);
				// Spaces become underscores in the reported name, so a library name Server Rack
				// yields DiagramImage_Server_Rack. Matching still compares the unaltered name kept
				// in mImageName.
				mName = InnerType.Name + "_" + mImageName.Replace(" ","_");
			}

			protected override bool Matches(object o)
			{
				DiagramImage image = o as DiagramImage;
				// Images are matched by library name, not by ImageSource reference. An item with
				// no image never matches.
				return image != null && image.Image!=null && ImageLibrary.GetLibraryName(image.Image) == mImageName;
			}

			public override string Name
			{
				get { return mName; }
			}
		}

		/// <summary>
		/// A Type that forwards almost every reflection query to a real inner type while keeping
		/// its own identity, so code keyed on Type can treat each wrapper as a separate subclass.
		/// </summary>
		private abstract class WrapperType : Type
		{
			private Type mInnerType;
			private Guid mGuid;

			protected abstract bool Matches(object o);

			protected WrapperType(Type innerType)
			{
				mInnerType = innerType;
				// Each instance gets a fresh Guid, which is reported as GUID and used for the hash
				// code, so two wrappers around the same inner type stay distinct.
				mGuid = Guid.NewGuid();
			}

			protected Type InnerType => mInnerType;

            public override Assembly Assembly => mInnerType.Assembly;

            public override string AssemblyQualifiedName => mInnerType.AssemblyQualifiedName;

            /// <summary>
            /// Only this same wrapper counts as assignable, so neither the inner type nor another
            /// wrapper satisfies the test.
            /// </summary>
            public override bool IsAssignableFrom(Type c)
			{
				return c == this;
			}

            /// <summary>
            /// Reporting the inner type as the base makes a wrapper look like a direct subclass of
            /// DiagramShape or DiagramImage.
            /// </summary>
            public override Type BaseType => mInnerType;

            /// <summary>
            /// Uses the wrapper's Name rather than the inner type's, so FullName differs for each
            /// wrapper.
            /// </summary>
            public override string FullName => mInnerType.Namespace + "." + Name;

            public override Guid GUID => mGuid;

            protected override TypeAttributes GetAttributeFlagsImpl()
			{
				return mInnerType.Attributes;
			}

			protected override ConstructorInfo GetConstructorImpl(BindingFlags bindingAttr, Binder binder, CallingConventions callConvention, Type[] types, ParameterModifier[] modifiers)
			{
				return mInnerType.GetConstructor(bindingAttr, binder, callConvention, types, modifiers);
			}

			public override ConstructorInfo[] GetConstructors(BindingFlags bindingAttr)
			{
				return mInnerType.GetConstructors(bindingAttr);
			}

			public override Type GetElementType()
			{
				return mInnerType.GetElementType();
			}

			public override EventInfo GetEvent(string name, BindingFlags bindingAttr)
			{
				return mInnerType.GetEvent(name, bindingAttr);
			}

			public override EventInfo[] GetEvents(BindingFlags bindingAttr)
			{
				return mInnerType.GetEvents(bindingAttr);
			}

			public override FieldInfo GetField(string name, BindingFlags bindingAttr)
			{
				return mInnerType.GetField(name, bindingAttr);
			}

			public override FieldInfo[] GetFields(BindingFlags bindingAttr)
			{
				return mInnerType.GetFields(bindingAttr);
			}

			public override Type GetInterface(string name, bool ignoreCase)
			{
				return mInnerType.GetInterface(name, ignoreCase);
			}

			public override Type[] GetInterfaces()
			{
				return mInnerType.GetInterfaces();
			}

			public override MemberInfo[] GetMembers(BindingFlags bindingAttr)
			{
				return mInnerType.GetMembers(bindingAttr);
			}

			protected override MethodInfo GetMethodImpl(string name, BindingFlags bindingAttr, Binder binder, CallingConventions callConvention, Type[] types, ParameterModifier[] modifiers)
			{
				return mInnerType.GetMethod(name, bindingAttr, binder, callConvention, types, modifiers);
			}

			public override MethodInfo[] GetMethods(BindingFlags bindingAttr)
			{
				return mInnerType.GetMethods(bindingAttr);
			}

			public override Type GetNestedType(string name, BindingFlags bindingAttr)
			{
				return mInnerType.GetNestedType(name, bindingAttr);
			}

			public override Type[] GetNestedTypes(BindingFlags bindingAttr)
			{
				return mInnerType.GetNestedTypes(bindingAttr);
			}

			public override PropertyInfo[] GetProperties(BindingFlags bindingAttr)
			{
				return mInnerType.GetProperties(bindingAttr);
			}

			protected override PropertyInfo GetPropertyImpl(string name, BindingFlags bindingAttr, Binder binder, Type returnType, Type[] types, ParameterModifier[] modifiers)
			{
				return mInnerType.GetProperty(name, bindingAttr, binder, returnType, types, modifiers);
			}

			protected override bool HasElementTypeImpl()
			{
				return mInnerType.HasElementType;
			}

			public override object InvokeMember(string name, BindingFlags invokeAttr, Binder binder, object target, object[] args, ParameterModifier[] modifiers, CultureInfo culture, string[] namedParameters)
			{
				return mInnerType.InvokeMember(name, invokeAttr, binder, target, args, modifiers, culture, namedParameters);
			}

			protected override bool IsArrayImpl()
			{
				return mInnerType.IsArray;
			}

			protected override bool IsByRefImpl()
			{
				return mInnerType.IsByRef;
			}

			protected override bool IsCOMObjectImpl()
			{
				return mInnerType.IsCOMObject;
			}

			protected override bool IsPointerImpl()
			{
				return mInnerType.IsPointer;
			}

			protected override bool IsPrimitiveImpl()
			{
				return mInnerType.IsPrimitive;
			}

            public override Module Module => mInnerType.Module;

            public override string Namespace => mInnerType.Namespace;

            public override Type UnderlyingSystemType => mInnerType;

            public override int GetHashCode()
			{
				return mGuid.GetHashCode();
			}

			public override bool Equals(object o)
			{
				WrapperType other = o as WrapperType;
				return other != null && equals(other);
			}

			public override bool Equals(Type o)
			{
				WrapperType other = o as WrapperType;
				return other != null && equals(other);
			}

			/// <summary>
			/// Equality is by reference. Because only the instances cached in mShapeTypes and
			/// mImageTypes are handed out, the same shape kind or image always yields an equal Type
			/// with a matching hash.
			/// </summary>
			private bool equals(WrapperType other)
			{
				return ReferenceEquals(this, other);
			}

			public override object[] GetCustomAttributes(Type attributeType, bool inherit)
			{
				return mInnerType.GetCustomAttributes(attributeType, inherit);
			}

			public override object[] GetCustomAttributes(bool inherit)
			{
				return mInnerType.GetCustomAttributes(inherit);
			}

			public override bool IsDefined(Type attributeType, bool inherit)
			{
				return mInnerType.IsDefined(attributeType, inherit);
			}

            public override Type DeclaringType => mInnerType.DeclaringType;

            public override MethodBase DeclaringMethod => mInnerType.DeclaringMethod;

            public override bool ContainsGenericParameters => mInnerType.ContainsGenericParameters;

            public override Type[] FindInterfaces(TypeFilter filter, object filterCriteria)
			{
				return mInnerType.FindInterfaces(filter, filterCriteria);
			}

			public override MemberInfo[] FindMembers(MemberTypes memberType, BindingFlags bindingAttr, MemberFilter filter, object filterCriteria)
			{
				return mInnerType.FindMembers(memberType, bindingAttr, filter, filterCriteria);
			}

            public override GenericParameterAttributes GenericParameterAttributes => mInnerType.GenericParameterAttributes;

            public override int GenericParameterPosition => mInnerType.GenericParameterPosition;

            public override int GetArrayRank()
			{
				return mInnerType.GetArrayRank();
			}

			public override IList<CustomAttributeData> GetCustomAttributesData()
			{
				return mInnerType.GetCustomAttributesData();
			}

			public override Type[] GetGenericArguments()
			{
				return mInnerType.GetGenericArguments();
			}

			public override Type[] GetGenericParameterConstraints()
			{
				return mInnerType.GetGenericParameterConstraints();
			}

			public override Type GetGenericTypeDefinition()
			{
				return mInnerType.GetGenericTypeDefinition();
			}

			public override MemberInfo[] GetMember(string name, BindingFlags bindingAttr)
			{
				return mInnerType.GetMember(name, bindingAttr);
			}

			public override MemberInfo[] GetMember(string name, MemberTypes type, BindingFlags bindingAttr)
			{
				return mInnerType.GetMember(name, type, bindingAttr);
			}

			/// <summary>
			/// An object counts as an instance only when it is of the inner type and the subclass's
			/// Matches also accepts it.
			/// </summary>
			public override bool IsInstanceOfType(object o)
			{
				return mInnerType.IsInstanceOfType(o) && Matches(o);
			}

            public override bool IsGenericParameter => mInnerType.IsGenericParameter;

            public override bool IsGenericType => mInnerType.IsGenericType;

            public override bool IsGenericTypeDefinition => mInnerType.IsGenericTypeDefinition;

            public override Type MakeGenericType(params Type[] typeArguments)
			{
				return mInnerType.MakeGenericType(typeArguments);
			}
		}

		/// <summary>
		/// Both style tables map a styled property name to the types that declare it with the
		/// Automatic or the Copied flag. Reading either public property builds both tables
		/// together.
		/// </summary>
		private static Dictionary<string, HashSet<Type>> mAutoStylePropertyTable;
		private static Dictionary<string, HashSet<Type>> mCopiedStylePropertyTable;
		/// <summary>
		/// Holds one wrapper per Shape value and one per library image. Each is created once and
		/// then reused, so lookups that rely on reference equality succeed.
		/// </summary>
		private static Dictionary<Shape, Type> mShapeTypes;
		private static Dictionary<ImageSource, Type> mImageTypes;

		public static Dictionary<string, HashSet<Type>> AutoStylePropertyTable
		{
			get
			{
				ensureStylePropertyTables();
                return mAutoStylePropertyTable;
			}
		}

		public static Dictionary<string, HashSet<Type>> CopiedStylePropertyTable
		{
			get
			{
				ensureStylePropertyTables();
                return mCopiedStylePropertyTable;
			}
		}

		private static void ensureStylePropertyTables()
		{
			// Only the auto table is tested, because both tables are assigned together at the end.
			if (mAutoStylePropertyTable == null)
			{
				Dictionary<string, HashSet<Type>> autoStylePropertyTable = new Dictionary<string, HashSet<Type>>();
				Dictionary<string, HashSet<Type>> copiedStylePropertyTable = new Dictionary<string, HashSet<Type>>();
				foreach (Type type in getAllTypes())
				{
					// Wrappers are scanned too, and their properties come from the inner type. A
					// wrapper that passes this check therefore records the same styled properties
					// as DiagramShape or DiagramImage, under its own Type key.
					if (typeof(DiagramItem).IsAssignableFrom(type) || typeof(DiagramLine).IsAssignableFrom(type))
					{
						foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
						{
							// Inherited attributes are included, and only the first
							// StylingAttribute found is used.
							object[] attributes = property.GetCustomAttributes(typeof(StylingAttribute), true);
							if (attributes != null && attributes.Length > 0)
							{
								StylingAttribute attribute = (StylingAttribute)attributes[0];
								// A property whose flags include both Automatic and Copied lands
								// in both tables. A property with neither flag lands in none.
								if ((attribute.Styling & StylingTypes.AutomaticStyling) == StylingTypes.AutomaticStyling)
								{
									HashSet<Type> types;
									if (!autoStylePropertyTable.TryGetValue(property.Name, out types))
									{
										types = new HashSet<Type>();
										autoStylePropertyTable.Add(property.Name, types);
									}
									types.Add(type);
								}
								if ((attribute.Styling & StylingTypes.CopiedStyling) == StylingTypes.CopiedStyling)
								{
									HashSet<Type> types;
									if (!copiedStylePropertyTable.TryGetValue(property.Name, out types))
									{
										types = new HashSet<Type>();
										copiedStylePropertyTable.Add(property.Name, types);
									}
									types.Add(type);
								}
							}
						}
					}
				}
				// The tables are published only after they are complete, so a reader never sees a
				// half-filled table.
				mAutoStylePropertyTable = autoStylePropertyTable;
				mCopiedStylePropertyTable = copiedStylePropertyTable;
			}
		}

		public static Type GetTypeForObject(object item)
		{
			// Only exact DiagramShape and DiagramImage instances are mapped to wrappers.
			// Subclasses fall through to their own runtime type.
			if (item != null && item.GetType() == typeof(DiagramShape))
			{
				DiagramShape diagramShape = (DiagramShape)item;
				ensureShapeTypes();
				Type type;
				if (mShapeTypes.TryGetValue(diagramShape.Shape, out type))
				{
					return type;
				}
			}
			else if (item != null && item.GetType() == typeof(DiagramImage))
			{
				DiagramImage diagramImage = (DiagramImage)item;
				ensureImageTypes();
				Type type;
				// An item with no image, or with an image that is not a key among the library
				// images, falls back to DiagramImage itself.
				if (diagramImage.Image != null && mImageTypes.TryGetValue(diagramImage.Image, out type))
				{
					return type;
				}
			}
			if (item != null)
			{
				return item.GetType();
			}
			return null;
		}

		private static void ensureShapeTypes()
		{
			if (mShapeTypes == null)
			{
				Dictionary<Shape, Type> shapeTypes = new Dictionary<Shape, Type>();
				// Enum.GetValues lists each defined Shape value, so every shape kind gets exactly
				// one wrapper.
				foreach (Shape shape in Enum.GetValues(typeof(Shape)))
				{
					shapeTypes.Add(shape, new ShapeType(shape));
				}
				mShapeTypes = shapeTypes;
			}
		}

		private static void ensureImageTypes()
		{
			if (mImageTypes == null)
			{
				Dictionary<ImageSource, Type> imageTypes = new Dictionary<ImageSource, Type>();
				// The keys are the library's own ImageSource objects, so GetTypeForObject finds a
				// wrapper only when an item's image equals one of these keys.
				foreach (ImageSource imageSource in ImageLibrary.Images)
				{
					imageTypes.Add(imageSource, new LibraryImageType(imageSource));
				}
				mImageTypes = imageTypes;
			}
		}

		/// <summary>
		/// Yields every type in the assembly that holds DiagramInfo, then the shape wrappers, then
		/// the image wrappers.
		/// </summary>
		private static IEnumerable<Type> getAllTypes()
		{
			// In an iterator these calls run when enumeration starts, so the wrapper dictionaries
			// are filled before they are read below.
			ensureShapeTypes();
			ensureImageTypes();
			Assembly assembly = typeof(DiagramInfo).Assembly;
			foreach (Type type in assembly.GetTypes())
			{
				yield return type;
			}

			foreach (Type type in mShapeTypes.Values)
			{
				yield return type;
			}
			foreach (Type type in mImageTypes.Values)
			{
				yield return type;
			}
		}
	}
}
