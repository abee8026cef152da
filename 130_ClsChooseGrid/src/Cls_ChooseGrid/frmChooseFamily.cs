/*
 * Shows a dialog for choosing one element from a list the caller supplies. The constructor stores
 * the list and the Revit document, the Load handler wraps each element in a symInfo item and fills
 * the drop-down list, and the caller reads elId after the dialog returns OK.
 */
#region "Import"

using Autodesk.Revit.DB;
using CheckMulti;
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.Windows.Forms;


    #endregion

    #region "Code"

    namespace Cls_ChooseGrid
    {
        public partial class frmChooseFamily
        {


    #region "Variables & Objects"

    private List<Element> symlst;
    private Document Rvt_Doc;

    #endregion

    #region "Constructors & Destructors"

        public frmChooseFamily( List<Element> lst, Document _Rvt_Doc)
        {
            // Subscribing before the fields are assigned is fine because Load fires only when the
            // form is first shown, and by then symlst and Rvt_Doc are set.
            Load += frmChooseFamily_Load;
            InitializeComponent();
            symlst = lst;
            Rvt_Doc = _Rvt_Doc;
        }

    #endregion

    #region "Properties"

        public ElementId elId
        {
            get
            {
                // Tries SelectedValue first, then falls back to the item at SelectedIndex; an
                // empty list or no selection yields null.
                if (!Information.IsNothing(cmbFamily.SelectedValue))
                {
                    return ((Mdl_ChooseGrid.symInfo)cmbFamily.SelectedValue).Id;
                }
                else if (cmbFamily.Items.Count == 0)
                {
                    return default;
                }
                else if (cmbFamily.SelectedIndex == -1)
                {
                    return default;
                }
                else
                {
                    return ((Mdl_ChooseGrid.symInfo)cmbFamily.Items[cmbFamily.SelectedIndex]).Id;
                }
            }

            set
            {
                ElementId id = (ElementId)cmbFamily.SelectedValue;
            }
        }

    #endregion

    #region "Event Handlers"

        private void frmChooseFamily_Load(object sender, EventArgs e)
        {
            // Set Icon
            Icon = MultiLan.ResourceConfigurator.WinIcon;
            Text = LocalMultiLan.Instance.Translate("Chọn Family Gridlines...");
            btnCancel.Text = LocalMultiLan.Instance.Translate("Hủy bỏ");
            lbGridType.Text = LocalMultiLan.Instance.Translate("Tên Family Gridlines:");
            btnOk.Text = LocalMultiLan.Instance.Translate("Lựa chọn");
            // Items are added in the order of symlst, so combo index i holds the wrapper for
            // symlst[i].
            foreach (Element symbol in symlst)
            {
                var itm = new Mdl_ChooseGrid.symInfo(symbol, Rvt_Doc, true);
                cmbFamily.Items.Add(itm);
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // OK sets DialogResult only when a list was given; otherwise the click leaves the
            // dialog open. The Cancel result comes from the button's designer setting.
            if (!Information.IsNothing(symlst))
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

    #endregion
}
    #endregion
}
