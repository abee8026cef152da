/*
 * Gives the window its Cancel and Finish commands and records whether the user finished rather
 * than cancelled.
 */
using EnvTopo.Entities.RevitViewNS.MVVM.View;

namespace EnvTopo.Entities.RevitViewNS.MVVM.VM
{
    public class VIewModel
    {
        private bool _isFinished;
        /// <summary>
        /// Each read builds a new command instance.
        /// </summary>
        public RelayCommand<IClosebale> CancelCommand => new RelayCommand<IClosebale>(Cancel);
        public RelayCommand<IClosebale> FinishCommand => new RelayCommand<IClosebale>(Finish);

        private void Finish(IClosebale obj)
        {
            _isFinished = true;
            obj.Close();
        }

        /// <summary>
        /// Closes without setting the flag, so IsFinished stays false.
        /// </summary>
        private void Cancel(IClosebale obj)
        {
            if (obj != null)
                obj.Close();
        }

        public VIewModel()
        {
            _isFinished = false;
        }

        public bool IsFinished()
        {
            return _isFinished;
        }
    }
}
