/*
 * Progress window whose bar gets its start value, minimum and maximum at construction and is then
 * moved by UpdateStatus. JobCompleted closes it, and the Closing handler sets ProcessCancelled,
 * which the caller can read to learn the window has gone.
 */
using System.Windows;
using MultiLan;

namespace PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ChildViews
{
    /// <summary>
    /// Interaction logic for RPCLoader.xaml
    /// </summary>
    public partial class RPCLoader : Window
    {
        /// <summary>
        /// Starts false; only the Closing handler sets it to true.
        /// </summary>
        private bool cancel;

        public RPCLoader(int start, int min, int max)
        {
            InitializeComponent();
            this.Icon = ResourceConfigurator.Icon;
            ProgressBar.Value = start;
            ProgressBar.Minimum = min;
            ProgressBar.Maximum = max;
        }

        public bool ProcessCancelled
        {
            get { return cancel; }
            set { cancel = value; }
        }          

        private int _percentage;
        private int Percentage
        {
            get
            {
                return _percentage;
            }
            set
            {
                _percentage = value;
            }
        }

        private string _labelcontent;
        private string LabelContent
        {
            get
            {
                return _labelcontent;
            }
            set
            {
                _labelcontent = value;
            }
        }

        public void UpdateStatus(int percentage)
        {
            Percentage = percentage;

            // Dispatcher.Invoke runs DoEvents synchronously on the window's thread at Background
            // priority, so the stored Percentage reaches the bar even when UpdateStatus is called
            // from another thread.
            this.Dispatcher.Invoke((DoEventsCallback)DoEvents,
               System.Windows.Threading.DispatcherPriority.Background);
        }

        public void DoEvents()
        {
            ProgressBar.Value = Percentage;
        }

        public void JobCompleted()
        {
            this.Close();
        }

        #region Event Handlers

        void ProgressWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ProcessCancelled = true;
        }

        #endregion

        #region delegates
        private delegate void DoEventsCallback();
        #endregion
    }
}
