/*
 * A Freezable that carries one object through its Data dependency property, so a binding set on
 * the proxy can be read by other bindings that refer to it as a resource.
 */
using System.Windows;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities
{
    /// <summary>
    /// 用于绑定数据
    /// </summary>
    public class BindingProxy : Freezable
    {

        /// <summary>
        /// Freezable requires this factory for cloning. It returns an empty proxy.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }

        public static readonly DependencyProperty DataProperty =
                DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy),
                new PropertyMetadata(null));

        /// <summary>
        /// 数据
        /// </summary>
        public object Data
        {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }


    }
}
