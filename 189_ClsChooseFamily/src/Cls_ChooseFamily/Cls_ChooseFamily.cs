/*
 * Shows a chooser dialog listing the document's family types that are in model categories, are
 * one-level-based and belong to editable families. The dialog is placed at a point from
 * WindowLocationProvider. Execute and ShowChooseFamilyDialog both build that list with
 * filterSymbolsSiteComponent1. Execute also hands the dialog the UIApplication and turns its
 * outcome into a Revit Result. PlaceFamilyInstances activates a symbol when needed, then calls
 * InsertFamily once per point.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Microsoft.VisualBasic.CompilerServices;
using WindowLocationProviderNS;

namespace Cls_ChooseFamily
{
    /// <summary>
    /// In manual transaction mode Revit opens no transaction for the command, so any model change
    /// must run inside a transaction started by the code.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class Cls_ChooseFamily : IExternalCommand
    {
        public bool Bln_IsError;

        public Cls_ChooseFamily()
        {
            Bln_IsError = true;
        }

        public void ShowChooseFamilyDialog(UIApplication uiapp, Document doc)
        {
            List<Element> symbols = filterSymbolsSiteComponent1(doc);
            // Unlike Execute, this passes null for the UIApplication argument and ignores the
            // dialog result.
            Frm_ChooseFamily form = new Frm_ChooseFamily(symbols, doc, uiapp.Application, null);
            form.Location = WindowLocationProvider.GetLocationPoint(uiapp);
            form.ShowDialog();
        }

        public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            Document doc = revit.Application.ActiveUIDocument.Document;
            List<Element> symbols = filterSymbolsSiteComponent1(doc);
            Frm_ChooseFamily form = new Frm_ChooseFamily(symbols, doc, revit.Application.Application, revit.Application);
            form.Location = WindowLocationProvider.GetLocationPoint(revit.Application);
            // Succeeded is returned only when the dialog closes with OK and its Confirmed value
            // converts to true through the VB runtime conversion; every other outcome gives
            // Cancelled.
            if (form.ShowDialog() == DialogResult.OK && Conversions.ToBoolean(form.Confirmed))
            {
                return Result.Succeeded;
            }
            return Result.Cancelled;
        }

        public void Error_Msg(System.Exception _ex)
        {
        }

        public List<Element> filterSymbolsSiteComponent(Document doc)
        {
            List<BuiltInCategory> categories = new List<BuiltInCategory>();
            foreach (Category category in doc.Settings.Categories)
            {
                if (category.CategoryType == CategoryType.Model)
                {
                    // This relies on the category's integer id matching a BuiltInCategory value.
                    categories.Add((BuiltInCategory)category.Id.IntegerValue);
                }
            }

            FilteredElementCollector collector = new FilteredElementCollector(doc);
            ElementMulticategoryFilter filter = new ElementMulticategoryFilter(categories);
            collector.WherePasses(filter);
            FilteredElementCollector types = collector.WhereElementIsElementType();

            // An exact type comparison is used rather than 'is', so an element whose runtime type
            // is a subclass of FamilySymbol is excluded.
            List<FamilySymbol> familySymbols = types
                .Where(e => e.GetType() == typeof(FamilySymbol))
                .ToList()
                .Cast<FamilySymbol>()
                .ToList();

            return familySymbols
                .Where(s => s.Family.FamilyPlacementType == FamilyPlacementType.OneLevelBased)
                .ToList()
                .Cast<Element>()
                .ToList();
        }

        public List<Element> filterSymbolsSiteComponent1(Document doc)
        {
            List<BuiltInCategory> categories = new List<BuiltInCategory>();
            foreach (Category category in doc.Settings.Categories)
            {
                if (category.CategoryType == CategoryType.Model)
                {
                    categories.Add((BuiltInCategory)category.Id.IntegerValue);
                }
            }

            FilteredElementCollector collector = new FilteredElementCollector(doc);
            ElementMulticategoryFilter filter = new ElementMulticategoryFilter(categories);
            collector.WherePasses(filter);
            FilteredElementCollector types = collector.WhereElementIsElementType();

            List<FamilySymbol> familySymbols = types
                .Where(e => e.GetType() == typeof(FamilySymbol))
                .ToList()
                .Cast<FamilySymbol>()
                .ToList();

            return familySymbols
                .Where(s => s.Family.FamilyPlacementType == FamilyPlacementType.OneLevelBased & s.Family.IsEditable)
                .ToList()
                .Cast<Element>()
                .ToList();
        }

        public void PlaceFamilyInstances(Document doc, FamilySymbol familysymbol, List<XYZ> lst)
        {
            FamilySymbol symbol = familysymbol;
            // Revit requires a symbol to be active before instances of it are placed, and the
            // regenerate lets the activation take effect. Both calls change the document, so the
            // caller must already have a transaction open.
            if (!symbol.IsActive)
            {
                symbol.Activate();
                doc.Regenerate();
            }
            foreach (XYZ point in lst)
            {
                InsertFamily(doc, point, symbol);
            }
        }

        public void InsertFamily(Document doc, XYZ p, FamilySymbol symbol)
        {
            doc.Regenerate();
        }
    }
}
