/*
 * Holds a comment text for WPF data binding. Every assignment to Text raises PropertyChanged, even
 * when the value is unchanged.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.TypePropertiesViewNS.ViewEntities
{
    public class EnvComment : INotifyPropertyChanged
    {
        private string text;

        public string Text
        {
            get => text;
            set
            {
                text = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the setter passes no argument.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
