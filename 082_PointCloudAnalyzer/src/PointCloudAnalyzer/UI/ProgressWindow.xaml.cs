/*
 * Shows a draggable progress window placed over Revit, and lets long-running code push a status
 * text, a maximum and a current value into it. Each public update method first stores its argument
 * in a field. It then runs a cached delegate on the window's dispatcher, which copies that field
 * into the control. Because Invoke is synchronous, a caller on any thread waits until the UI has
 * taken the value. The cancel button only raises IsCanceled, which the working code must poll.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using Autodesk.Revit.UI;
using System.Windows.Threading;
using Autodesk.Revit.UI.Events;
using MultiLan;
using System.Reflection;

namespace PointCloudAnalyzer.UI
{
    /// <summary>
    /// ProgressWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ProgressWindow : Window
    {
        /// <summary>
        /// Set only by the cancel button and never reset here.
        /// </summary>
        public bool IsCanceled = false;
        private string _status = string.Empty;
        private int _value = 0;
        private int _sectionsCount = 0;

        /// <summary>
        /// Built once in the constructor, so each update reuses the same delegate.
        /// </summary>
        private Action _doEventStatus;
        private Action _doEventProgressBar;
        private Action _setProgressBarData;

        public ProgressWindow(UIApplication uiapp)
        {
            InitializeComponent();

            Title = Localizer.Translate(ResourceStrings.ok(1498861375));

            SetIcon();

            WindowHelper.PositionWindowOverRevit(uiapp, this);

            _doEventStatus = new Action(DoEventStatus);
            _doEventProgressBar = new Action(DoEventProgressBar);
            _setProgressBarData = new Action(SetProgressBarData);
        }

        /// <summary>
        /// 设置图标
        /// </summary>
        private void SetIcon()
        {
            this.Icon = ResourceConfigurator.Icon;
            // Falls back to the assembly's embedded logo when no shared icon is configured. A
            // failed load is swallowed and leaves the window without an icon.
            if (this.Icon == null)
            {
                try
                {
                    string resource = Assembly.GetExecutingAssembly().GetName().Name;
                    this.Icon = new BitmapImage(new Uri("pack://application:,,,/" + resource + ";component/UI/Resources/Image/detail_logo.png"));
                }
                catch { }
            }
        }
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so other buttons are ignored.
            if (e.LeftButton.Equals(MouseButtonState.Pressed))
            {
                this.DragMove();
            }
        }

        public void SetProgressBarData(int sectionsCount)
        {
            try
            {
                // The count becomes the bar's Maximum, and later UpdateProgressBar values are read
                // against it. With 40 sections, a value of 10 shows a quarter-full bar.
                _sectionsCount = sectionsCount;
                //更新进度条。
                this.Dispatcher.Invoke(_setProgressBarData, System.Windows.Threading.DispatcherPriority.Render);
            }
            catch { }
        }
        public void UpdateStatus(string status)
        {
            try
            {
                _status = status;
                // Invoke blocks until the UI thread runs the delegate at Render priority. Any
                // exception is swallowed, so the caller's work continues without the update.
                this.Dispatcher.Invoke(_doEventStatus, System.Windows.Threading.DispatcherPriority.Render);
            }
            catch { }
        }
        public void UpdateProgressBar(int value)
        {
            try
            {
                _value = value;
                this.Dispatcher.Invoke(_doEventProgressBar, System.Windows.Threading.DispatcherPriority.Render);
            }
            catch { }
        }

        public void DoEventStatus()
        {
            statusTextBlock.Text = _status;
        }
        public void DoEventProgressBar()
        {
            progressBar.Value = _value;
        }

        public void SetProgressBarData()
        {
            this.progressBar.Maximum = this._sectionsCount;
            // Turning off indeterminate mode is what makes Value against Maximum show as a fill
            // level.
            this.progressBar.IsIndeterminate = false;
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            //取消创建
            IsCanceled = true;
            WindowHelper.PressEscape(true);
        }
    }
}
