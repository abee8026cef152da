/*
 * Provides a dialog for editing ramp arrow settings stored in a Revit document. On Load it fills
 * the line-type list from the line styles a temporary model line accepts, then reads saved values
 * through ClRampArrowDataStorage inside a transaction and converts the stored size from internal
 * feet to project length units. OK and Apply both run save, which validates the angle, size and
 * line type and writes the fields back in a new transaction; Apply then calls
 * RampArrow.CreateLines.UpdateRampArrow by reflection. Decimal text is moved between '.' and the
 * culture's separator by ReplaceValue, ReplaceTextBox and ReplaceTextBoxToPoint, while
 * clOldConnector parses and formats lengths. The isFootInMeter flag is set only by edits made
 * after Load, and it decides whether save rewrites the stored size.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using RampArrowSettings.Common.MultilangManagerNS;
using Form = System.Windows.Forms.Form;
using TaskDialog = Autodesk.Revit.UI.TaskDialog;

namespace RampArrowSettings
{
    public partial class frmRampArrowSettings : Form
    {
        private string RV;

        private Document cdoc;

        /// <summary>
        /// Becomes true on the first edit of the size box after Load; save rewrites ArrowSectionX
        /// only when it is set, so an untouched size keeps its stored value.
        /// </summary>
        private bool isFootInMeter;

        public string lineId;

        private string unitLength;

        private clArrowInfoFromVB arrInfo;

        public frmRampArrowSettings(Document docum, string RevitVersion, CultureInfo cult)
        {
            // The designer's control handlers are attached by their setters during
            // InitializeComponent, so only Load is hooked here.
            Load += frmRampArrowSettings_Load;
            RV = "15";
            isFootInMeter = false;
            // Initialised before InitializeComponent, which takes the form icon from
            // MultiLangManager.GetIcon.
            MultiLangManager.Init();
            System.Threading.Thread.CurrentThread.CurrentUICulture = cult;
            System.Threading.Thread.CurrentThread.CurrentCulture = cult;
            cdoc = docum;
            if (Operators.CompareString(RevitVersion, "2015", false) == 0)
            {
                RevitVersion = "2014";
            }

            unitLength = RevitVersion;
            InitializeComponent();
        }

        private void txtSizeArrow_TextChanged(object sender, EventArgs e)
        {
            isFootInMeter = true;
        }
        // Приватные методы
        private void frmRampArrowSettings_Load(object sender, EventArgs e)
        {
            GetLineTypeLabel().Text = MultiLangManager.GetValue(MultiLangKey.LbLineTypeText);
            GetShowArrowsLabel().Text = MultiLangManager.GetValue(MultiLangKey.LbShowArrowsBeforeLandingText);
            GetCombineLabel().Text = MultiLangManager.GetValue(MultiLangKey.LbCombineMultipleArrowsText);
            GetExtensionLabel().Text = MultiLangManager.GetValue(MultiLangKey.LbExtentionToBoundaryText);
            GetAngleLabel().Text = MultiLangManager.GetValue(MultiLangKey.LbArrowAngleText);
            GetApplyButton().Text = MultiLangManager.GetValue(MultiLangKey.BtnApplyText);
            GetCancelButton().Text = MultiLangManager.GetValue(MultiLangKey.BtnCancelText);
            GetOkButton().Text = MultiLangManager.GetValue(MultiLangKey.BtnOkText);
            Text = MultiLangManager.GetValue(MultiLangKey.CaptionRampArrowSettings);
            GetSizeLabel().Text = MultiLangManager.GetValue(MultiLangKey.LbArrowSizeText);
            // Filled before the settings transaction starts, because GetLineStyleNames opens and
            // rolls back its own transaction and Revit transactions cannot be nested.
            fillCombo();
            var transaction = new Transaction(cdoc, MultiLangManager.GetValue(MultiLangKey.TransactSaveSettingsText));
            transaction.Start();
            var rampArrowDataStorage = new ClRampArrowDataStorage(cdoc);
            var sTypeNameLine = rampArrowDataStorage.ReadField("sTypeName", string.Empty);
            // The angle box holds the stored degree text and defaults to 100.
            GetAngleTextBox().Text = rampArrowDataStorage.ReadField("ArrowSectionY", "100");
            var text = rampArrowDataStorage.ReadField("ArrowSectionX", "1.5");
            // The stored size is read with either ',' or '.', converted from internal feet to
            // project length units and rounded to three places; for example, the default "1.5" in
            // a millimetre project gives 457.2.
            text = Math.Round(convertFromFeetToUnits(cdoc, Convert.ToDouble(ReplaceValue(text))), 3, MidpointRounding.AwayFromZero).ToString().Replace(',', '.');
            var clOldConnector = new clOldConnector(cdoc);
            GetSizeTextBox().Text = clOldConnector.ChangeTextToExternalUnitFormat(text, cdoc.GetUnits(), InternalUnitType.Length);
            // Setting Checked raises the attached CheckedChanged handlers, so a true
            // UseFilledStyle disables the angle box.
            GetExtensionCheckBox().Checked = rampArrowDataStorage.ReadBoolField("UseFilledStyle", false);
            GetShowArrowsCheckBox().Checked = rampArrowDataStorage.ReadBoolField("ViewProjection", false);
            // Set after ViewProjection, so when UnionArrows is true, cbUnion_CheckedChanged forces
            // the show-arrows box checked and disabled regardless of its stored value.
            GetCombineCheckBox().Checked = rampArrowDataStorage.ReadBoolField("UnionArrows", false);
            transaction.Commit();
            // The combo is sorted, so this default is the alphabetically first style, and it stays
            // selected when no item matches the stored name.
            if (GetLineTypeCombo().Items.Count > 0)
            {
                GetLineTypeCombo().Text = Conversions.ToString(GetLineTypeCombo().Items[0]);
            }

            int num = checked(GetLineTypeCombo().Items.Count - 1);
            for (int i = 0; i <= num; i = checked(i + 1))
            {
                // Each item is compared case-sensitively with the stored sTypeName, and the first
                // match replaces the default.
                if (!Operators.ConditionalCompareObjectEqual(GetLineTypeCombo().Items[i], sTypeNameLine, false))
                {
                    continue;
                }

                GetLineTypeCombo().Text = Conversions.ToString(GetLineTypeCombo().Items[i]);
                break;
            }

            // Attached last so that the size text set above does not count as an edit.
            GetSizeTextBox().TextChanged += txtSizeArrow_TextChanged;
        }
        /// <summary>
        /// Builds a new clArrowInfoFromVB from the current control values on each access; reading
        /// ArSize here also rewrites the size box text.
        /// </summary>
        public clArrowInfoFromVB GetArrowInfo => new clArrowInfoFromVB(LineType, ArSize, ArAngle, bShowArrowsBeforeLanding, bExtentionToBoundary, bCombineMultipleArrows);
        public double ArAngle
        {
            get
            {
                // Parses the degree text in the current culture after ReplaceValue and converts it
                // to radians, so "45" gives about 0.7854; text that cannot be parsed yields
                // 0.17453292519943295, which is 10 degrees in radians.
                double result = double.TryParse(Conversions.ToString(ReplaceValue(GetAngleTextBox().Text)), out var result2) ? ((result2 * Math.PI) / 180.0) : 0.17453292519943295;
                return result;
            }
        }

        public double ArSize
        { 
            get
            {
                double num = 0.0;
                var txt = GetSizeTextBox();
                // Normalises the box to '.' decimals in place before parsing; SetSizeTextBox with
                // the same box detaches and reattaches its LostFocus handler, leaving one
                // subscription.
                ReplaceTextBoxToPoint(ref txt);
                SetSizeTextBox(txt);
                // clOldConnector parses the text as a length into num, and a failed parse gives
                // 0.0.
                double result = new clOldConnector(cdoc).TryParse(GetSizeTextBox().Text, cdoc.GetUnits(), InternalUnitType.Length, ref num) ? num : 0.0;
                return result;
            }
        }
        public void ReplaceTextBoxToPoint(ref TextBox txt)
        {
            // Every occurrence of the culture's currency decimal separator and of ',' becomes '.',
            // so "1,5" reads "1.5" under any culture.
            char currencyDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator[0];
            txt.Text = txt.Text.Replace(Conversions.ToString(currencyDecimalSeparator), ".").Replace(',', '.');
        }
        public string LineType => GetLineTypeCombo().Text;
        public bool bExtentionToBoundary => GetExtensionCheckBox().Checked;
        public bool bShowArrowsBeforeLanding => GetShowArrowsCheckBox().Checked;
        public bool bCombineMultipleArrows => GetCombineCheckBox().Checked;
        private void btnOk_Click(object sender, EventArgs e)
        {
            // The dialog closes with OK only after save validates and writes; on failure it stays
            // open with focus on the field that failed.
            if (save())
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }
        public bool save()
        {
            // num starts at 10.0 so that when the angle box is disabled and skipped, the range
            // check below still passes.
            var resultHeight = 0.0;
            var isSaved = false;
            double num = 10.0;
            if (GetExtensionCheckBox().Checked == false)
            {
                // The angle text is converted to the culture separator first, because
                // double.TryParse uses the current culture.
                ReplaceTextBox(GetAngleTextBox());
                if (double.TryParse(GetAngleTextBox().Text, out num) == false)
                {
                    var mainText = MultiLangManager.GetValue(MultiLangKey.MsgCaptionMessage);
                    var commonText = MultiLangManager.GetValue(MultiLangKey.MsgInputCorrectValueText);
                    TaskDialog.Show(mainText, commonText);
                    GetAngleTextBox().Focus();
                    return false;
                }
            }

            // The checks run in a fixed order: angle parse, size parse, angle range, then empty
            // line type. Only the first failure is shown.
            if (new clOldConnector(cdoc).TryParse(GetSizeTextBox().Text, cdoc.GetUnits(), InternalUnitType.Length, ref resultHeight) == false)
            {
                var mainText = MultiLangManager.GetValue(MultiLangKey.MsgCaptionMessage);
                var commonText = MultiLangManager.GetValue(MultiLangKey.MsgInputCorrectValueText);
                TaskDialog.Show(mainText, commonText);
                GetSizeTextBox().Focus();
                isSaved = false;
            }
            else if (!(num >= 10.0 && num <= 120.0))
            {
                // Reached when the angle is outside 10 to 120 inclusive, for example 5 or 150.
                var mainText = MultiLangManager.GetValue(MultiLangKey.MsgCaptionMessage);
                var commonText = MultiLangManager.GetValue(MultiLangKey.MsgInputCorrectValueText);
                TaskDialog.Show(mainText, commonText);
                GetAngleTextBox().Focus();
                isSaved = false;
            }
            else if (Operators.CompareString(GetLineTypeCombo().Text, string.Empty, false) == 0)
            {
                var mainText = MultiLangManager.GetValue(MultiLangKey.MsgCaptionMessage);
                var commonText = MultiLangManager.GetValue(MultiLangKey.MsgInputCorrectValueText);
                TaskDialog.Show(mainText, commonText);
                GetLineTypeCombo().Focus();
                isSaved = false;
            }
            else
            {
                // All fields are written in one transaction, and ArrowSectionY keeps the angle box
                // text in degrees.
                var transaction = new Transaction(cdoc, MultiLangManager.GetValue(MultiLangKey.TransactSaveSettingsText));
                transaction.Start();
                var rampArrowDataStorage = new ClRampArrowDataStorage(cdoc);
                rampArrowDataStorage.WriteField("sTypeName", GetLineTypeCombo().Text);
                rampArrowDataStorage.WriteField("ArrowSectionY", GetAngleTextBox().Text);
                if (isFootInMeter)
                {
                    // Written with Conversions.ToString; Load reads it back through ReplaceValue,
                    // so either ',' or '.' as the separator is accepted.
                    rampArrowDataStorage.WriteField("ArrowSectionX", Conversions.ToString(resultHeight));
                }

                rampArrowDataStorage.WriteBoolField("UseFilledStyle", GetExtensionCheckBox().Checked);
                rampArrowDataStorage.WriteBoolField("ViewProjection", GetShowArrowsCheckBox().Checked);
                rampArrowDataStorage.WriteBoolField("UnionArrows", GetCombineCheckBox().Checked);
                transaction.Commit();
                isSaved = true;
            }
            return isSaved;
        }
        public void ReplaceTextBox(TextBox txt)
        {
            // Works opposite to ReplaceTextBoxToPoint: both ',' and '.' become the culture
            // separator, so "12.5" reads "12,5" under a culture that uses ','. Text with more than
            // one separator then fails to parse.
            char currencyDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator[0];
            txt.Text = txt.Text.Replace(",", Conversions.ToString(currencyDecimalSeparator)).Replace(".", Conversions.ToString(currencyDecimalSeparator));
        }
        public void fillCombo()
        {
            // Items are appended without clearing the list, and Sorted then reorders whatever is
            // present.
            foreach (var item in GetLineStyleNames())
            {
                GetLineTypeCombo().Items.Add(item);
            }

            GetLineTypeCombo().Sorted = true;
        }
        private List<string> GetLineStyleNames()
        {
            IEnumerator<ElementId> enumerator = default(IEnumerator<ElementId>);
            var listLines = new List<string>();
            var transaction = new Transaction(cdoc, MultiLangManager.GetValue(MultiLangKey.TransactCreateDetailLineText));
            var activeView = cdoc.ActiveView;
            try
            {
                transaction.Start();
                // A throwaway sketch plane at the origin and a one-foot line along X give a model
                // curve whose GetLineStyleIds lists the line styles such a curve can take.
                var plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero);
                var sketchPlane = SketchPlane.Create(cdoc, plane);
                var line = Line.CreateBound(XYZ.Zero, XYZ.BasisX);
                var lineStyleIds = cdoc.Create.NewModelCurve(line, sketchPlane).GetLineStyleIds();
                try
                {
                    enumerator = lineStyleIds.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        var current = enumerator.Current;
                        var element = cdoc.GetElement(current);
                        listLines.Add(element.Name);
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        enumerator.Dispose();
                    }
                }

                // Rolling back removes the temporary plane and curve, so only the collected names
                // remain.
                transaction.RollBack();
            }
            catch (Exception ex)
            {
                // Any failure rolls back and returns whatever names were collected, possibly none;
                // an empty combo then makes save reject the empty line type.
                ProjectData.SetProjectError(ex);
                transaction.RollBack();
                ProjectData.ClearProjectError();
            }

            return listLines;
        }
        /// <summary>
        /// Builds the search folder by plain concatenation of pathLocation, FolderInLocation and
        /// "\RampArrowSettings". A subfolder whose name contains version is preferred, so "2019"
        /// picks "R2019" over "R2018"; otherwise the last folder GetDirectories returns is used.
        /// The first DLL whose name contains sName is returned, sName itself comes back when there
        /// is no folder or no subfolder, and First throws when the chosen folder holds no matching
        /// DLL.
        /// </summary>
        public static string GetDllByVersion(string pathLocation, string version, string sName, string FolderInLocation)
        {
            var result = string.Empty;
            var requiredPath = pathLocation + FolderInLocation + "\\RampArrowSettings";
            var mainFolder = new DirectoryInfo(requiredPath);
            DirectoryInfo requiredFolder = null;
            if (mainFolder.Exists)
            {
                if (mainFolder.GetDirectories("*" + version + "*").Count() > 0)
                {
                    requiredFolder = mainFolder.GetDirectories("*" + version + "*").First();
                    result = requiredFolder.GetFiles("*" + sName + "*.dll").First().FullName;
                }
                else
                {
                    if (mainFolder.GetDirectories().Count() > 0)
                    {
                        requiredFolder = mainFolder.GetDirectories().Last();
                    }

                    result = requiredFolder != null ? requiredFolder.GetFiles("*" + sName + "*.dll").First().FullName : sName;
                }
            }
            else
            {
                result = sName;
            }
            return result;
        }
        private void btnApply_Click(object sender, EventArgs e)
        {
            if (save())
            {
                // The apply step finds the loaded assembly that holds the ramp arrow and calls its
                // CreateLines.UpdateRampArrow by reflection. The argument order here must match
                // that method's parameters.
                var assemblies = AppDomain.CurrentDomain.GetAssemblies();
                // Scans every loaded assembly for one that defines RampArrow.CreateLines.
                var assembly = assemblies.FirstOrDefault((fa) => fa.GetType("RampArrow.CreateLines") != null);
                const string methodName = "UpdateRampArrow";
                var type = assembly.GetType("RampArrow.CreateLines");
                if (type != null)
                {
                    var method = type.GetMethod(methodName);
                    if (method != null)
                    {
                        var methodParams = method.GetParameters();
                        // Activator.CreateInstance needs a public parameterless constructor on the
                        // type.
                        var instance = Activator.CreateInstance(type);
                        var typeName = instance.ToString();
                        // ArSize and ArAngle are read after save has validated the fields, and the
                        // angle is passed in radians.
                        var parameters = new object[] { cdoc, LineType, ArSize, ArAngle, bShowArrowsBeforeLanding, bExtentionToBoundary, bCombineMultipleArrows };
                        method.Invoke(instance, parameters);
                    }
                }
                // Yes separates an applied close from a plain OK close.
                DialogResult = DialogResult.Yes;
                Close();
            }
        }
        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
        /// <summary>
        /// String form of ReplaceTextBox, returned as object; it prepares stored and typed values
        /// for culture-dependent parsing.
        /// </summary>
        public object ReplaceValue(string str)
        {
            char currencyDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator[0];
            str = str.Replace(",", Conversions.ToString(currencyDecimalSeparator)).Replace(".", Conversions.ToString(currencyDecimalSeparator));
            return str;
        }
        private void chbExtentionToBoundary_CheckedChanged(object sender, EventArgs e)
        {
            // Extension to boundary disables the angle box, and save then skips the angle parse
            // and range checks.
            GetAngleTextBox().Enabled = !GetExtensionCheckBox().Checked;
        }
        private void cbUnion_CheckedChanged(object sender, EventArgs e)
        {
            // Combining arrows forces show arrows checked and locked; unchecking only unlocks that
            // box and leaves it checked.
            if (GetCombineCheckBox().Checked)
            {
                GetShowArrowsCheckBox().Checked = true;
                GetShowArrowsCheckBox().Enabled = false;
            }
            else
            {
                GetShowArrowsCheckBox().Enabled = true;
            }
        }
        /// <summary>
        /// This helper and the next wrap clOldConnector's length conversion between project units
        /// and Revit's internal feet.
        /// </summary>
        public double convertToFeet(Document doc, double val)
        {
            var connector = new clOldConnector(doc);
            return connector.ConvertToInternalUnits(doc, val, InternalUnitType.Length);
        }
        public double convertFromFeetToUnits(Document doc, double val)
        {
            var connector = new clOldConnector(doc);
            return connector.ConvertFromInternalUnits(doc, val, InternalUnitType.Length);
        }
        private void txtSizeArrow_LostFocus(object sender, EventArgs e)
        {
            // Leaving the size box reformats it in project units; if the text changes, TextChanged
            // fires and sets isFootInMeter.
            ChangeTextBoxSizeToUnits((TextBox)sender);
        }
        private void ChangeTextBoxSizeToUnits(TextBox textBox)
        {
            var connector = new clOldConnector(cdoc);
            // Commas become '.' before formatting, matching the '.' form Load passes to
            // ChangeTextToExternalUnitFormat.
            textBox.Text = connector.ChangeTextToExternalUnitFormat(textBox.Text.Replace(',', '.'), cdoc.GetUnits(), InternalUnitType.Length);
        }
    }
}
