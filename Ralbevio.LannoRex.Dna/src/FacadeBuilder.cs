/*
 * Creates binding facade objects that wrap a ProjectItem subtype, finding the facade class for
 * each item type once and caching it. GetBindingFacade and GetDirectBindingFacade each keep their
 * own cache from item type to facade type, and each locks on its own cache. The direct variant
 * also gives the new facade a table of compiled setter delegates. The facade type comes from a
 * BindingFacadeAttribute on the item type: it is either a type named in the attribute or a class
 * looked up by name in a separate facades assembly. Setter tables are built by reflection over the
 * item's public properties and compiled into dynamic methods that call their internal setters, so
 * a facade can assign values without the public surface.
 */
namespace Ralbevio.LannoRex.Dna {
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Reflection.Emit;

    public static class FacadeBuilder {
        #region Facade Factory

        /// <summary>
        /// Returns a new facade over target on every call; only the facade type is cached. The
        /// cache is keyed by T, not by the runtime type of target, so a subclass passed as its base
        /// type gets the base type's facade.
        /// </summary>
        public static BindingFacade<T> GetBindingFacade<T>(T target) where T : ProjectItem {
            if (target == null) {
                throw new ArgumentNullException("target");
            }

            BindingFacade<T> facade;
            Type targetType = typeof(T);
            // The lock covers both the lookup and the add, so two threads asking for the same type
            // never both insert into the dictionary.
            lock (mActionBinders) {
                Type facadeType;
                if (!mActionBinders.TryGetValue(targetType, out facadeType)) {
                    facadeType = getFacadeType<T>(false);
                    mActionBinders.Add(targetType, facadeType);
                }

                // The facade type needs a public constructor that takes the target item, since
                // Activator chooses the constructor by the argument's type.
                facade = (BindingFacade<T>)Activator.CreateInstance(facadeType, target);
            }
            return facade;
        }

        /// <summary>
        /// Uses the same caching as GetBindingFacade but a separate cache, and also hands the new
        /// facade the setter table for T, which findFacadeType built when it first resolved a
        /// facade type for T.
        /// </summary>
        internal static BindingFacade<T> GetDirectBindingFacade<T>(T target) where T : ProjectItem {
            if (target == null) {
                throw new ArgumentNullException("target");
            }

            BindingFacade<T> facade;
            Type targetType = typeof(T);
            lock (mDirectBinders) {
                Type facadeType;
                if (!mDirectBinders.TryGetValue(targetType, out facadeType)) {
                    facadeType = getFacadeType<T>(true);
                    mDirectBinders.Add(targetType, facadeType);
                }

                facade = (BindingFacade<T>)Activator.CreateInstance(facadeType, target);
                // The table is keyed by item type and shared by every facade of that type, so
                // every direct facade for T gets the same table.
                Dictionary<string, Delegate> setterTable;
                lock (mDirectSetterTables) {
                    setterTable = mDirectSetterTables[targetType];
                }
                facade.PopulateDirectPropertySetters(setterTable);
            }
            return facade;
        }

        #endregion

        #region Static Data

        /// <summary>
        /// Caches from item type to facade type for the two facade kinds; each dictionary is
        /// written only while its own lock is held.
        /// </summary>
        private static Dictionary<Type, Type> mActionBinders = new Dictionary<Type, Type>();
        private static Dictionary<Type, Type> mDirectBinders = new Dictionary<Type, Type>();
        /// <summary>
        /// Maps each item type to a table from property name to a compiled Action&lt;T,
        /// TProperty&gt; that calls that property's internal setter. It is filled inside
        /// findFacadeType under a lock on this dictionary, taken while the caller holds the
        /// mActionBinders or mDirectBinders lock.
        /// </summary>
        private static Dictionary<Type, Dictionary<string, Delegate>> mDirectSetterTables =
            new Dictionary<Type, Dictionary<string, Delegate>>();

        #endregion // Static Data

        #region Assembly Info

        /// <summary>
        /// Returns the first attribute of type T found on member, or null when there is none.
        /// </summary>
        private static T getAttribute<T>(MemberInfo member, bool inherit) where T : Attribute {
            object[] result = member.GetCustomAttributes(typeof(T), inherit);
            if (result != null && result.Length > 0) {
                return result[0] as T;
            }
            return null;
        }

        /// <summary>
        /// Returns null when T has no BindingFacadeAttribute or when the attribute reports that T
        /// has no facade.
        /// </summary>
        private static Type getFacadeType<T>(bool useDirectSetters) where T : ProjectItem {
            BindingFacadeAttribute facadeAttribute = getAttribute<BindingFacadeAttribute>(typeof(T), false);
            if (facadeAttribute != null && facadeAttribute.HasFacade) {
                return findFacadeType<T>(useDirectSetters, facadeAttribute);
            }
            return null;
        }

        /// <summary>
        /// Resolves in two ways. When the attribute names no direct facade type, the facades
        /// assembly is searched for a type named after T's full name plus "DirectFacade" or
        /// "Facade", so Ns.Foo becomes Ns.FooDirectFacade. Otherwise the attribute's direct or
        /// indirect type is returned. Null is returned when the search finds nothing.
        /// </summary>
        private static Type findFacadeType<T>(bool useDirectSetters, BindingFacadeAttribute facadeAttribute) where T : ProjectItem {
            if (facadeAttribute.DirectFacadeType == null) {
                Assembly assembly = Assembly.Load("Ralbevio.LannoRex.Dna.BindingFacades");

                string facadeTypeName;
                if (useDirectSetters) {
                    facadeTypeName = typeof(T).FullName + "DirectFacade";
                }
                else {
                    facadeTypeName = typeof(T).FullName + "Facade";
                }

                // Scans every type in the assembly, but only on the first resolve of T for each
                // facade kind, because callers cache the result.
                Type[] types = assembly.GetTypes();
                for (int i = 0, c = types.Length; i < c; i++) {
                    Type t = types[i];
                    if (t.FullName == facadeTypeName) {
                        // On the name-search path the setter table is built as soon as a match is
                        // found, whichever facade kind was requested.
                        ensureDirectSetterTable<T>();
                        return t;
                    }
                }
            }
            else {
                if (useDirectSetters) {
                    ensureDirectSetterTable<T>();
                    return facadeAttribute.DirectFacadeType;
                }
                return facadeAttribute.IndirectFacadeType;
            }

            return null;
        }

