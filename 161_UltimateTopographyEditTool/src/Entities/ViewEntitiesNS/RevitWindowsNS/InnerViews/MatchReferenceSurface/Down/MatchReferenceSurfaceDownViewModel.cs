/*
 * A view model whose one command writes a follow-up action into the shared IoC state, simulates an
 * Esc key press, and then records which sender the Esc belongs to. Code elsewhere that reads this
 * shared state can tell why the Esc was issued.
 */
using System.ComponentModel;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.View;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Tests.ResultsViewNS.MVVM.ViewModel;


namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.MatchReferenceSurface.Down
{
    internal class MatchReferenceSurfaceDownViewModel : INotifyPropertyChanged
    {



        public event PropertyChangedEventHandler PropertyChanged;



        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {

            // Copying the delegate to a local first means that if the last subscriber detaches
            // between the null check and the call, no null reference is thrown.
            var handler = PropertyChanged;

            if (handler is not null)
            {

                handler(this, new PropertyChangedEventArgs(propertyName)); // Notify

            }

        }



        public RelayCommand InsertPointsCommand
        {
            get { return (new RelayCommand(InsertPoints, null)); }
        }



        private void InsertPoints(object obj)
        {

            // The follow-up action is stored before the key press is sent.
            IoCContainer.CurrentState.PostAction = PostAction.SelectReferenceSurfaceToMatch;

            IoCContainer.PressKey.Esc();
            IoCContainer.CurrentState.EscSender = EscSender.NonValidMarkedToposolidClicked;

        }



        public MatchReferenceSurfaceDownViewModel()
        {
        }



    }



}
