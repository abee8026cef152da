namespace ViewRangeControl.Properties {
    using System;
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class lang {
        
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        internal lang() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ViewRangeControl.Properties.lang", typeof(lang).Assembly);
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

        /// <summary>
        ///       Looks up a localized string similar to Apply.
        /// </summary>
        public static string btnApply {
            get {
                return ResourceManager.GetString("btnApply", resourceCulture);
            }
        }
        
        /// <summary>
        ///       Looks up a localized string similar to Cancel.
        /// </summary>
        public static string btnCancel {
            get {
                return ResourceManager.GetString("btnCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///       Looks up a localized string similar to Check All.
        /// </summary>
        public static string btnCheckAll {
            get {
                return ResourceManager.GetString("btnCheckAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///       Looks up a localized string similar to Check None.
        /// </summary>
        public static string btnCheckNone {
            get {
                return ResourceManager.GetString("btnCheckNone", resourceCulture);
            }
        }
        
        /// <summary>
        ///       Looks up a localized string similar to Hide.
        /// </summary>
        public static string btnHide {
            get {
                return ResourceManager.GetString("btnHide", resourceCulture);
            }
        }
        
        /// <summary>
        ///       Looks up a localized string similar to OK.
        /// </summary>
        public static string btnOK {
            get {
                return ResourceManager.GetString("btnOK", resourceCulture);
            }
        }
        
        /// <summary>
        ///       Looks up a localized string similar to Show.
        /// </summary>
        public static string btnShow {
            get {
                return ResourceManager.GetString("btnShow", resourceCulture);
            }
        }
        
        /// <summary>
        ///       Looks up a localized string similar to View Range - Global Parameters.
        /// </summary>
        public static string captionGlobalViewRange {
            get {
                return ResourceManager.GetString("captionGlobalViewRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///       Looks up a localized string similar to View Range - Parameters.
        /// </summary>
        public static string captionViewRange {
            get {
                return ResourceManager.GetString("captionViewRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///       Looks up a localized string similar to Arrow pointing up = Above view level,  Arrow pointing down = Below view level,  Horizontal lines = Elevation matches view level.
        /// </summary>
        public static string gbKey {
            get {
                return ResourceManager.GetString("gbKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///       Looks up a localized string similar to Primary View Range.
        /// </summary>
        public static string gbPrimaryRange {
            get {
                return ResourceManager.GetString("gbPrimaryRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///       Looks up a localized string similar to Sample View Range.
        /// </summary>
        public static string gbSampleViewRange {
            get {
                return ResourceManager.GetString("gbSampleViewRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///       Looks up a localized string similar to View Depth.
        /// </summary>
        public static string gbViewDepth {
            get {
                return ResourceManager.GetString("gbViewDepth", resourceCulture);
            }
        }
        
        /// <summary>
        ///       Looks up a localized string similar to Floor Plans.
        /// </summary>
        public static string gbViewsFloorPlans {
            get {
                return ResourceManager.GetString("gbViewsFloorPlans", resourceCulture);
            }
        }
        
        /// <summary>
        ///       Looks up a localized string similar to View Templates for Floor Plan.
        /// </summary>
        public static string gbViewTemplates {
            get {
                return ResourceManager.GetString("gbViewTemplates", resourceCulture);
            }
        }
        
        /// <summary>
        ///       Looks up a localized string similar to Unable to apply. The parameter field has a deferent value in the selected views..
        /// </summary>
        public static string msgUnableToApplyValueVaries {
            get {
                return ResourceManager.GetString("msgUnableToApplyValueVaries", resourceCulture);
            }
        }
        
        /// <summary>
        ///       Looks up a localized string similar to View range cannot be set for.
        /// </summary>
        public static string msgViewRangeCannotBeSet {
            get {
                return ResourceManager.GetString("msgViewRangeCannotBeSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///       Looks up a localized string similar to Cant set view range..
        /// </summary>
        public static string tdCantSetViewRange {
            get {
                return ResourceManager.GetString("tdCantSetViewRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///       Looks up a localized string similar to View range tool..
        /// </summary>
        public static string tdTitleEnvironment {
            get {
                return ResourceManager.GetString("tdTitleEnvironment", resourceCulture);
            }
        }
        
        /// <summary>
        ///       Looks up a localized string similar to &lt;Varies&gt;.
        /// </summary>
        public static string textVaries {
            get {
                return ResourceManager.GetString("textVaries", resourceCulture);
            }
        }
        
        /// <summary>
        ///       Looks up a localized string similar to Parameter is not included in the view template settings..
        /// </summary>
        public static string tooltipParameterViewRangeNotIncludedInTemplate {
            get {
                return ResourceManager.GetString("tooltipParameterViewRangeNotIncludedInTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///       Looks up a localized string similar to ViewRangeControl.
        /// </summary>
        public static string transactGlobalViewRange {
            get {
                return ResourceManager.GetString("transactGlobalViewRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///       Looks up a localized string similar to Bottom.
        /// </summary>
        public static string txtBottom {
            get {
                return ResourceManager.GetString("txtBottom", resourceCulture);
            }
        }
        
        /// <summary>
        ///       Looks up a localized string similar to Bottom Offset.
        /// </summary>
        public static string txtBottomOffset {
            get {
                return ResourceManager.GetString("txtBottomOffset", resourceCulture);
            }
        }
        
        /// <summary>
        ///       Looks up a localized string similar to Change view range.
        /// </summary>
        public static string txtChangeViewRange {
            get {
                return ResourceManager.GetString("txtChangeViewRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///       Looks up a localized string similar to Cut Plane.
        /// </summary>
        public static string txtCutPlane {
            get {
                return ResourceManager.GetString("txtCutPlane", resourceCulture);
            }
        }
        
        /// <summary>
        ///       Looks up a localized string similar to Cut Plane Offset.
        /// </summary>
        public static string txtCutPlaneOffset {
            get {
                return ResourceManager.GetString("txtCutPlaneOffset", resourceCulture);
            }
        }
        
        /// <summary>
        ///       Looks up a localized string similar to Learn More.
        /// </summary>
        public static string txtLearnMore {
            get {
                return ResourceManager.GetString("txtLearnMore", resourceCulture);
            }
        }
        
        /// <summary>
        ///       Looks up a localized string similar to Level.
        /// </summary>
        public static string txtLevel {
            get {
                return ResourceManager.GetString("txtLevel", resourceCulture);
            }
        }
        
        /// <summary>
        ///       Looks up a localized string similar to Offset.
        /// </summary>
        public static string txtLevelOffset {
            get {
                return ResourceManager.GetString("txtLevelOffset", resourceCulture);
            }
        }
        
        /// <summary>
        ///       Looks up a localized string similar to Primary View Range.
        /// </summary>
        public static string txtPrimaryRange {
            get {
                return ResourceManager.GetString("txtPrimaryRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///       Looks up a localized string similar to Primary Range Bottom.
        /// </summary>
        public static string txtPrimaryRangeBottom {
            get {
                return ResourceManager.GetString("txtPrimaryRangeBottom", resourceCulture);
            }
        }
        
        /// <summary>
        ///       Looks up a localized string similar to Primary Cut Plane.
        /// </summary>
        public static string txtPrimaryRangeCutPlane {
            get {
                return ResourceManager.GetString("txtPrimaryRangeCutPlane", resourceCulture);
            }
        }
        
        /// <summary>
        ///       Looks up a localized string similar to Primary Range Top.
        /// </summary>
        public static string txtPrimaryRangeTop {
            get {
                return ResourceManager.GetString("txtPrimaryRangeTop", resourceCulture);
            }
        }
        
        /// <summary>
        ///       Looks up a localized string similar to Top.
        /// </summary>
        public static string txtTop {
            get {
                return ResourceManager.GetString("txtTop", resourceCulture);
            }
        }
        
        /// <summary>
        ///       Looks up a localized string similar to Top Offset.
        /// </summary>
        public static string txtTopOffset {
            get {
                return ResourceManager.GetString("txtTopOffset", resourceCulture);
            }
        }
        
        /// <summary>
        ///       Looks up a localized string similar to View Depth.
        /// </summary>
        public static string txtViewDepth {
            get {
                return ResourceManager.GetString("txtViewDepth", resourceCulture);
            }
        }
        
        /// <summary>
        ///       Looks up a localized string similar to View Depth Level.
        /// </summary>
        public static string txtViewDepthLevel {
            get {
                return ResourceManager.GetString("txtViewDepthLevel", resourceCulture);
            }
        }
        
        /// <summary>
        ///       Looks up a localized string similar to View Range.
        /// </summary>
        public static string txtViewRange {
            get {
                return ResourceManager.GetString("txtViewRange", resourceCulture);
            }
        }
    }
}
