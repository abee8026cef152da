namespace PasteRailing.Properties
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class lang {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute(@"Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal lang() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PasteRailing.Properties.lang", typeof(lang).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string btnCancelText {
            get {
                return ResourceManager.GetString("btnCancelText", resourceCulture);
            }
        }
        
        public static string btnOkText {
            get {
                return ResourceManager.GetString("btnOkText", resourceCulture);
            }
        }
        
        public static string captionWallRailing {
            get {
                return ResourceManager.GetString("captionWallRailing", resourceCulture);
            }
        }
        
        public static string fdCaptionDelete {
            get {
                return ResourceManager.GetString("fdCaptionDelete", resourceCulture);
            }
        }
        
        public static string fdRailingsAreOverlappingText {
            get {
                return ResourceManager.GetString("fdRailingsAreOverlappingText", resourceCulture);
            }
        }
        
        public static string fdRailingsModifiedManuallyText {
            get {
                return ResourceManager.GetString("fdRailingsModifiedManuallyText", resourceCulture);
            }
        }
        
        public static string fdSomeAnnotationsDeletedText {
            get {
                return ResourceManager.GetString("fdSomeAnnotationsDeletedText", resourceCulture);
            }
        }
        
        public static string filterSelectWallsText {
            get {
                return ResourceManager.GetString("filterSelectWallsText", resourceCulture);
            }
        }
        
        public static string lbCombineConnectedRailingsText {
            get {
                return ResourceManager.GetString("lbCombineConnectedRailingsText", resourceCulture);
            }
        }
        
        public static string lbDeleteExistingRailingsText {
            get {
                return ResourceManager.GetString("lbDeleteExistingRailingsText", resourceCulture);
            }
        }
        
        public static string lbOffsetFromPathText {
            get {
                return ResourceManager.GetString("lbOffsetFromPathText", resourceCulture);
            }
        }
        
        public static string lbRailingTypeText {
            get {
                return ResourceManager.GetString("lbRailingTypeText", resourceCulture);
            }
        }
        
        public static string lbStartEndOffsetText {
            get {
                return ResourceManager.GetString("lbStartEndOffsetText", resourceCulture);
            }
        }
        
        public static string tdContinueText {
            get {
                return ResourceManager.GetString("tdContinueText", resourceCulture);
            }
        }

        public static string tdDontAskAgainText {
            get {
                return ResourceManager.GetString("tdDontAskAgainText", resourceCulture);
            }
        }
        
        public static string titleEnvironment {
            get {
                return ResourceManager.GetString("titleEnvironment", resourceCulture);
            }
        }
        
        public static string transactWallRailingText {
            get {
                return ResourceManager.GetString("transactWallRailingText", resourceCulture);
            }
        }
    }
}
