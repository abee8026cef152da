namespace FilledRegionMy.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class lang {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal lang() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("FilledRegionMy.Properties.lang", typeof(lang).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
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
        
        public static string fdDoublingOfParameters {
            get {
                return ResourceManager.GetString("fdDoublingOfParameters", resourceCulture);
            }
        }
        
        public static string filterSelectFloors {
            get {
                return ResourceManager.GetString("filterSelectFloors", resourceCulture);
            }
        }
        
        public static string tdCaptionError {
            get {
                return ResourceManager.GetString("tdCaptionError", resourceCulture);
            }
        }
        
        public static string tdDeleteLinkedFilledRegions {
            get {
                return ResourceManager.GetString("tdDeleteLinkedFilledRegions", resourceCulture);
            }
        }
        
        public static string tdDontAskAgain {
            get {
                return ResourceManager.GetString("tdDontAskAgain", resourceCulture);
            }
        }
        
        public static string tdForPlansOnly {
            get {
                return ResourceManager.GetString("tdForPlansOnly", resourceCulture);
            }
        }
        
        public static string IfYouMessage {
            get {
                return ResourceManager.GetString("tdIfYou", resourceCulture);
            }
        }
        
        public static string tdModifyLinkedFloors {
            get {
                return ResourceManager.GetString("tdModifyLinkedFloors", resourceCulture);
            }
        }
        
        public static string tdModifyLinkedTopo {
            get {
                return ResourceManager.GetString("tdModifyLinkedTopo", resourceCulture);
            }
        }
        
        public static string tdOnlyForRevit2019OrHigher {
            get {
                return ResourceManager.GetString("tdOnlyForRevit2019OrHigher", resourceCulture);
            }
        }
        
        public static string tdSelectOneToposurface {
            get {
                return ResourceManager.GetString("tdSelectOneToposurface", resourceCulture);
            }
        }
        
        public static string tdSomeFilledRegionTypes {
            get {
                return ResourceManager.GetString("tdSomeFilledRegionTypes", resourceCulture);
            }
        }
        
        public static string tdUpdateAll {
            get {
                return ResourceManager.GetString("tdUpdateAll", resourceCulture);
            }
        }
        
        public static string tdYouMust {
            get {
                return ResourceManager.GetString("tdYouMust", resourceCulture);
            }
        }
        
        public static string titleEnvironment {
            get {
                return ResourceManager.GetString("titleEnvironment", resourceCulture);
            }
        }
        
        public static string transactGrObjectOutline {
            get {
                return ResourceManager.GetString("transactGrObjectOutline", resourceCulture);
            }
        }
        
        public static string transactGrObjectOutlineModifyAll {
            get {
                return ResourceManager.GetString("transactGrObjectOutlineModifyAll", resourceCulture);
            }
        }
        
        public static string transactGrObjectOutlineModifyTopo {
            get {
                return ResourceManager.GetString("transactGrObjectOutlineModifyTopo", resourceCulture);
            }
        }
        
        public static string transactGrObjectOutlineUpdateFloors {
            get {
                return ResourceManager.GetString("transactGrObjectOutlineUpdateFloors", resourceCulture);
            }
        }
    }
}
