/*
 * A Freezable that holds one Data value, so resources outside the visual tree can bind through it.
 */
using System.Windows;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities
{
    public class BindingProxy : Freezable
    {
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new PropertyMetadata(null));

        /// <summary>
        /// Freezable cloning calls this, so it must return a new BindingProxy.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }

        public object Data
        {
            get => GetValue(DataProperty);
            set => SetValue(DataProperty, value);
        }
    }
}
