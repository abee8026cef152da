/*
 * Exposes a bindable command for the down tab that requests point insertion. It records a pending
 * action in shared state, sends an Esc key press, and then records who sent that Esc.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.General;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.LabelNames.Down;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.LabelNames.Up;
using UltimateTopographyEditTool.Entities.CommonToolsNS.IsoLinesNS.New;
using UltimateTopographyEditTool.Entities.TopoPointNS;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.MatchReferenceSurface.Down //làm việc ở tab down
{
    internal class MatchReferenceSurfaceDownViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Each read of this property builds a new RelayCommand around InsertPoints, with null as
        /// its second argument.
        /// </summary>
        public RelayCommand InsertPointsCommand
        {
            get
            {
                return new RelayCommand(InsertPoints, null);
            }
        }

        /// <summary>
        /// The command parameter is ignored. The method only writes to IoCContainer.CurrentState
        /// and triggers an Esc press through IoCContainer.PressKey.
        /// </summary>
        private void InsertPoints(object obj)
        {
            IoCContainer.CurrentState.PostAction = Common.EnumsNS.PostAction.InsertPoints;
            IoCContainer.PressKey.Esc();
            // EscSender is assigned after Esc() returns, whereas PostAction is set before it.
            IoCContainer.CurrentState.EscSender = Common.EnumsNS.EscSender.DoInsertPoints;
        }

    }
}
