namespace EnvFtt
{
    namespace My.Resources
    {
        /// <summary>
        ///   Localized strings, etc.
        /// </summary>
        // StronglyTypedResourceBuilder генерирует класс автоматически с помощью такого средства, как ResGen
        // или Visual Studio.
        // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
        // с параметром /str или перестройте свой проект VS.
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), global::System.Diagnostics.DebuggerNonUserCodeAttribute(), global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(), global::Microsoft.VisualBasic.HideModuleNameAttribute()]
        internal sealed class Resources
        {
            private static global::System.Resources.ResourceManager resourceMan;
            private static global::System.Globalization.CultureInfo resourceCulture;

            /// <summary>
            ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
            /// </summary>
            [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
            internal static global::System.Resources.ResourceManager ResourceManager
            {
                get
                {
                    if (object.ReferenceEquals((object)resourceMan, (object)null))
                    {
                        global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("EnvFtt.Resources", typeof(Resources).Assembly);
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
            internal static global::System.Globalization.CultureInfo Culture
            {
                get
                {
                    return resourceCulture;
                }
                set
                {
                    resourceCulture = value;
                }
            }
        }
    }
}
