namespace TreeAreaOutline
{
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс был автоматически создан при помощи StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed class LocalizedResources {
    
        private static global::System.Resources.ResourceManager resourceMan;
    
        private static global::System.Globalization.CultureInfo resourceCulture;
    
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LocalizedResources() {
        }
    
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, используемый этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager GetResourceManager() {
            if (object.ReferenceEquals(resourceMan, null)) {
                global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TreeAreaOutline.Localization.Resources", typeof(LocalizedResources).Assembly);
                resourceMan = temp;
            }
            return resourceMan;
        }
    
        /// <summary>
        ///   Возвращает культуру, используемую для всех обращений к ресурсу
        ///   с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo GetCulture() {
            return resourceCulture;
        }
    
        /// <summary>
        ///   Перезаписывает свойство CurrentCulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static void SetCulture(global::System.Globalization.CultureInfo value) {
            resourceCulture = value;
        }
    
        /// <summary>
        ///   Ищет локализованную строку, подобную A multilingual file obtained from web service zcrm was not found. Crm type visibility settings will not be available. Это можно сделать в настройках с помощью ключа TreeAreaOutline.Settings.GlobalSettings.AccessToCrmTableType. Значение по умолчанию: false.
        /// </summary>
        internal static string error_MultilanFileIsNotFound {
            get {
                return GetResourceManager().GetString("error_MultilanFileIsNotFound", resourceCulture);
            }
        }
    
        /// <summary>
        ///   Ищет локализованную строку, подобную Error in TreeAreaOutline. Contact the {0}. 
        /// 
        ///{1}.
        /// </summary>
        internal static string error_MessageBox {
            get {
                return GetResourceManager().GetString("error_MessageBox", resourceCulture);
            }
        }
    
        /// <summary>
        ///   Ищет локализованную строку, подобную Error in TreeAreaOutline.
        /// </summary>
        internal static string error_MessageBox_Title {
            get {
                return GetResourceManager().GetString("error_MessageBox_Title", resourceCulture);
            }
        }
    
        /// <summary>
        ///   Ищет локализованную строку, подобную The file has linear projection. Plan the trees by using 3D view!.
        /// </summary>
        internal static string error_NotParallelProjectionDirection {
            get {
                return GetResourceManager().GetString("error_NotParallelProjectionDirection", resourceCulture);
            }
        }
    
        /// <summary>
        ///   Ищет локализованную строку, подобную Hide annotation.
        /// </summary>
        internal static string inf_AnnotationHide {
            get {
                return GetResourceManager().GetString("inf_AnnotationHide", resourceCulture);
            }
        }
    
        /// <summary>
        ///   Ищет локализованную строку, подобную Go next.
        /// </summary>
        internal static string inf_AnnotationNext {
            get {
                return GetResourceManager().GetString("inf_AnnotationNext", resourceCulture);
            }
        }
    
        /// <summary>
        ///   Ищет локализованную строку, подобную Go previous.
        /// </summary>
        internal static string inf_AnnotationPrevious {
            get {
                return GetResourceManager().GetString("inf_AnnotationPrevious", resourceCulture);
            }
        }
    
        /// <summary>
        ///   Ищет локализованную строку, подобную Draw.
        /// </summary>
        internal static string inf_DrawingExecute {
            get {
                return GetResourceManager().GetString("inf_DrawingExecute", resourceCulture);
            }
        }
    
        /// <summary>
        ///   Ищет локализованную строку, подобную Finish.
        /// </summary>
        internal static string inf_FinishingExecute {
            get {
                return GetResourceManager().GetString("inf_FinishingExecute", resourceCulture);
            }
        }
    
        /// <summary>
        ///   Ищет локализованную строку, подобную Get filters values.
        /// </summary>
        internal static string inf_GetFilter {
            get {
                return GetResourceManager().GetString("inf_GetFilter", resourceCulture);
            }
        }
    
        /// <summary>
        ///   Ищет локализованную строку, подобную Outline for trees with radius from {0} to {1} has been added as Detail Line to active 3D View successfuly..
        /// </summary>
        internal static string inf_GetFilter_Info {
            get {
                return GetResourceManager().GetString("inf_GetFilter_Info", resourceCulture);
            }
        }
    
        /// <summary>
        ///   Ищет локализованную строку, подобную OK.
        /// </summary>
        internal static string inf_GetFilter_Title {
            get {
                return GetResourceManager().GetString("inf_GetFilter_Title", resourceCulture);
            }
        }
    
        /// <summary>
        ///   Ищет локализованную строку, подобную Resize.
        /// </summary>
        internal static string inf_ResizingExecute {
            get {
                return GetResourceManager().GetString("inf_ResizingExecute", resourceCulture);
            }
        }
    
        /// <summary>
        ///   Ищет локализованную строку, подобную Show Annotation.
        /// </summary>
        internal static string inf_ShowAnnotation {
            get {
                return GetResourceManager().GetString("inf_ShowAnnotation", resourceCulture);
            }
        }
    
        /// <summary>
        ///   Ищет локализованную строку, подобную Click Next {0} to continue or Esc to escape..
        /// </summary>
        internal static string Inf_StepsByTab_continue {
            get {
                return GetResourceManager().GetString("Inf_StepsByTab_continue", resourceCulture);
            }
        }
    
        /// <summary>
        ///   Ищет локализованную строку, подобную Select trees.
        /// </summary>
        internal static string inf_TreesSelect {
            get {
                return GetResourceManager().GetString("inf_TreesSelect", resourceCulture);
            }
        }
    
        /// <summary>
        ///   Ищет локализованную строку, подобную Press Tab, Tab and then Escape to select only crown dimensions or press Escape three times and the outline for all trees will be drawed..
        /// </summary>
        internal static string inf_TreesSelect_Message {
            get {
                return GetResourceManager().GetString("inf_TreesSelect_Message", resourceCulture);
            }
        }
    
        /// <summary>
        ///   Ищет локализованную строку, подобную Press Tab, Tab and then Escape to select only crown dimensions or press Escape three times and the outline for {0} instance(s) will be drawed..
        /// </summary>
        internal static string inf_TreesSelect_PreSelectionMessage {
            get {
                return GetResourceManager().GetString("inf_TreesSelect_PreSelectionMessage", resourceCulture);
            }
        }
    
        /// <summary>
        ///   Ищет локализованную строку, подобную Tree.
        /// </summary>
        internal static string inf_TreesSelect_Title {
            get {
                return GetResourceManager().GetString("inf_TreesSelect_Title", resourceCulture);
            }
        }
    
        /// <summary>
        ///   Ищет локализованную строку, подобную Warning.
        /// </summary>
        internal static string inf_TreesSelect_Warning {
            get {
                return GetResourceManager().GetString("inf_TreesSelect_Warning", resourceCulture);
            }
        }
    }
}
