/*
 * A WPF dialog that fills two labels with fixed Japanese notice text once it has loaded, opens its
 * hyperlink's address when the link is clicked, and closes on the OK button.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SetProjectBasePoint
{
    /// <summary>
    /// DialogWithLink.xaml の相互作用ロジック
    /// </summary>
    public partial class DialogWithLink : Window
    {
        public DialogWithLink()
        {
            this.Icon = (ImageSource)MultiLan.ResourceConfigurator.Icon;
            this.InitializeComponent();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            string firstMes = null;
            firstMes = 
                "このプログラムはmGroup(http://www.selvivia.com/valtavan/)が作成した"
                + System.Environment.NewLine
                + "基準点取り込みプログラム(NoReload版)を再編成して作成したものです。"
                + System.Environment.NewLine
                + "Revitの点群解析ツールが使用するPTSファイルを再編成して作成したPTZファイルを読み込みます。";

            this.lblFirst.Content = firstMes;
            this.lblLast.Content = "ご利用される前に必ずプロジェクトのバックアップを作成してください。";

        }
        private void link_Click(object sender, RoutedEventArgs e)
        {
            // Starts a process from the hyperlink's NavigateUri text, so the system picks the
            // handler for that address.
            Process.Start(link.NavigateUri.ToString());
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // No DialogResult is set first, so a ShowDialog caller gets false.
            this.Close();
        }
    }
}
