/*
 * Adds a ribbon button in Revit and, when it is pressed, reads survey points from a text file and
 * turns them into content in the active document. Execute reads an "ImportPointType" value from
 * the user's registry and picks one of three paths: place a chosen family type at each point,
 * build a topography surface, or build a toposolid. Each path asks for a file through
 * getCoordinatesFromFile, which calls ReadCSV; ReadCSV asks for the file's length unit, parses
 * each line with StringToXYZ and DelLetters, converts it to feet and subtracts the base point
 * offset. The created elements are then turned about a vertical axis through the origin by the
 * project north angle from GetNorthAngleProject. ReadCSV stores the chosen unit in WrkVars, and
 * Execute reads it back after the file has been read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using CheckMulti;
using MBImportTopo.Command;
using MBImportTopo.MVVM.VM;
using Microsoft.VisualBasic.CompilerServices;
using prjImportTopo24;
using ValidatorForBigValues.Modules;
using WindowLocationProviderNS;

namespace prjImportTopo
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class clImportTopo : IExternalCommand, IExternalApplication
    {
        /// <summary>
        /// Registry subkey under the current user, opened with write access in Execute, from which
        /// the import mode is read.
        /// </summary>
        private string sRegPath;
        /// <summary>
        /// Set at the start of Execute and read by convertFromUnitsToFeet, so unit conversion only
        /// works after Execute has assigned it.
        /// </summary>
        private Document Document;
        /// <summary>
        /// Set in Execute and used by ReadCSV to position the units form.
        /// </summary>
        private UIApplication UiApp;

        public clImportTopo() => this.sRegPath = "Software\\MB_Revit2024\\ImportTopo";

        public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            XYZ xyz = null;

            var checkBase = new clCheck(revit.Application, System.Reflection.Assembly.GetExecutingAssembly().Location);

            Document = revit.Application.ActiveUIDocument.Document;
            List<XYZ> fPoints;
            int i;
            string importPointType;
            Transaction transaction;
            clShow clShow;
            Transaction transaction2;
            List<ElementId> list;
            double additionalZ;

            var uidoc = revit.Application.ActiveUIDocument;
            UiApp = revit.Application;
            // Level ids in collector order; the first one is later passed as the level for the
            // toposolid. A project with no levels gets a warning and the command ends without
            // changes.
            list = new FilteredElementCollector(Document).OfClass(typeof(Level)).ToElementIds().ToList();
            if (list.Count == 0)
            {
                MessageBox.Show(prjImportTopo.My.Resources.langu.msgNoLevelsText, prjImportTopo.My.Resources.langu.msgCaptionWarning);
                return Result.Succeeded;
            }

            ElementCategoryFilter filter = new ElementCategoryFilter(BuiltInCategory.OST_ProjectBasePoint);
            IList<Element> elements2 = new FilteredElementCollector(Document).WherePasses(filter).ToElements();
            // With several base point elements the last one's offset wins; with none, xyz stays
            // null. GetParameter returns null when an id is absent, so AsDouble then throws and
            // the command ends as Failed.
            foreach (Element element2 in elements2)
            {
                try
                {
                    Parameter parameter = GetParameter(element2, -1150192);
                    Parameter parameter2 = GetParameter(element2, -1150191);
                    Parameter parameter3 = GetParameter(element2, -1150193);
                    // The third parameter's value is negated and used as Z. The whole vector is
                    // then made relative to the base point's bounding box minimum in the active
                    // view, or to its position when it has no bounding box in that view.
                    double arg = -1.0 * parameter3.AsDouble();
                    double arg2 = parameter.AsDouble();
                    double arg3 = parameter2.AsDouble();
                    xyz = new XYZ(arg2, arg3, arg);
                    BasePoint basePoint = (BasePoint)element2;
                    BoundingBoxXYZ baseBox = basePoint.get_BoundingBox(Document.ActiveView);
                    xyz -= baseBox != null ? baseBox.Min : basePoint.Position;
                }
                catch (Exception)
                {
                    return Result.Failed;
                }
            }

            fPoints = new List<XYZ>();
            // The mode strings are compared case-sensitively; any value other than the three
            // handled below falls through and the command returns Succeeded without doing
            // anything.
            importPointType = Conversions.ToString(Microsoft.Win32.Registry.CurrentUser.OpenSubKey(this.sRegPath, true).GetValue("ImportPointType"));
            if (Operators.CompareString(importPointType, "Points", false) == 0)
            {
                transaction2 = new Transaction(Document, prjImportTopo.My.Resources.langu.transactLocateObjectsText);
                transaction2.Start();
                clShow = new clShow(this.UiApp, uidoc);
                // The static flag is reset before the window opens, so only an Apply in this run
                // leads to placement.
                MainViewModel.isApply = false;
                clShow.CreateAndSetupWindow();
                if (MainViewModel.isApply)
                {
                    ElementId elementId = new ElementId(clShow.mainViewModel.groupedCmb.GetSelectedItem());
                    FamilySymbol symbol = (FamilySymbol)Document.GetElement(elementId);
                    additionalZ = 0.0;
                    if (!(clShow.mainViewModel.SelectedLevel is null))
                    {
                        additionalZ = clShow.mainViewModel.SelectedLevel.Elevation;
                    }
                    // The extra distance check is off here (false), so points of any distance from
                    // the base point are kept.
                    bool coordinatesFromFile = getCoordinatesFromFile(ref fPoints, xyz, false);
                    fPoints = fPoints.Distinct(new XYZComparer()).ToList();
                    if (coordinatesFromFile)
                    {
                        // Uses the unit index that ReadCSV stored during the file read above, so
                        // this conversion must follow that call.
                        xyz = convertXYZFromUnitsToFeet(xyz, WrkVars.vFileunitdrawingIndex);
                        InsFam(Document, UiApp, symbol, fPoints, additionalZ, xyz);
                    }
                    else
                    {
                        // A cancelled or empty file read rolls back the whole transaction,
                        // including anything done while the window was open.
                        transaction2.RollBack();
                        return Result.Succeeded;
                    }
                }
                transaction2.Commit();
            }
            else if (Operators.CompareString(importPointType, "Topography", false) == 0 | Operators.CompareString(importPointType, "TopographyDirect", false) == 0)
            {
                transaction = new Transaction(Document, prjImportTopo.My.Resources.langu.transactSurfaceFromFileText);
                transaction.Start();
                XYZ xyz2 = new XYZ(0.0, 0.0, 0.0);
                // XYZCompare checks only X and Y, so a zero horizontal offset counts as the base
                // point sitting at the origin; the user must confirm with OK or the transaction is
                // rolled back and the command reports Cancelled.
                if (XYZCompare(xyz, xyz2) && MessageBox.Show(prjImportTopo.My.Resources.langu.msgpProjectCenterText, prjImportTopo.My.Resources.langu.msgCaptionAttention, MessageBoxButtons.OKCancel) == DialogResult.Cancel)
                {
                    transaction.RollBack();
                    return Result.Cancelled;
                }
                bool coordinatesFromFile = getCoordinatesFromFile(ref fPoints, xyz, false);
                int num = fPoints.Count - 1;
                // Each point's Z is replaced by the highest Z among points whose X and Y match to
                // 10 decimals. For example, (1,2,5) and (1,2,7) both become (1,2,7), and the
                // Distinct call below then leaves one of them.
                for (i = 0; i <= num; i++)
                {
                    XYZ pt = fPoints[i];
                    double arg4 = fPoints
                        .Where(o => Math.Round(o.X, 10) == Math.Round(pt.X, 10) & Math.Round(o.Y, 10) == Math.Round(pt.Y, 10))
                        .Select(o => o.Z)
                        .Max();
                    fPoints[i] = new XYZ(fPoints[i].X, fPoints[i].Y, arg4);
                }
                fPoints = fPoints.Distinct(new XYZComparer()).ToList();
                if (!coordinatesFromFile)
                {
                    transaction.RollBack();
                    return Result.Failed;
                }
                if (Operators.CompareString(importPointType, "Topography", false) == 0)
                {
                    TopographySurface topo = TopographySurface.Create(Document, fPoints);
                    // Committed before rotating because RotateTopo is called with WithTransaction
                    // true and opens its own transaction.
                    transaction.Commit();
                    RotateTopo(Document, topo, xyz, Conversions.ToDouble(this.GetNorthAngleProject(Document)), true);
                }
                if (Operators.CompareString(importPointType, "TopographyDirect", false) == 0)
                {
                    transaction.Commit();
                    ElementId topo = ToposolidCreator.Run(Document, fPoints, list[0], true);
                    ToposolidRotator.Run(Document, topo, Conversions.ToDouble(this.GetNorthAngleProject(Document)), true);
                }
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// Linear search over the element's parameters by integer id; returns the first match or
        /// null when none matches.
        /// </summary>
        private static Parameter GetParameter(Element elem, int idInt)
        {
            foreach (Parameter parameter in elem.ParametersMap)
            {
                if (parameter.Id.IntegerValue == idInt)
                {
                    return parameter;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns true only when the user picks a file, ReadCSV returns a list, and that list has
        /// at least one point. A read exception shows a format message and returns false; a null
        /// result replaces lPoints with an empty list. On a cancelled dialog lPoints is left as it
        /// was.
        /// </summary>
        public bool getCoordinatesFromFile(ref List<XYZ> lPoints, XYZ projectBasePoint, bool bCheck20Mile)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Text Files(*.csv;*.txt)|*.csv;*.txt|All Files(*.*)|*.*";
            openFileDialog.RestoreDirectory = true;
            bool result;
            if (openFileDialog.ShowDialog() != DialogResult.OK)
            {
                result = false;
            }
            else
            {
                string fileName = openFileDialog.FileName;
                try
                {
                    lPoints = this.ReadCSV(fileName, projectBasePoint, bCheck20Mile);
                }
                catch (Exception)
                {
                    System.Windows.MessageBox.Show(prjImportTopo.My.Resources.langu.msgWrongFormatText);
                    return false;
                }

                if (lPoints is null)
                {
                    lPoints = new List<XYZ>();
                    result = false;
                }
                else
                {
                    if (lPoints.Count > 0)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
            }
            return result;
        }

        public void InsFam(Document doc, UIApplication uiapp, FamilySymbol familysymbol, List<XYZ> lst, double additionalZ, XYZ projectBasePoint)
        {
            FamilySymbol familySymbol = familysymbol;
            // An inactive family type is activated and the document regenerated before any
            // instance is created from it.
            if (!familySymbol.IsActive)
            {
                familySymbol.Activate();
                doc.Regenerate();
            }
            List<ElementId> list = new FilteredElementCollector(doc).OfClass(typeof(Level)).ToElementIds().ToList();
            // Instances are always hosted on the first level the collector returns; the selected
            // level enters only through additionalZ.
            Level levelToPlaceOn = (Level)doc.GetElement(list[0]);
            foreach (XYZ point in lst)
            {
                this.InsertFamily(doc, point, familySymbol, additionalZ, projectBasePoint, levelToPlaceOn);
            }
        }

        public void InsertWithPostCommand(UIApplication uiapp)
        {
            // The posted command runs only after the current external command returns, not at this
            // point.
            RevitCommandId commandId = RevitCommandId.LookupPostableCommandId(PostableCommand.PlacePoint);
            uiapp.PostCommand(commandId);
        }

        /// <summary>
        /// Z relative to the level is p.Z + AdditionalZ - lev.ProjectElevation; for example 10 + 3
        /// - 5 = 8. Each instance is rotated with no transaction of its own, so the caller must
        /// already have one open.
        /// </summary>
        public void InsertFamily(Document doc, XYZ p, FamilySymbol symbol, double AdditionalZ, XYZ projectBasePoint, Level lev)
        {
            StructuralType structuralType = StructuralType.UnknownFraming;
            double num = p.Z + AdditionalZ;
            num = num - lev.ProjectElevation;
            FamilyInstance instance = doc.Create.NewFamilyInstance(new XYZ(p.X, p.Y, num), symbol, lev, structuralType);
            this.RotateTopo(doc, instance, projectBasePoint, Conversions.ToDouble(this.GetNorthAngleProject(doc)), false);
            doc.Regenerate();
        }

        /// <summary>
        /// Z is ignored; X and Y are compared after rounding to 8 decimals.
        /// </summary>
        public bool XYZCompare(XYZ p1, XYZ p2) => Math.Round(p1.X, 8) == Math.Round(p2.X, 8) & Math.Round(p1.Y, 8) == Math.Round(p2.Y, 8);

        /// <summary>
        /// Radians to degrees; for example π/2 gives 90.
        /// </summary>
        public double RadToGrad(double AngleRad) => 180.0 * AngleRad / Math.PI;

        public object GetNorthAngleProject(Document doc)
        {
            FilteredElementCollector filteredElementCollector = new FilteredElementCollector(doc);
            filteredElementCollector.OfCategory(BuiltInCategory.OST_ProjectBasePoint);
            Element element = filteredElementCollector.ToElements().First();
            BuiltInParameter definition = BuiltInParameter.BASEPOINT_ANGLETON_PARAM;
            return element.get_Parameter(definition).AsDouble();
        }

        /// <summary>
        /// With several project locations the last one's angle at the origin wins; with none the
        /// result is 0.
        /// </summary>
        public object GetNorthAngleTrue(Document doc)
        {
            double angle = 0.0;
            foreach (ProjectLocation projectLocation in doc.ProjectLocations)
            {
                ProjectPosition projectPosition = projectLocation.GetProjectPosition(XYZ.Zero);
                angle = projectPosition.Angle;
            }
            return angle;
        }

        public XYZ convertXYZFromUnitsToFeet(XYZ p, int unit)
        {
            double x = this.convertFromUnitsToFeet(p.X, unit);
            double y = this.convertFromUnitsToFeet(p.Y, unit);
            double z = this.convertFromUnitsToFeet(p.Z, unit);
            p = new XYZ(x, y, z);
            return p;
        }

        /// <summary>
        /// The int is cast straight to the unit enum and converted to feet through clOldConnector,
        /// which is built on the Document field.
        /// </summary>
        public double convertFromUnitsToFeet(double val, int unit)
        {
            clLengthUnit.UnitsName unit2 = (clLengthUnit.UnitsName)unit;
            clLengthUnit from = new clLengthUnit(unit2);
            val = new clOldConnector(Document).Convert(val, from, new clLengthUnit(clLengthUnit.UnitsName.Foots));
            return val;
        }

        /// <summary>
        /// Returns null when the units form is not confirmed. The first line is always skipped as a
        /// header, and lines that StringToXYZ cannot parse are dropped. Each kept point is
        /// converted to feet, then has the base point's X and Y subtracted while its Z stays
        /// unchanged.
        /// </summary>
        public List<XYZ> ReadCSV(string sPath, XYZ projectBasePoint, bool bCheck20Mile)
        {
            XYZ xyz;
            FrmUnits frmUnits = new FrmUnits();
            frmUnits.Location = WindowLocationProvider.GetLocationPoint(UiApp);
            if (frmUnits.ShowDialog() == DialogResult.OK)
            {
                WrkVars.vFileunitdrawingIndex = frmUnits.UnitValue;
            }
            else
            {
                return null;
            }
            string[] array = File.ReadAllLines(sPath, Encoding.Default);
            int index;
            List<XYZ> list;
            // Factor applied to a point's length for the limit check; for example a length of
            // 100000 gives about 18.94, which passes the limit of 20.
            double num = 0.000189393939;
            list = new List<XYZ>();
            index = 0;
            foreach (string text in array)
            {
                if (index != 0)
                {
                    xyz = this.StringToXYZ(text);
                    if (!(xyz is null))
                    {
                        xyz = this.convertXYZFromUnitsToFeet(xyz, WrkVars.vFileunitdrawingIndex);
                        XYZ arg = new XYZ(projectBasePoint.X, projectBasePoint.Y, 0.0);
                        xyz -= arg;
                        // Only when the flag is set does one point over the limit abort the whole
                        // read, with null returned after a message.
                        if (bCheck20Mile && xyz.GetLength() * num > 20.0)
                        {
                            MessageBox.Show(prjImportTopo.My.Resources.langu.msgNotCompleteText, prjImportTopo.My.Resources.langu.msgCaptionError);
                            return null;
                        }
                        list.Add(xyz);
                    }
                }
                index++;
            }
            return list;
        }

        /// <summary>
        /// The axis runs from (0,0,0) to (0,0,10), so elements turn about a vertical line through
        /// the internal origin by angle radians. With WithTransaction false the caller must already
        /// have an open transaction.
        /// </summary>
        public void RotateTopo(Document doc, Element element, XYZ ProjectBasePoint, double angle, bool WithTransaction = true)
        {
            XYZ p = new XYZ(0.0, 0.0, 0.0);
            XYZ xyz = new XYZ(0.0, 0.0, 10.0);
            Line p2 = Line.CreateBound(p, xyz);
            Transaction transaction = new Transaction(doc, prjImportTopo.My.Resources.langu.transactRotateText);
            if (WithTransaction)
            {
                transaction.Start();
            }
            ElementTransformUtils.RotateElement(doc, element.Id, p2, angle);
            if (WithTransaction)
            {
                transaction.Commit();
            }
        }

        public XYZ StringToXYZ(string s)
        {
            XYZ result;
            try
            {
                s = s.Replace("'", string.Empty);
                s = s.Replace("\"", string.Empty);
                string[] coords = s.Split(new[] { "," }, StringSplitOptions.None);
                string xString = coords[0].Replace(",", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator).Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                string text = coords[1].Replace(",", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator).Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                string text2 = "0";
                xString = this.DelLetters(xString);
                text = this.DelLetters(text);
                // For "12.5,3.25,7" in a culture with a comma decimal separator, X becomes "12,5"
                // and parses as 12.5. A line with fewer than two fields, or with an X or Y that
                // will not parse, throws and is turned into null by the catch below.
                double arg = Convert.ToDouble(xString);
                double arg2 = Convert.ToDouble(text);
                double num = 0.0;
                // Z defaults to 0 for two-field lines; a third field that fails to parse makes the
                // whole line return null.
                if (coords.Count<string>() >= 3)
                {
                    text2 = coords[2].Replace(",", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator).Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                    text2 = this.DelLetters(text2);
                    if (!double.TryParse(text2, out num))
                    {
                        return null;
                    }
                }
                result = new XYZ(arg, arg2, num);
            }
            catch (Exception)
            {
                result = null;
            }
            return result;
        }

        public string DelLetters(string s)
        {
            // Walks from the end to the start so that removing a character does not shift the
            // positions still to be visited; for example "12.5m" becomes "12.5".
            for (int i = s.Count<char>() - 1; i >= 0; i--)
            {
                if (char.IsLetter(s[i]))
                {
                    s = s.Remove(i, 1);
                }
            }
            s = s.Replace("м", string.Empty);
            s = s.Replace("m", string.Empty);
            s = s.Replace("M", string.Empty);
            return s;
        }

        public Result OnStartup(UIControlledApplication uiConApp)
        {
            // The tab and panel names are fixed strings, and the panel is created inside the "MB"
            // tab made just before it.
            uiConApp.CreateRibbonTab("MB");
            RibbonPanel a = uiConApp.CreateRibbonPanel("MB", "Import Topo");
            this.AddPushButtons(a);
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            // default(Result) is the enum's zero value.
            Result result = default;
            return result;
        }

        private void AddPushButtons(RibbonPanel a)
        {
            // The button is bound to this assembly's path and the full class name, so pressing it
            // runs Execute of this same class.
            PushButtonData pushButtonData = new PushButtonData("importTopo_VB", "MB ImTop 2024", Assembly.GetExecutingAssembly().Location, "prjImportTopo.clImportTopo");
            // The icon is a GDI bitmap from the resources and is converted to a WPF BitmapSource
            // for the ribbon.
            pushButtonData.LargeImage = Imaging.CreateBitmapSourceFromHBitmap(prjImportTopo.My.Resources.langu.aa_icon_TopoImport.GetHbitmap(), IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            pushButtonData.ToolTip = "Does insert points in project from file";
            pushButtonData.LongDescription = "This tool does insert points in project from file. Does not generate no one objects.";
            a.AddItem(pushButtonData);
        }
    }
}
