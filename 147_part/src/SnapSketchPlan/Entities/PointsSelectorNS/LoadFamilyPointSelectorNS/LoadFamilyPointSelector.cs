using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SnapSketchPlan.Entities.MultilangManagerNS;
using SnapSketchPlan.Entities.PointsSelectorNS.LoadFamilyPointSelectorNS.Updater;

namespace SnapSketchPlan.Entities.PointsSelectorNS.LoadFamilyPointSelectorNS
{
    /// <summary>
    /// Picks a point by letting the user place the point marker family, which snaps to any point
    /// of the model in 3D; the family insert updater takes the marker's point and deletes it. The
    /// marker family is loaded from beside the assembly the first time.
    /// </summary>
    internal sealed class LoadFamilyPointSelector : IPointsSelector
    {
        private const string FamilyFileName = "SnapPoint.rfa";
        private readonly IFamilyInsertUpdaer _familyInsertUpdater;
        private readonly ILocalizationService _multiLangManager;

        public LoadFamilyPointSelector(IFamilyInsertUpdaer familyInsertUpdater, ILocalizationService multiLangManager)
        {
            _familyInsertUpdater = familyInsertUpdater;
            _multiLangManager = multiLangManager;
        }

        /// <summary>
        /// Null when the marker family can't be had or the user ends the placement (Esc) before
        /// placing a marker.
        /// </summary>
        public XYZ GetPoint(UIApplication uiApp)
        {
            var uiDoc = uiApp.ActiveUIDocument;
            var symbol = GetSymbol(uiDoc.Document);
            if (symbol is null)
                return null;

            _familyInsertUpdater.Watch(symbol.Id);
            try
            {
                uiDoc.PromptForFamilyInstancePlacement(symbol);
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                // Esc ends the placement; a marker placed before it has given its point.
            }

            return _familyInsertUpdater.TakePoint();
        }

        private FamilySymbol GetSymbol(Document doc)
        {
            var familyName = Path.GetFileNameWithoutExtension(FamilyFileName);
            var family = new FilteredElementCollector(doc).OfClass(typeof(Family)).Cast<Family>()
                .FirstOrDefault(f => f.Name == familyName);

            if (family is null)
            {
                using var tr = new Transaction(doc);
                tr.Start(_multiLangManager.Translate2(MultiLangKey.TransactGrSnapWorkPlaneText));
                doc.LoadFamily(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), FamilyFileName), out family);
                tr.Commit();
            }

            return family?.GetFamilySymbolIds().Select(doc.GetElement).OfType<FamilySymbol>().FirstOrDefault();
        }
    }
}
