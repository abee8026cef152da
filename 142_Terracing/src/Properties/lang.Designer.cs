namespace Terracing.Properties {
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class lang {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal lang() {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Terracing.Properties.lang", typeof(lang).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        ///   Ressourcenzuordnungen, die diese stark typisierte Ressourcenklasse verwenden.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string buttonContentApply {
            get {
                return ResourceManager.GetString("buttonContentApply", resourceCulture);
            }
        }
        
        public static string buttonContentCancel {
            get {
                return ResourceManager.GetString("buttonContentCancel", resourceCulture);
            }
        }
        
        public static string cbItemCeiling {
            get {
                return ResourceManager.GetString("cbItemCeiling", resourceCulture);
            }
        }
        
        public static string cbItemFloor {
            get {
                return ResourceManager.GetString("cbItemFloor", resourceCulture);
            }
        }
        
        public static string cbItemRoof {
            get {
                return ResourceManager.GetString("cbItemRoof", resourceCulture);
            }
        }
        
        public static string msgSelectSourceElements {
            get {
                return ResourceManager.GetString("msgSelectSourceElements", resourceCulture);
            }
        }
        
        public static string tbCategory {
            get {
                return ResourceManager.GetString("tbCategory", resourceCulture);
            }
        }
        
        public static string tbHeightRoundOff {
            get {
                return ResourceManager.GetString("tbHeightRoundOff", resourceCulture);
            }
        }
        
        public static string tbOffsetFromStepElevation {
            get {
                return ResourceManager.GetString("tbOffsetFromStepElevation", resourceCulture);
            }
        }
        
        public static string tbOverlapping {
            get {
                return ResourceManager.GetString("tbOverlapping", resourceCulture);
            }
        }
        
        public static string tbTerracingStep {
            get {
                return ResourceManager.GetString("tbTerracingStep", resourceCulture);
            }
        }
        
        public static string tbTypeName {
            get {
                return ResourceManager.GetString("tbTypeName", resourceCulture);
            }
        }
        
        public static string titleEnvironment {
            get {
                return ResourceManager.GetString("titleEnvironment", resourceCulture);
            }
        }
        
        public static string titleTerracingSlope {
            get {
                return ResourceManager.GetString("titleTerracingSlope", resourceCulture);
            }
        }
    }
}
