using MultiLan;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;

namespace PlantMixParameterSettings.PlantMixParameterWPF
{
    /// <summary>
    /// Interaction logic for FamilyLoaderProgress.xaml
    /// </summary>
    public partial class FamilyLoaderProgress : Window
    {
        /// <summary>
        /// The _process cancelled/>
        /// </summary>
        private bool _processCancelled = false;
        /// <summary>
        /// Last value passed to UpdateStatus, kept so the dispatcher callback can read it without
        /// arguments.
        /// </summary>
        private int percentage;
        /// <summary>
        /// Initializes a new instance of the <see cref="FamilyLoaderProgress"/> class
        /// </summary>
        /// <param name="start">the start of process</param>
        /// <param name="min">the minimum value ot progress bar</param>
        /// <param name="max"> the maximum value of progress bar</param>
        public FamilyLoaderProgress(int start, int min, int max)
        {
            // Minimum and Maximum are set after Value, so the start value is coerced against the
            // default 0 to 100 range first and may be clipped.
            InitializeComponent();
            string executeAssembly = Assembly.GetExecutingAssembly().GetName().Name;
            this.Icon = ResourceConfigurator.Icon;
            progressBar.Value = start;
            progressBar.Minimum = min;
            progressBar.Maximum = max;




        }

        /// <summary>
        /// Gets a value indicating whether [process cancelled]
        /// </summary>
        public bool ProcessCancelled
        {
            get
            {
                return _processCancelled;
            }
            set
            {
                this._processCancelled = value;
            }
        }


        /// <summary>
        /// Event Handler for closing the window
        /// </summary>
        /// <param name="sender">An Object that contains data about the event </param>
        /// <param name="e"> the e<see cref="CancelEventArgs"/></param>
        private void Window_Closing(
        object sender, CancelEventArgs e)
        {
            // Any close, including JobCompleted, sets this flag, so it does not by itself tell a
            // user cancel from a finished job.
            ProcessCancelled = true;
        }

        public void UpdateStatus(int percentage)
        {
            this.percentage = percentage;
            // Synchronous invoke at Background priority lets pending input and render work run
            // first, so the bar repaints and a close click is seen during a long loop.
            this.Dispatcher.Invoke(new UpdateCallback(DoEvents), DispatcherPriority.Background);
        }

        public void DoEvents()
        {
            progressBar.Value = this.percentage;
        }

        public void JobCompleted()
        {
            // Raises Window_Closing, which sets ProcessCancelled to true.
            this.Close();
        }

        private delegate void UpdateCallback();
    }
}
