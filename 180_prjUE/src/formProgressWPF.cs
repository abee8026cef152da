/*
 * Shows a progress window that keeps a callback plus the Revit transaction and transaction group
 * its creator passes in. Pressing cancel hands both of them back to that callback and then closes
 * the window, so the callback decides what happens to the transactions.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using MultiLan;
using Microsoft.VisualBasic.CompilerServices;

namespace prjUE
{
    [DesignerGenerated]
    public partial class formProgressWPF : Window
    {
        private mFunction.delegSub df;

        private Transaction TransTemp;

        private TransactionGroup GroupTrans;

        public formProgressWPF(mFunction.delegSub dff, Transaction TransTemp, TransactionGroup GroupTrans)
        {
            InitializeComponent();
            System.Reflection.Assembly executingAssemblyName = System.Reflection.Assembly.GetExecutingAssembly();
            string appname = executingAssemblyName.GetName().Name;
            Icon = (System.Windows.Media.ImageSource)ResourceConfigurator.Icon;
            df = dff;
            this.TransTemp = TransTemp;
            this.GroupTrans = GroupTrans;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // The callback runs first, so it gets the transactions before the window closes.
            df(TransTemp, GroupTrans);
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
