namespace Ralbevio.LannoRex.Dna {
    
    
    /// <summary>
    /// ProductActivation possible values
    /// </summary>
    public enum ActivationStatus {
        
        /// <summary>
        /// ProductActivation Unknown
        /// </summary>
        Unknown = 0,
        
        /// <summary>
        /// ProductActivation Success
        /// </summary>
        Success = 1,
        
        /// <summary>
        /// ProductActivation InvalidLicense
        /// </summary>
        InvalidLicense = 2,
        
        /// <summary>
        /// ProductActivation InvalidVersion
        /// </summary>
        InvalidVersion = 3,
        
        /// <summary>
        /// ProductActivation Error
        /// </summary>
        Error = 4,
    }
}
