using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Cls_Axis
{
    /// <summary>
    /// The axis module that Cls_Axis.Grid_modify walks: the grids to turn into a detail family, the current axis (the
    /// grid's name, its type's head symbol, the head's family and the family made for the type), the head's detail
    /// lines, and the steps that make that family and find it again.
    /// </summary>
    internal static class Mdl_Axis
    {
        /// <summary>The family template the axis family is made from, in the default path.</summary>
        private const string Str_FmlTemplate = "Metric Detail Item.rft";

        /// <summary>The new axis family's document, from Family_Add until Family_Edit loads it.</summary>
        private static Document Document_FmlNew;

        internal static Axis Axis_Cur = new Axis();

        /// <summary>The detail lines of the grid head's family, read by DtlCrv_Get.</summary>
        internal static List<Curve> Ls_DtlCrv = new List<Curve>();

        internal static List<Element> Ls_Grids = new List<Element>();

        internal static string ProductName => Assembly.GetExecutingAssembly().GetName().Name;

        internal static string ProductVersion => Assembly.GetExecutingAssembly().GetName().Version.ToString();

        internal static string Str_DefPath = string.Empty;

        internal class Axis
        {
            /// <summary>The name of the axis family made for the grid type.</summary>
            public string Ax_AltName = string.Empty;

            /// <summary>The family of the grid head.</summary>
            public string Ax_FmlHd_Name = string.Empty;

            public string Ax_Name = string.Empty;

            /// <summary>The grid head symbol of the grid's type.</summary>
            public ElementId Ax_Symbol = ElementId.InvalidElementId;
        }

        /// <summary>A grid with its type, as a list shows it: by the grid's name.</summary>
        internal class GridListItem
        {
            public Element Obj_Elm;
            public ElementType Obj_GrTp;

            public GridListItem(Element element, Document document)
            {
                Obj_Elm = element;
                Obj_GrTp = document.GetElement(element.GetTypeId()) as ElementType;
            }

            public override string ToString() => Obj_Elm.Name;
        }

        private static Family Family_Find(Document document, string name) =>
            new FilteredElementCollector(document).OfClass(typeof(Family)).Cast<Family>().FirstOrDefault(f => f.Name == name);

        /// <summary>Reads the detail lines of the opened head family, then closes it.</summary>
        internal static bool DtlCrv_Get(Document document)
        {
            Ls_DtlCrv = new FilteredElementCollector(document).OfClass(typeof(CurveElement)).Cast<CurveElement>().Select(c => c.GeometryCurve).ToList();
            document.Close(false);
            return Ls_DtlCrv.Count > 0;
        }

        /// <summary>
        /// The axis family of the name is the current one; when the document lacks it, a new family document is opened
        /// from the template in the default path for Family_Edit to draw (isNew is then true).
        /// </summary>
        internal static bool Family_Add(Document document, UIApplication application, string name, ref bool isNew)
        {
            Axis_Cur.Ax_AltName = name;
            isNew = Family_Find(document, name) == null;
            if (!isNew)
                return true;
            string template = Path.Combine(Str_DefPath, Str_FmlTemplate);
            if (!File.Exists(template))
                return false;
            Document_FmlNew = application.Application.NewFamilyDocument(template);
            return true;
        }

        /// <summary>
        /// Draws the head's detail lines into the new axis family, saves it under the axis family's name and loads it
        /// into the document; an axis family that was already there stays as it is.
        /// </summary>
        internal static bool Family_Edit(Document document, GridType gridType, bool isNew)
        {
            if (!isNew)
                return true;
            View view = Document_FmlNew.ActiveView ?? new FilteredElementCollector(Document_FmlNew).OfClass(typeof(View)).Cast<View>().FirstOrDefault();
            if (view == null)
                return false;
            using (Transaction transaction = new Transaction(Document_FmlNew, gridType.Name))
            {
                transaction.Start();
                foreach (Curve curve in Ls_DtlCrv)
                    Document_FmlNew.FamilyCreate.NewDetailCurve(view, curve);
                transaction.Commit();
            }
            Document_FmlNew.SaveAs(Path.Combine(Path.GetTempPath(), Axis_Cur.Ax_AltName + ".rfa"), new SaveAsOptions { OverwriteExistingFile = true });
            Document_FmlNew.LoadFamily(document);
            Document_FmlNew.Close(false);
            return true;
        }

        internal static bool Family_Get(Document document, ref ElementId familyId, string name)
        {
            Family family = Family_Find(document, name);
            if (family == null)
                return false;
            familyId = family.Id;
            return true;
        }

        /// <summary>Opens the loaded family of the name for editing.</summary>
        internal static bool Fml_Edit_byName(Document document, string name, ref Document familyDocument)
        {
            Family family = Family_Find(document, name);
            if (family == null)
                return false;
            familyDocument = document.EditFamily(family);
            return true;
        }

        /// <summary>The family of the head symbol becomes the current axis's head family.</summary>
        internal static bool FmlSmb_Name_Get(Document document, ElementId symbolId)
        {
            FamilySymbol symbol = document.GetElement(symbolId) as FamilySymbol;
            Axis_Cur.Ax_FmlHd_Name = symbol?.Family?.Name ?? string.Empty;
            return symbol != null;
        }

        /// <summary>The grid type's head symbol becomes the current axis's symbol; false when the type has none.</summary>
        internal static bool Grid_Param_Get(GridType gridType, Document document)
        {
            Axis_Cur.Ax_Symbol = gridType.get_Parameter(BuiltInParameter.GRID_HEAD_TAG)?.AsElementId() ?? ElementId.InvalidElementId;
            return document.GetElement(Axis_Cur.Ax_Symbol) is FamilySymbol;
        }

        /// <summary>The grid of the id becomes the one grid to walk; false when the id is no grid.</summary>
        internal static bool Grids_Fill_byId(Document document, ElementId id)
        {
            Ls_Grids.Clear();
            if (document.GetElement(id) is Grid grid)
                Ls_Grids.Add(grid);
            return Ls_Grids.Count > 0;
        }

        /// <summary>The default path: the one given, or with none this assembly's folder; false when it does not exist.</summary>
        internal static bool Str_DefPath_Set(string path)
        {
            Str_DefPath = string.IsNullOrEmpty(path) ? Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) : path;
            return Directory.Exists(Str_DefPath);
        }
    }
}
