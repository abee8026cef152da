/*
 * A progress window whose bar takes its start value and range from the constructor and is then
 * advanced by UpdateStatus until JobCompleted closes it. UpdateStatus keeps the value in
 * Percentage and runs DoEvents synchronously through the window's Dispatcher, so the bar is always
 * written on the UI thread. OnProcessProgressFormClosing sets ProcessCancelled to true.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using MultiLan;

namespace PlantMixParameterSettings.PlantMixParameterWPF
{
    public partial class FamilyLoaderProgress : Window
    {
        private delegate void ProgressUpdater();

        public FamilyLoaderProgress(int start, int min, int max)
        {
            InitializeComponent();
            Icon = ResourceConfigurator.Icon;
            progressBar.Value = start;
            progressBar.Minimum = min;
            progressBar.Maximum = max;
        }

        public bool ProcessCancelled { get; set; }

        private int Percentage { get; set; }

        public void UpdateStatus(int percentage)
        {
            Percentage = percentage;
            // Invoke blocks until DoEvents has run, and Background priority queues it behind
            // pending rendering and input work.
            Dispatcher.Invoke(new ProgressUpdater(DoEvents), DispatcherPriority.Background);
        }

        public void DoEvents()
        {
            progressBar.Value = Percentage;
        }

        public void JobCompleted()
        {
            Close();
        }

        private void OnProcessProgressFormClosing(object sender, CancelEventArgs e)
        {
            ProcessCancelled = true;
        }
    }
}
