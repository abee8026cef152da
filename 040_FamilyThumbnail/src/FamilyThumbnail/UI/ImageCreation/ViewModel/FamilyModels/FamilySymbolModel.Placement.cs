using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PluginLib.Extensions;
using PluginLib.Transact;
using PluginLib.Utils;

namespace FamilyThumbnail.UI.ImageCreation.ViewModel.FamilyModels
{
    using View = Autodesk.Revit.DB.View;

    public partial class FamilySymbolModel
    {
        /// <summary>
        /// A type rendered without the window (FamilyThumbnailRun's options): no tree, no callbacks.
        /// </summary>
        public FamilySymbolModel(ElementType familySymbol)
        {
            FamilySymbol = familySymbol;
            _document = FamilySymbol.Document;
            Name = familySymbol.Name;
            _isSelected = false;
        }

        /// <summary>
        /// Places a sample of the type in the view (with the host it needs) in place of the last
        /// sample placed, and returns the sample.
        /// </summary>
        public Element CreateFamily(View view)
        {
            DeleteTempElements();
            StabFamilyCreator.Create(_document);
            List<Element> elements;
            using (_document.StartTransaction("CreateFamily", TrAction.Commit))
            {
                elements = StabFamilyCreator.CreateFamilyInstance(FamilySymbol, view) ?? new List<Element>();
                ApplyViewRange(view, elements.FirstOrDefault());
            }
            UpdateTempElements(elements);
            return elements.FirstOrDefault();
        }
    }
}
