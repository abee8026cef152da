/*
 * View model for a panel offering two commands that insert or undo points. Each command stores the
 * requested follow-up in the shared IoC state as a PostAction and then simulates an Esc key press.
 * The stored value is what tells the two outcomes apart once Esc has been handled.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Properties;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddFaces.Down
{
    internal class AddFacesDownViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the handler to a local keeps the null check and the call on the same
            // delegate, even if the last subscriber detaches in between.
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if (propertyChanged == null)
                return;
            propertyChanged((object) this, new PropertyChangedEventArgs(propertyName));
        }
        public RelayCommand UndoPointsCommand
        {
            get
            {
                // A new command object is built each time the property is read.
                return new RelayCommand(new Action<object>(UndoPoints), null);
            }
        }

        public RelayCommand InsertPointsCommand
        {
            get
            {
                return new RelayCommand(new Action<object>(InsertPoints), null);
            }
        }

        private void InsertPoints(object obj)
        {
            // The PostAction is set before Esc is sent, so it is already in place when the key
            // press is processed.
            IoCContainer.CurrentState.PostAction = PostAction.PointsAreInserted;
            IoCContainer.PressKey.Esc();
        }

        private void UndoPoints(object obj)
        {
            IoCContainer.CurrentState.PostAction = PostAction.PointsAreUndoed;
            IoCContainer.PressKey.Esc();
        }
    }
}
