/*
 * Holds a comment string for binding. Every Text assignment raises PropertyChanged for "Text",
 * even when the value is unchanged.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.TypePropertiesViewNS.ViewEntities
{
    public class EnvComment : INotifyPropertyChanged
    {
        private string text;
        public event PropertyChangedEventHandler PropertyChanged;

        public string Text
        {
            get => text;
            set
            {
                text = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// When called with no argument, CallerMemberName supplies the calling property's name.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
