namespace Terracing.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Terracing.Properties.lang", typeof(lang).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью данного класса ресурса со строгой типизацией.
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
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Применить.
        /// </summary>
        public static string buttonContentApply {
            get {
                return ResourceManager.GetString("buttonContentApply", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отменить.
        /// </summary>
        public static string buttonContentCancel {
            get {
                return ResourceManager.GetString("buttonContentCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Потолок.
        /// </summary>
        public static string cbItemCeiling {
            get {
                return ResourceManager.GetString("cbItemCeiling", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Перекрытие.
        /// </summary>
        public static string cbItemFloor {
            get {
                return ResourceManager.GetString("cbItemFloor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Крыша.
        /// </summary>
        public static string cbItemRoof {
            get {
                return ResourceManager.GetString("cbItemRoof", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбите поверхности.
        /// </summary>
        public static string msgSelectSourceElements {
            get {
                return ResourceManager.GetString("msgSelectSourceElements", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Категория.
        /// </summary>
        public static string tbCategory {
            get {
                return ResourceManager.GetString("tbCategory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Округление высоты (по умолчанию 0.1).
        /// </summary>
        public static string tbHeightRoundOff {
            get {
                return ResourceManager.GetString("tbHeightRoundOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Смещение от нижней отметки ступени (по умолчанию 0.0).
        /// </summary>
        public static string tbOffsetFromStepElevation {
            get {
                return ResourceManager.GetString("tbOffsetFromStepElevation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Перекрытие перекрытий (по умолчанию 1.0).
        /// </summary>
        public static string tbOverlapping {
            get {
                return ResourceManager.GetString("tbOverlapping", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Шаг ступени.
        /// </summary>
        public static string tbTerracingStep {
            get {
                return ResourceManager.GetString("tbTerracingStep", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тип.
        /// </summary>
        public static string tbTypeName {
            get {
                return ResourceManager.GetString("tbTypeName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Среда.
        /// </summary>
        public static string titleEnvironment {
            get {
                return ResourceManager.GetString("titleEnvironment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Создание террас с ступенчатым уклоном.
        /// </summary>
        public static string titleTerracingSlope {
            get {
                return ResourceManager.GetString("titleTerracingSlope", resourceCulture);
            }
        }
    }
}
