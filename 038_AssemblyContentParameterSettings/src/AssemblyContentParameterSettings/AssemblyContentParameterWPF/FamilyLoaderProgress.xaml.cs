using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;

namespace AssemblyContentParameterSettings.AssemblyContentParameterWPF
{
    /// <summary>
    /// The window shows the progress of family load from address to address.
    /// </summary>
    public partial class FamilyLoaderProgress : Window
    {
        //Fields
        private bool _processCancelled = false;
        private int _processPercentage;
        private string message;

        /// <summary>
        /// This is public constructor of the class.
        /// Sets the frame of the ProgressBar.
        /// </summary>
        public FamilyLoaderProgress(int start, int min, int max)
        {
            // Controls must exist before the progress bar range is set below.
            InitializeComponent();
            var assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
            this.Icon = (System.Windows.Media.ImageSource)MultiLan.ResourceConfigurator.Icon;

            // Value is set before Minimum and Maximum, so WPF clamps it to the range in force at
            // that moment, the default 0 to 100.
            this.LoadingProgressBar.Value = start;
            this.LoadingProgressBar.Minimum = min;
            this.LoadingProgressBar.Maximum = max;
        }
        /// <summary>
        /// This is a public boulean property that indicates
        /// wether the progress has been cancelled by user.
        /// </summary>
        public bool ProcessCancelled
        {
            get { return _processCancelled; }
            set { _processCancelled = value; }
        }
        /// <summary>
        /// Private variable that holds precentage value.
        /// </summary>
        private int _ProcessPercentage
        {
            get { return _processPercentage; }
            set { _processPercentage = value; }
        }
        /// <summary>
        /// Private variable that holds the status message to be displayed.
        /// </summary>
        private string _Message
        {
            get { return message; }
            set { message = value; }
        }

        /// <summary>
        /// This method updates the progress bar to display the I level of total loads are completed.
        /// </summary>
        /// <param name="percentage"></param>
        public void UpdateStatus(int percentage)
        {
            _ProcessPercentage = percentage;
            // Invoke blocks the caller until the bar is updated; Background priority lets pending
            // rendering run first, so each step becomes visible during a long load.
            this.Dispatcher.Invoke(new UpdateDelegate(DoEvents), DispatcherPriority.Background);
        }
        /// <summary>
        /// Applies the stored percentage to the progress bar.
        /// </summary>
        public void DoEvents()
        {
            // Reads the percentage stored by UpdateStatus; calling this alone shows whatever value
            // was set last.
            this.LoadingProgressBar.Value = _ProcessPercentage;
        }
        /// <summary>
        /// Delegate for work method
        /// </summary>
        private delegate void UpdateDelegate();

        /// <summary>
        /// Called when process is complete.
        /// </summary>
        public void JobCompleted()
        {
            // Closing raises Window_Closing, so ProcessCancelled also becomes true on normal
            // completion.
            this.Close();
        }
        /// <summary>
        /// Notes that the process has been cancelled.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Any close, by the user or by JobCompleted, sets this flag; the window does not
            // cancel the close.
            this.ProcessCancelled = true;
        }
    }
}
