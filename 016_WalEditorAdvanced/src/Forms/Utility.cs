namespace WalEditorAdvanced.Forms
{
    internal static class Utility
    {
        /// <summary>
        /// Shows the progress window without blocking; the external event that rebuilds the walls
        /// closes it when it ends.
        /// </summary>
        internal static frmProgress RunForm()
        {
            var form = new frmProgress();
            form.Show();
            return form;
        }
    }
}
