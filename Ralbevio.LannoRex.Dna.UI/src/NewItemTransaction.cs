/*
 * Merges the undo steps recorded while a new item of type T is created into one transaction. The
 * first step it accepts must be an AddItemAction<T>, and that action's facade Id then ties the
 * transaction to that one item. After that, it accepts only further add steps for the same Id and
 * PropertyAction steps whose first generic argument is T and whose TargetItemId equals that Id.
 * TargetItemId is read by reflection because the property action's other generic argument is not
 * known here.
 */
using System; 
using Ralbevio.LannoRex.Dna.Actions;
using System.Reflection;
using System.Diagnostics.CodeAnalysis;

namespace Ralbevio.LannoRex.Dna.UI 
{  
    internal class NewItemTransaction<T> : MergableTransactionAction where T : ProjectItem 
    { 
        /// <summary>
        /// Null until the first add step is merged; once set, every later step is compared against
        /// this Id.
        /// </summary>
        private long? mId; 

        public NewItemTransaction( string name ) 
            : base( name ) 
        { 
        } 

        [SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0" )] 
        protected override bool CanMergeCore( ISystemAction actionToMerge ) 
        { 
            var addAction = actionToMerge as AddItemAction<T>; 

            if ( mId.HasValue == false ) 
            { 
                if ( addAction != null ) 
                { 
                    mId = addAction.Facade.Id; 
                    return true; 
                } 
            } 
            else 
            { 
                if ( addAction != null ) 
                    return addAction.Facade.Id == mId.Value; 

                // A class derived from PropertyAction<T, string> also passes this check;
                // TargetItemId must then be a public instance property holding a long, since the
                // cast unboxes it.
                if ( isConstructedTypeOfT( typeof( PropertyAction<,> ), actionToMerge.GetType() ) == true ) 
                { 
                    PropertyInfo targetItemIdProperty = actionToMerge.GetType().GetProperty
                        ( "TargetItemId", BindingFlags.Instance | BindingFlags.Public ); 

                    if ( targetItemIdProperty != null ) 
                    { 
                        long targetItemId = ( long )targetItemIdProperty.GetValue( actionToMerge, null ); 

                        if ( targetItemId == mId.Value ) 
                            return true; 
                    } 
                } 
            } 

            return false; 
        } 

        /// <summary>
        /// Walks from constructedType up through its base types. On reaching a constructed generic
        /// whose definition is genericBaseType, it remembers that type and steps to the definition;
        /// the next pass then compares the remembered first type argument with T. Example: for
        /// class X : PropertyAction&lt;T, string&gt;, the walk goes X, then PropertyAction&lt;T,
        /// string&gt;, then PropertyAction&lt;,&gt;, which returns true.
        /// </summary>
        private static bool isConstructedTypeOfT( Type genericBaseType, Type constructedType ) 
        { 
            Type type = constructedType; 
            Type genericTypeA = null; 

            while ( type != null ) 
            { 
                if ( type == genericBaseType && genericTypeA != null && 
                    genericTypeA.GetGenericArguments()[ 0 ] == typeof( T ) ) 
                    return true; 

                if ( type.IsGenericType && type.IsGenericTypeDefinition == false ) 
                { 
                    Type genericType = type.GetGenericTypeDefinition(); 

                    if ( genericType == genericBaseType ) 
                        genericTypeA = type; 

                    type = genericType; 
                } 
                else 
                { 
                    type = type.BaseType; 
                } 
            } 

            return false; 
        } 
    } 
} 
