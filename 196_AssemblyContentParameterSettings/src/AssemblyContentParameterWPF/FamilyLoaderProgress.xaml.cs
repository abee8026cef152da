/*
 * A progress window for a long job run by the caller. The constructor sets the bar's value and
 * range. The caller then calls UpdateStatus, which stores the value and synchronously dispatches
 * DoEvents at Background priority to copy it onto the bar. FamilyLoaderProgress_Closing sets
 * ProcessCancelled, which the caller can poll to stop. JobCompleted closes the window.
 */
using System.Windows;
using System.Windows.Threading;
using System.Reflection;

namespace AssemblyContentParameterSettings.AssemblyContentParameterWPF {
    public partial class FamilyLoaderProgress : Window {
        private delegate void UpdateDelegate();
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
        private bool _processCancelled = false;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _progress = 0;

        public FamilyLoaderProgress(int start, int min, int max) {
            InitializeComponent();
            _ = Assembly.GetExecutingAssembly().GetName().Name;
            Icon = MultiLan.ResourceConfigurator.Icon;
            progressBar.Value = start;
            progressBar.Minimum = min;
            progressBar.Maximum = max;
        }

        public bool ProcessCancelled
        {
            get { return _processCancelled; }
            set { _processCancelled = value; }
        }
        
        private int GetProgress() {
            return _progress;
        }
        
        private void SetProgress(int value) {
            _progress = value;
        }
        
        public void UpdateStatus(int percentage) {
            SetProgress(percentage);
            // Invoke is synchronous, and at Background priority queued higher-priority dispatcher
            // work such as layout and rendering runs first, so the bar can repaint between calls.
            Dispatcher.Invoke(new FamilyLoaderProgress.UpdateDelegate(DoEvents), DispatcherPriority.Background, new object[0]);
        }

        public void DoEvents() {
            progressBar.Value = GetProgress();
        }

        public void JobCompleted() {
            Close();
        }
        
        private void FamilyLoaderProgress_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            ProcessCancelled = true;
        }
    }
}
