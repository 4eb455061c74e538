namespace Ralbevio.LannoRex.Dna {
    
    
    /// <summary>
    /// ActionEffect Types, these define what the ActionEffect is doing.  This enum is not extendable
    /// </summary>
    public enum ActionEffectType {
        
        /// <summary>
        /// Change of data Item within the Project
        /// LogicalItem uses a fine grain version tracking to identify the data object change.  This to allow for on item changes.
        /// </summary>
        ChangeProperties = 0,
        
        /// <summary>
        /// Addition of a Item within the Project
        /// LogicalItem uses a fine grain version tracking to identify the data object change.  This to allow for on item changes.
        /// </summary>
        Add = 1,
        
        /// <summary>
        /// Removal of a Item within the Project
        /// LogicalItem uses a fine grain version tracking to identify the data object change.  This to allow for on item changes.
        /// </summary>
        Remove = 2,
        
        /// <summary>
        /// Move a Item within the Project
        /// LogicalItem uses a fine grain version tracking to identify the data object change.  This to allow for on item changes.
        /// </summary>
        Move = 3,
        
        /// <summary>
        /// The Item has been subject to a data change
        /// LogicalItem uses a fine grain version tracking to identify the data object change.  This to allow for on item changes.
        /// The value of the cookie will depend on the implementation of the action
        /// </summary>
        ChangeData = 4,
        
        /// <summary>
        /// A Related Item has been added to another item
        /// </summary>
        AddRelatedItem = 5,
        
        /// <summary>
        /// A Related Item has been removed from another item
        /// </summary>
        RemoveRelatedItem = 6,
        
        /// <summary>
        /// The document of the item changed.
        /// </summary>
        ChangeDocument = 7,
        
        /// <summary>
        /// We moved within the tree and need to refresh lists.
        /// </summary>
        MoveRelatedItem = 8,
        
        /// <summary>
        /// Sets the positions for children in the tree.
        /// This effect is the only one that the item that contains
        /// the links should be the effeceted object.
        /// </summary>
        SetTreePosition = 9,
    }
}
