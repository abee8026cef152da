/*
 * Holds the Revit document and launch options for the import-list command, and hands them to
 * ImportRunner, which opens the window. Points starts empty and is replaced through
 * CallAfterExecuting. A private check decides whether an element is a usable family type: a valid,
 * level-based model FamilySymbol whose category belongs to the document.
 */
using System.Collections.Generic;
using System.Linq;
using ImportList.Common.Data;
using ImportList.UI.Views.Windows;

namespace ImportList.Commands
{
    ///<summary>
    /// Starts the import lists command.
    ///</summary>
    public class ImportListStarter
    {
        private readonly Autodesk.Revit.DB.Document _document;
        private ImportListWindow _mainWindow;

        /// <summary>
        /// IsStartedFromTopographyTools.
        /// </summary>    
        public bool IsStartedFromTopographyTools = false;

        /// <summary>
        /// Points.
        /// </summary>    
        public List<Autodesk.Revit.DB.XYZ> Points = new List<Autodesk.Revit.DB.XYZ>();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="doc">Revit document.</param>
        /// <param name="isStartedFromTopographyTools">isStartedFromTopographyTools.</param>
        public ImportListStarter(Autodesk.Revit.DB.Document doc, bool isStartedFromTopographyTools = false)
        {
            _document = doc;
            IsStartedFromTopographyTools = isStartedFromTopographyTools;
        }

        /// <summary>
        /// Start import lists command.
        /// </summary>
        public void Start()
        {
            // The runner gets the document, this starter and the current _mainWindow value;
            // StartWindow then shows the UI.
            var externalEventCommand = new ImportRunner(_document, this, _mainWindow);
            externalEventCommand.StartWindow();
        }

        private bool CheckIsFamilySymbolCorrect(Autodesk.Revit.DB.Element elem)
        {
            if (!elem?.IsValidObject ?? true) return false;
            // The checks return false at the first failure, moving from validity to category
            // membership, model category, ElementType, FamilySymbol and finally OneLevelBased
            // placement.
            if (!elem.Document.Settings.Categories.Cast<Autodesk.Revit.DB.Category>()
                .Any(x => x.Id.Equals(elem.Category.Id))) return false;
            if (!elem.Category.CategoryType.Equals(Autodesk.Revit.DB.CategoryType.Model)) return false;
            if (!(elem is Autodesk.Revit.DB.ElementType)) return false;
            var asFamSym = elem as Autodesk.Revit.DB.FamilySymbol;
            if (asFamSym == null) return false;
            if (!asFamSym.Family.FamilyPlacementType.Equals(Autodesk.Revit.DB.FamilyPlacementType.OneLevelBased))
                return false;
            return true;
        }

        /// <summary>
        /// CallAfterExecuting.
        /// </summary>
        /// <param name="points">List of points for Import List.</param>
        public void CallAfterExecuting(List<Autodesk.Revit.DB.XYZ> points)
        {
            // The passed list is kept as given and replaces the current list.
            Points = points;
        }

        /// <summary>
        /// This overload casts up so that a FamilySymbol argument goes through the same element
        /// checks.
        /// </summary>
        private bool CheckIsFamilySymbolCorrect(Autodesk.Revit.DB.FamilySymbol familySymbol)
        {
            return CheckIsFamilySymbolCorrect((Autodesk.Revit.DB.Element)familySymbol);
        }
    }
}