        private static void ensureDirectSetterTable<T>() where T : ProjectItem {
            lock (mDirectSetterTables) {
                if (!mDirectSetterTables.ContainsKey(typeof(T))) {
                    mDirectSetterTables[typeof(T)] = DirectSetterBuilder<T>.BuildTable();
                }
            }
        }

        #endregion

        #region Direct Setter Builder

        /// <summary>
        /// Gathers the properties of T that a facade may set directly and compiles a setter
        /// delegate for each one.
        /// </summary>
        private class DirectSetterBuilder<T> where T : ProjectItem {
            private Type mBaseType;
            private Dictionary<string, Delegate> mDirectSetterTable;

            public static Dictionary<string, Delegate> BuildTable() {
                DirectSetterBuilder<T> builder = new DirectSetterBuilder<T>();
                return builder.Build();
            }

            private DirectSetterBuilder() {
                mBaseType = typeof(BindingFacade<T>);
                mDirectSetterTable = new Dictionary<string, Delegate>();
            }

            private Dictionary<string, Delegate> Build() {
                createPropertySetters();
                return mDirectSetterTable;
            }

            /// <summary>
            /// Names already used by BindingFacade&lt;T&gt; and its base types are recorded first,
            /// so a property of T with one of those names gets no direct setter.
            /// </summary>
            private void createPropertySetters() {
                HashSet<string> properties = new HashSet<string>();
                addDefinedProperties(properties);

                // Run through the property chain until we get to the point where we are outside the
                // property bag object model, then it is OK to stop.
                for (Type type = typeof(T); type != typeof(ProjectItem); type = type.BaseType) {
                    // The walk runs from T up to, but not including, ProjectItem, so the most
                    // derived declaration is seen first and a redeclared property hides the base
                    // one. When T is ProjectItem itself, the loop never runs and the table stays
                    // empty.
                    PropertyInfo[] declaredProperties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                    for (int i = 0, c = declaredProperties.Length; i < c; i++) {
                        PropertyInfo property = declaredProperties[i];
                        ParameterInfo[] indexerParameters = property.GetIndexParameters();
                        // Indexers are skipped because the generated delegate takes only a target
                        // and a value.
                        if (indexerParameters == null || indexerParameters.Length == 0) {
                            string propertyName = property.Name;
                            if (!properties.Contains(propertyName)) {
                                createSimplePropertySetter(property);
                            }
                            properties.Add(propertyName);
                        }
                    }
                }
            }

            /// <summary>
            /// Static and non-public properties of the facade base types are included, so any name
            /// they declare in any form is excluded from T's setters.
            /// </summary>
            private void addDefinedProperties(HashSet<string> properties) {
                for (Type type = mBaseType; type != null; type = type.BaseType) {
                    PropertyInfo[] declaredProperties = type.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                    for (int i = 0, c = declaredProperties.Length; i < c; i++) {
                        string name = declaredProperties[i].Name;
                        if (!properties.Contains(name)) {
                            properties.Add(declaredProperties[i].Name);
                        }
                    }
                }
            }

            /// <summary>
            /// Only setters that are internal or protected internal get a delegate. Public, private
            /// and protected setters, and properties with no setter at all, are left out.
            /// </summary>
            private void createSimplePropertySetter(PropertyInfo property) {
                MethodInfo propertySetMethod = property.GetSetMethod(true);
                if (propertySetMethod != null && (propertySetMethod.IsAssembly || propertySetMethod.IsFamilyOrAssembly)) {
                    // The dynamic method is attached to T's module so it can call the internal
                    // setter, and its parameters (target, value) match Action<T, TProperty>.
                    DynamicMethod setterCallback = new DynamicMethod(
                        typeof(T).Name + "_Set" + property.Name + "Direct",
                        null,
                        new Type[] { typeof(T), property.PropertyType },
                        typeof(T).Module);

                    setterCallback.DefineParameter(0, ParameterAttributes.None, "target");
                    setterCallback.DefineParameter(1, ParameterAttributes.None, "value");
                    writeDirectSetterCallbackIL(propertySetMethod, setterCallback);

                    System.Delegate setter = setterCallback.CreateDelegate(
                        typeof(Action<,>).MakeGenericType(new Type[] { typeof(T), property.PropertyType }));
                    
                    mDirectSetterTable[property.Name] = setter;
                }
            }

            /// <summary>
            /// Emits target.Property = value as a virtual call, so an overriding setter in a
            /// subclass of T is the one that runs.
            /// </summary>
            private static void writeDirectSetterCallbackIL(MethodInfo directPropertySetter, DynamicMethod setterCallbackBuilder) {
                ILGenerator ilGenerator = setterCallbackBuilder.GetILGenerator();
                ilGenerator.Emit(OpCodes.Ldarg_0);
                ilGenerator.Emit(OpCodes.Ldarg_1);
                ilGenerator.Emit(OpCodes.Callvirt, directPropertySetter);
                ilGenerator.Emit(OpCodes.Ret);
            }
        }

        #endregion // Direct Setter Builder
    }
}
