namespace Ralbevio.LannoRex.Dna.UI.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal partial class Resources {
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_JapanChou3EnvelopeRotated {
            get {
                return ResourceManager.GetString("PaperSize_JapanChou3EnvelopeRotated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_JapanChou4Envelope {
            get {
                return ResourceManager.GetString("PaperSize_JapanChou4Envelope", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_JapanChou4EnvelopeRotated {
            get {
                return ResourceManager.GetString("PaperSize_JapanChou4EnvelopeRotated", resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_JapanDoubleHagakiPostcard {
            get {
                return ResourceManager.GetString("PaperSize_JapanDoubleHagakiPostcard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_JapanDoubleHagakiPostcardRotated {
            get {
                return ResourceManager.GetString("PaperSize_JapanDoubleHagakiPostcardRotated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_JapanHagakiPostcard {
            get {
                return ResourceManager.GetString("PaperSize_JapanHagakiPostcard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_JapanHagakiPostcardRotated {
            get {
                return ResourceManager.GetString("PaperSize_JapanHagakiPostcardRotated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_JapanKaku2Envelope {
            get {
                return ResourceManager.GetString("PaperSize_JapanKaku2Envelope", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_JapanKaku2EnvelopeRotated {
            get {
                return ResourceManager.GetString("PaperSize_JapanKaku2EnvelopeRotated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_JapanKaku3Envelope {
            get {
                return ResourceManager.GetString("PaperSize_JapanKaku3Envelope", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_JapanKaku3EnvelopeRotated {
            get {
                return ResourceManager.GetString("PaperSize_JapanKaku3EnvelopeRotated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_JapanLPhoto {
            get {
                return ResourceManager.GetString("PaperSize_JapanLPhoto", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_JapanQuadrupleHagakiPostcard {
            get {
                return ResourceManager.GetString("PaperSize_JapanQuadrupleHagakiPostcard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_JapanYou1Envelope {
            get {
                return ResourceManager.GetString("PaperSize_JapanYou1Envelope", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_JapanYou2Envelope {
            get {
                return ResourceManager.GetString("PaperSize_JapanYou2Envelope", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_JapanYou3Envelope {
            get {
                return ResourceManager.GetString("PaperSize_JapanYou3Envelope", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_JapanYou4Envelope {
            get {
                return ResourceManager.GetString("PaperSize_JapanYou4Envelope", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_JapanYou4EnvelopeRotated {
            get {
                return ResourceManager.GetString("PaperSize_JapanYou4EnvelopeRotated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_JapanYou6Envelope {
            get {
                return ResourceManager.GetString("PaperSize_JapanYou6Envelope", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_JapanYou6EnvelopeRotated {
            get {
                return ResourceManager.GetString("PaperSize_JapanYou6EnvelopeRotated", resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_JISB0 {
            get {
                return ResourceManager.GetString("PaperSize_JISB0", resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_JISB1 {
            get {
                return ResourceManager.GetString("PaperSize_JISB1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_JISB10 {
            get {
                return ResourceManager.GetString("PaperSize_JISB10", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_JISB2 {
            get {
                return ResourceManager.GetString("PaperSize_JISB2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_JISB3 {
            get {
                return ResourceManager.GetString("PaperSize_JISB3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_JISB4 {
            get {
                return ResourceManager.GetString("PaperSize_JISB4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_JISB4Rotated {
            get {
                return ResourceManager.GetString("PaperSize_JISB4Rotated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_JISB5 {
            get {
                return ResourceManager.GetString("PaperSize_JISB5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_JISB5Rotated {
            get {
                return ResourceManager.GetString("PaperSize_JISB5Rotated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_JISB6 {
            get {
                return ResourceManager.GetString("PaperSize_JISB6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_JISB6Rotated {
            get {
                return ResourceManager.GetString("PaperSize_JISB6Rotated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_JISB7 {
            get {
                return ResourceManager.GetString("PaperSize_JISB7", resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_JISB8 {
            get {
                return ResourceManager.GetString("PaperSize_JISB8", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_JISB9 {
            get {
                return ResourceManager.GetString("PaperSize_JISB9", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmerica10x11 {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmerica10x11", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmerica10x12 {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmerica10x12", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmerica10x14 {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmerica10x14", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmerica11x17 {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmerica11x17", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmerica14x17 {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmerica14x17", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmerica4x6 {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmerica4x6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmerica4x8 {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmerica4x8", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmerica5x7 {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmerica5x7", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmerica8x10 {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmerica8x10", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmerica9x11 {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmerica9x11", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmericaArchitectureASheet {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmericaArchitectureASheet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmericaArchitectureBSheet {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmericaArchitectureBSheet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmericaArchitectureCSheet {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmericaArchitectureCSheet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmericaArchitectureDSheet {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmericaArchitectureDSheet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmericaArchitectureESheet {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmericaArchitectureESheet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmericaCSheet {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmericaCSheet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmericaDSheet {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmericaDSheet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmericaESheet {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmericaESheet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmericaExecutive {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmericaExecutive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmericaGermanLegalFanfold {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmericaGermanLegalFanfold", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmericaGermanStandardFanfold {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmericaGermanStandardFanfold", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmericaLegal {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmericaLegal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmericaLegalExtra {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmericaLegalExtra", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmericaLetter {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmericaLetter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmericaLetterExtra {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmericaLetterExtra", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmericaLetterPlus {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmericaLetterPlus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmericaLetterRotated {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmericaLetterRotated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmericaMonarchEnvelope {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmericaMonarchEnvelope", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmericaNote {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmericaNote", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmericaNumber10Envelope {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmericaNumber10Envelope", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmericaNumber10EnvelopeRotated {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmericaNumber10EnvelopeRotated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmericaNumber11Envelope {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmericaNumber11Envelope", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmericaNumber12Envelope {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmericaNumber12Envelope", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmericaNumber14Envelope {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmericaNumber14Envelope", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmericaNumber9Envelope {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmericaNumber9Envelope", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmericaPersonalEnvelope {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmericaPersonalEnvelope", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmericaQuarto {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmericaQuarto", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmericaStatement {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmericaStatement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmericaSuperA {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmericaSuperA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmericaSuperB {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmericaSuperB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmericaTabloid {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmericaTabloid", resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_NorthAmericaTabloidExtra {
            get {
                return ResourceManager.GetString("PaperSize_NorthAmericaTabloidExtra", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_OtherMetricA3Plus {
            get {
                return ResourceManager.GetString("PaperSize_OtherMetricA3Plus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_OtherMetricA4Plus {
            get {
                return ResourceManager.GetString("PaperSize_OtherMetricA4Plus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_OtherMetricFolio {
            get {
                return ResourceManager.GetString("PaperSize_OtherMetricFolio", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_OtherMetricInviteEnvelope {
            get {
                return ResourceManager.GetString("PaperSize_OtherMetricInviteEnvelope", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_OtherMetricItalianEnvelope {
            get {
                return ResourceManager.GetString("PaperSize_OtherMetricItalianEnvelope", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_PRC10Envelope {
            get {
                return ResourceManager.GetString("PaperSize_PRC10Envelope", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_PRC10EnvelopeRotated {
            get {
                return ResourceManager.GetString("PaperSize_PRC10EnvelopeRotated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_PRC16K {
            get {
                return ResourceManager.GetString("PaperSize_PRC16K", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_PRC16KRotated {
            get {
                return ResourceManager.GetString("PaperSize_PRC16KRotated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_PRC1Envelope {
            get {
                return ResourceManager.GetString("PaperSize_PRC1Envelope", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_PRC1EnvelopeRotated {
            get {
                return ResourceManager.GetString("PaperSize_PRC1EnvelopeRotated", resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_PRC2Envelope {
            get {
                return ResourceManager.GetString("PaperSize_PRC2Envelope", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_PRC2EnvelopeRotated {
            get {
                return ResourceManager.GetString("PaperSize_PRC2EnvelopeRotated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_PRC32K {
            get {
                return ResourceManager.GetString("PaperSize_PRC32K", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_PRC32KBig {
            get {
                return ResourceManager.GetString("PaperSize_PRC32KBig", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_PRC32KRotated {
            get {
                return ResourceManager.GetString("PaperSize_PRC32KRotated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_PRC3Envelope {
            get {
                return ResourceManager.GetString("PaperSize_PRC3Envelope", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_PRC3EnvelopeRotated {
            get {
                return ResourceManager.GetString("PaperSize_PRC3EnvelopeRotated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_PRC4Envelope {
            get {
                return ResourceManager.GetString("PaperSize_PRC4Envelope", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_PRC4EnvelopeRotated {
            get {
                return ResourceManager.GetString("PaperSize_PRC4EnvelopeRotated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_PRC5Envelope {
            get {
                return ResourceManager.GetString("PaperSize_PRC5Envelope", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_PRC5EnvelopeRotated {
            get {
                return ResourceManager.GetString("PaperSize_PRC5EnvelopeRotated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_PRC6Envelope {
            get {
                return ResourceManager.GetString("PaperSize_PRC6Envelope", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_PRC6EnvelopeRotated {
            get {
                return ResourceManager.GetString("PaperSize_PRC6EnvelopeRotated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_PRC7Envelope {
            get {
                return ResourceManager.GetString("PaperSize_PRC7Envelope", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_PRC7EnvelopeRotated {
            get {
                return ResourceManager.GetString("PaperSize_PRC7EnvelopeRotated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_PRC8Envelope {
            get {
                return ResourceManager.GetString("PaperSize_PRC8Envelope", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_PRC8EnvelopeRotated {
            get {
                return ResourceManager.GetString("PaperSize_PRC8EnvelopeRotated", resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_PRC9Envelope {
            get {
                return ResourceManager.GetString("PaperSize_PRC9Envelope", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_PRC9EnvelopeRotated {
            get {
                return ResourceManager.GetString("PaperSize_PRC9EnvelopeRotated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_Roll04Inch {
            get {
                return ResourceManager.GetString("PaperSize_Roll04Inch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_Roll06Inch {
            get {
                return ResourceManager.GetString("PaperSize_Roll06Inch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_Roll08Inch {
            get {
                return ResourceManager.GetString("PaperSize_Roll08Inch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_Roll12Inch {
            get {
                return ResourceManager.GetString("PaperSize_Roll12Inch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_Roll15Inch {
            get {
                return ResourceManager.GetString("PaperSize_Roll15Inch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_Roll18Inch {
            get {
                return ResourceManager.GetString("PaperSize_Roll18Inch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_Roll22Inch {
            get {
                return ResourceManager.GetString("PaperSize_Roll22Inch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_Roll24Inch {
            get {
                return ResourceManager.GetString("PaperSize_Roll24Inch", resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_Roll30Inch {
            get {
                return ResourceManager.GetString("PaperSize_Roll30Inch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_Roll36Inch {
            get {
                return ResourceManager.GetString("PaperSize_Roll36Inch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_Roll54Inch {
            get {
                return ResourceManager.GetString("PaperSize_Roll54Inch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PaperSize_Unknown {
            get {
                return ResourceManager.GetString("PaperSize_Unknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string ParagraphAlignment_Center {
            get {
                return ResourceManager.GetString("ParagraphAlignment_Center", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string ParagraphAlignment_Justify {
            get {
                return ResourceManager.GetString("ParagraphAlignment_Justify", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string ParagraphAlignment_Left {
            get {
                return ResourceManager.GetString("ParagraphAlignment_Left", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string ParagraphAlignment_Right {
            get {
                return ResourceManager.GetString("ParagraphAlignment_Right", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string ParagraphStyle_ParagraphPreviewText {
            get {
                return ResourceManager.GetString("ParagraphStyle_ParagraphPreviewText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PercentageFormat {
            get {
                return ResourceManager.GetString("PercentageFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PointSize_FinalFormat {
            get {
                return ResourceManager.GetString("PointSize_FinalFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PointSize_OverOneFractionFormat {
            get {
                return ResourceManager.GetString("PointSize_OverOneFractionFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string PointSize_UnderOneFractionFormat {
            get {
                return ResourceManager.GetString("PointSize_UnderOneFractionFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string Progress_ErrorFormat {
            get {
                return ResourceManager.GetString("Progress_ErrorFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string Project_AutoSaveBackupFileNameFormat {
            get {
                return ResourceManager.GetString("Project_AutoSaveBackupFileNameFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string Project_EditProperties {
            get {
                return ResourceManager.GetString("Project_EditProperties", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string Project_ErrorOpening {
            get {
                return ResourceManager.GetString("Project_ErrorOpening", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string Project_ErrorSaving {
            get {
                return ResourceManager.GetString("Project_ErrorSaving", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string Project_ExtraNewAutoSaveListFormat {
            get {
                return ResourceManager.GetString("Project_ExtraNewAutoSaveListFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string Project_IgnoreAutoSavePromptFormat {
            get {
                return ResourceManager.GetString("Project_IgnoreAutoSavePromptFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string Project_IgnoredNewAutoSaveListFormat {
            get {
                return ResourceManager.GetString("Project_IgnoredNewAutoSaveListFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string Project_MultiNewAutoSavePromptNoDate {
            get {
                return ResourceManager.GetString("Project_MultiNewAutoSavePromptNoDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string Project_MultiNewAutoSavePromptWithDateFormat {
            get {
                return ResourceManager.GetString("Project_MultiNewAutoSavePromptWithDateFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string Project_NewAutoSaveFileNameNoDateFormat {
            get {
                return ResourceManager.GetString("Project_NewAutoSaveFileNameNoDateFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string Project_NewAutoSaveFileNameWithDateFormat {
            get {
                return ResourceManager.GetString("Project_NewAutoSaveFileNameWithDateFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string Project_NewAutoSavePrompt {
            get {
                return ResourceManager.GetString("Project_NewAutoSavePrompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string Project_NewProjectAutoSaveDefaultFileName {
            get {
                return ResourceManager.GetString("Project_NewProjectAutoSaveDefaultFileName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string Project_NewProjectAutoSaveFileNameFormat {
            get {
                return ResourceManager.GetString("Project_NewProjectAutoSaveFileNameFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string Project_NewProjectDocumentName {
            get {
                return ResourceManager.GetString("Project_NewProjectDocumentName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string Project_OpenAutoSavePrompt {
            get {
                return ResourceManager.GetString("Project_OpenAutoSavePrompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the string, or a &quot;nulled&quot; string if not located.
        /// </summary>
        internal static string Project_UnsavedPath {
            get {
                return ResourceManager.GetString("Project_UnsavedPath", resourceCulture);
            }
        }

        internal static string ProjectCommands_AddBooleanPropertyDefinition_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_AddBooleanPropertyDefinition_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_AddCategory_Description {
            get {
                return ResourceManager.GetString("ProjectCommands_AddCategory_Description", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_AddCategory_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_AddCategory_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_AddNumberPropertyDefinition_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_AddNumberPropertyDefinition_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_AddRequirement_Description {
            get {
                return ResourceManager.GetString("ProjectCommands_AddRequirement_Description", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_AddRequirement_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_AddRequirement_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_AddSection_Description {
            get {
                return ResourceManager.GetString("ProjectCommands_AddSection_Description", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_AddSection_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_AddSection_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_AddTextPropertyDefinition_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_AddTextPropertyDefinition_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_AddWholeNumberPropertyDefinition_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_AddWholeNumberPropertyDefinition_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_AlternateAddRequirement_Description {
            get {
                return ResourceManager.GetString("ProjectCommands_AlternateAddRequirement_Description", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_AlternateAddRequirement_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_AlternateAddRequirement_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_AlternateRemoveRequirement_Description {
            get {
                return ResourceManager.GetString("ProjectCommands_AlternateRemoveRequirement_Description", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_AlternateRemoveRequirement_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_AlternateRemoveRequirement_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_ConvertRequirement_Description {
            get {
                return ResourceManager.GetString("ProjectCommands_ConvertRequirement_Description", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_ConvertRequirement_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_ConvertRequirement_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_DefineRequirement_Description {
            get {
                return ResourceManager.GetString("ProjectCommands_DefineRequirement_Description", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_DefineRequirement_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_DefineRequirement_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_DeleteCategory_Description {
            get {
                return ResourceManager.GetString("ProjectCommands_DeleteCategory_Description", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_DeleteCategory_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_DeleteCategory_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_DeletePropertyDefinition_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_DeletePropertyDefinition_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_DeleteRequirement_Description {
            get {
                return ResourceManager.GetString("ProjectCommands_DeleteRequirement_Description", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_DeleteRequirement_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_DeleteRequirement_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_DeleteSelectedItem_Description {
            get {
                return ResourceManager.GetString("ProjectCommands_DeleteSelectedItem_Description", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_DeleteSelectedItem_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_DeleteSelectedItem_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_EditCustomProperties_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_EditCustomProperties_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_EditSection_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_EditSection_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_Exit_Description {
            get {
                return ResourceManager.GetString("ProjectCommands_Exit_Description", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_Exit_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_Exit_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_FillDown_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_FillDown_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_FillUp_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_FillUp_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_FlatRequirements_Description {
            get {
                return ResourceManager.GetString("ProjectCommands_FlatRequirements_Description", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_FlatRequirements_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_FlatRequirements_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_GenerateComparisonRequirementReport_Description {
            get {
                return ResourceManager.GetString("ProjectCommands_GenerateComparisonRequirementReport_Description", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_GenerateComparisonRequirementReport_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_GenerateComparisonRequirementReport_Name", resourceCulture);
            }
        }
    }
}
