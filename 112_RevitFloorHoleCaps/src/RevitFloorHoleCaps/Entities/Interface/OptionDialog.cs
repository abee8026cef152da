/*
 * Prepares and shows the options window for creating hole caps on a floor, then hands back the
 * chosen options and settings. Create must run first. It stores the document, collects basic floor
 * types plus roof types and all levels, picks default selections, and builds the view model.
 * ShowDialog binds that view model to the window, and GetOptions and GetSettings read it
 * afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using static NordeZa.InterfaceTools.WindowTools;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitFloorHoleCaps.Entities.ExtensibleStorage.SettingsStorage;
using RevitFloorHoleCaps.Entities.Holes;
using RevitFloorHoleCaps.Entities.Interface.View;
using RevitFloorHoleCaps.Utils.Extensions;

namespace RevitFloorHoleCaps.Entities.Interface
{
    public class OptionDialog : IOptionsDialog
    {
        private FloorHoleCapsViewModel viewModel;
        private Document document;

        /// <summary>
        /// The type choice falls back in order: the type saved in settings, then the floor's own
        /// type, then the first listed type. The level choice is the floor's level, else the first
        /// level. First throws when the document has no levels or no such types.
        /// </summary>
        public void Create(Document doc, IFloor ifloor, FloorHoleCapsSettings settings)
        {
            document = doc;

            IList<Element> floorTypes = GetFloorAndRoofTypes();

            // This is null when the id resolves to no element, which leaves the second type lookup
            // without a match.
            ElementId floorTypeId = doc.GetElement(ifloor.Id)?.GetTypeId();

            IList<Element> levels = GetAllLevels();

            Element selectedLevel = levels.FirstOrDefault(x => x.Id == ifloor.Element.LevelId) ?? levels.First();
            Element selectedType = FindFloorType(floorTypes, settings.FloorTypeId) ??
                                   FindRoofType(floorTypes, floorTypeId) ?? floorTypes.First();

            // Uses the floor's height-above-level parameter, or 0 when the element is not a Floor
            // or lacks the parameter.
            double floorOffset = FindFloorById(ifloor)?.AsDouble() ?? 0;

            viewModel = new FloorHoleCapsViewModel(
                floorTypes,
                selectedType.Id,
                levels,
                selectedLevel,
                floorOffset,
                settings,
                doc,
                settings.SideOffset);
        }

        private Parameter FindFloorById(IFloor ifloor)
        {
            if (document.GetElement(ifloor.Id) is Floor floor)
            {
                return floor.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM);
            }

            return null;
        }

        private Element FindRoofType(IEnumerable<Element> floorTypes, ElementId floorTypeId)
        {
            return floorTypes.FirstOrDefault(x => x.Id == floorTypeId);
        }

        private Element FindFloorType(IEnumerable<Element> floorTypes, ElementId floorTypeId)
        {
            return floorTypes.FirstOrDefault(x => x.Id == floorTypeId);
        }

        private IList<Element> GetAllLevels()
        {
            return new FilteredElementCollector(document)
                .OfClass(typeof(Level))
                .ToList();
        }

        private IList<Element> GetFloorAndRoofTypes()
        {
            return GetFloorTypes()
                .Concat(GetRoofTypes()).ToList();
        }

        private IEnumerable<Element> GetRoofTypes()
        {
            return new FilteredElementCollector(document)
                .OfClass(typeof(RoofType))
                .ToList();
        }

        /// <summary>
        /// Offers only FloorType instances that pass IsBasicFloor, cast back to Element so they can
        /// be concatenated with roof types.
        /// </summary>
        private IList<Element> GetFloorTypes()
        {
            return new FilteredElementCollector(document)
                .OfClass(typeof(FloorType))
                .Cast<FloorType>()
                .Where(x => x.IsBasicFloor())
                .Cast<Element>()
                .ToList();
        }

        /// <summary>
        /// The returned value comes from the view model's Result, not from the window's own dialog
        /// result.
        /// </summary>
        public bool? ShowDialog(UIApplication uiapp)
        {
            var view = new OptionDialogView { DataContext = viewModel };
            SetSize(view, uiapp);
            view.ShowDialog();
            return viewModel.Result;
        }

        /// <summary>
        /// Places the window at the point WindowProvider gives for this application instead of at
        /// WPF's default position.
        /// </summary>
        private void SetSize(Window viewModel, UIApplication uiapp)
        {
            System.Drawing.Point location = WindowProvider.GetLocationPoint(uiapp);

            viewModel.WindowStartupLocation = WindowStartupLocation.Manual;
            viewModel.Left = location.X;
            viewModel.Top = location.Y;
        }

        public FloorHoleCapsCreationOptionsWithVisualization GetOptions()
        {
            return viewModel.Options;
        }

        public FloorHoleCapsSettings GetSettings()
        {
            return viewModel.ToSettings();
        }
    }
}
