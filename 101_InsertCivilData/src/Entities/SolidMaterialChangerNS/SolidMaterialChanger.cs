/*
 * Gives solids a chosen material by passing them through a temporary mass family. OpenFamilyDoc
 * must be called first: it caches the active host document, creates a family from the mass
 * template and replaces its materials with ones made from the given names. ChangeMaterial then
 * creates free-form elements with the named material in that family and loads the family into the
 * host. It places an instance, clones the instance's solids and rolls the host changes back, so
 * the host keeps none of those changes. ClearFamilyDocument removes the free forms so the family
 * can serve another call, and CloseFamilyDoc closes it without saving.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using InsertCivilData.Entities.InterfaceManagerNS;
using InsertCivilData.Entities.ResourceFactoryNS;
using System.Collections.Generic;

namespace InsertCivilData.Entities.SolidMaterialChangerNS
{
    internal class SolidMaterialChanger : ISolidMaterialChanger
    {
        private readonly IResourceFactory _resourceFactory;
        private readonly IInterfaceManager _interfaceManager;
        private UIApplication _uiApp;
        private Document _hostDoc;
        /// <summary>
        /// Stays null until OpenFamilyDoc runs. ClearFamilyDocument and CloseFamilyDoc check for
        /// null, but ChangeMaterial uses it directly.
        /// </summary>
        private Document? _familyDoc;
        /// <summary>
        /// The materials created in the family document. GetMaterialId resolves names against this
        /// list.
        /// </summary>
        private IList<Element> _materials;
        private UIDocument _uiDoc;

        public SolidMaterialChanger(IResourceFactory resourceFactory, IInterfaceManager interfaceManager)
        {
            _resourceFactory = resourceFactory;
            _interfaceManager = interfaceManager;
        }

        public void OpenFamilyDoc(UIApplication uiApp, IList<string> materialNames)
        {
            InitVariables(uiApp);
            _familyDoc = GetFamilyPath(materialNames)!;
        }

        private void InitVariables(UIApplication uiApp)
        {
            _uiApp = uiApp;
            _hostDoc = uiApp.ActiveUIDocument.Document;
            _uiDoc = uiApp.ActiveUIDocument;
        }

        /// <summary>
        /// Returns the new family document, not a path. Deleting and creating materials happen in a
        /// single transaction on that document.
        /// </summary>
        private Document GetFamilyPath(IList<string> materialNames)
        {
            Document familyDoc = GetFamilyDoc();
            using Transaction tr = new Transaction(familyDoc);
            tr.Start(Language.GetFunctionFromMultilanguageString("AddTransactionName"));
            _materials = SubstituteMaterials(familyDoc, materialNames);
            tr.Commit();
            return familyDoc;
        }

        private Document GetFamilyDoc()
        {
            string templatePath = _resourceFactory.GetPathForMassTemplate(_uiApp.Application.VersionNumber);
            return _uiApp.Application.NewFamilyDocument(templatePath);
        }

        /// <summary>
        /// Existing materials are deleted first, so the family then holds only materials with the
        /// requested names. Material.Create returns an id, which GetElement turns into the element.
        /// </summary>
        private IList<Element> SubstituteMaterials(Document familyDoc, IList<string> materialNames)
        {
            DeleteAllMaterials(familyDoc);
            return CreateMaterialsWithNames(familyDoc, materialNames);
        }

        private void DeleteAllMaterials(Document familyDocument)
        {
            List<ElementId> matIds = new FilteredElementCollector(familyDocument)
                .OfClass(typeof(Material)).Select(s => s.Id).ToList();
            if (matIds.Any() == false)
                return;
            familyDocument.Delete(matIds);
        }

        private IList<Element> CreateMaterialsWithNames(Document familyDoc, IList<string> materialNames)
        {
            return materialNames.Select(s => Material.Create(familyDoc, s)).Select(familyDoc.GetElement).ToList();
        }

        public IList<Solid> ChangeMaterial(IList<Solid> solidList, string materialName)
        {
            var materialId = GetMaterialId(materialName);
            CreateFreeForms(solidList, materialId);
            return LoadSolidsIntoHostDoc();
        }

        /// <summary>
        /// Matching uses exact string equality. An unknown name yields InvalidElementId, which is
        /// then written to the free forms.
        /// </summary>
        private ElementId GetMaterialId(string materialName)
        {
            return _materials.FirstOrDefault(x => x.Name.Equals(materialName))?.Id ?? ElementId.InvalidElementId;
        }

        private void CreateFreeForms(IList<Solid> solidList, ElementId materialId)
        {
            using Transaction tr = new Transaction(_familyDoc);
            tr.Start(Language.GetFunctionFromMultilanguageString("AddTransactionName"));
            foreach (Solid solid in solidList)
            {
                CreateFreeFormFromSolid(solid, materialId);
            }

            tr.Commit();
        }

        /// <summary>
        /// The material is written through the structural material parameter. If creation returns
        /// null or the parameter is missing, the null-conditional calls just skip the assignment.
        /// </summary>
        private void CreateFreeFormFromSolid(Solid solid, ElementId matId)
        {
            FreeFormElement.Create(_familyDoc, solid)?
                .get_Parameter(BuiltInParameter.STRUCTURAL_MATERIAL_PARAM)?
                .Set(matId);
        }

        /// <summary>
        /// The group is rolled back at the end, so turning on the mass category, loading the family
        /// and placing the instance are all undone. Only the cloned solids remain.
        /// </summary>
        private IList<Solid> LoadSolidsIntoHostDoc()
        {
            using TransactionGroup trGroup = new TransactionGroup(_hostDoc);
            trGroup.Start(Language.GetFunctionFromMultilanguageString("AddTransactionGroupName"));
            TurnOnMassCategory();
            FamilySymbol symbol = LoadFamilyAndGetSymbol();
            IList<Solid> solids = CreaterFamilyInstanceAndGetSolids(symbol);
            trGroup.RollBack();
            return solids;
        }

        /// <summary>
        /// Regenerate makes the new instance's geometry available before it is read. Solids with a
        /// volume of 1e-20 or less are dropped. The rest are cloned so the returned objects are
        /// separate copies of geometry that belongs to an instance this rollback removes.
        /// </summary>
        private IList<Solid> CreaterFamilyInstanceAndGetSolids(FamilySymbol symbol)
        {
            using Transaction subtransaction1 = new Transaction(_hostDoc);
            subtransaction1.Start(Language.GetFunctionFromMultilanguageString("AddSubtransactionName"));
            symbol.Activate();
            Element element = _hostDoc.Create.NewFamilyInstance(XYZ.Zero, symbol, StructuralType.NonStructural);
            _hostDoc.Regenerate();
            List<Solid> solids = element
                .get_Geometry(new Options())
                .Where(x => x != null)
                .Where(x => x is Autodesk.Revit.DB.Solid)
                .Cast<Autodesk.Revit.DB.Solid>()
                .Where(x => x.Volume > 1e-20)
                .Select(SolidUtils.Clone)
                .ToList();
            subtransaction1.RollBack();
            return solids;
        }

        /// <summary>
        /// Takes the first type of the loaded family and uses it as the symbol to place.
        /// </summary>
        private FamilySymbol? LoadFamilyAndGetSymbol()
        {
            Family f = _familyDoc.LoadFamily(_hostDoc);
            ElementId type = f.GetFamilySymbolIds().FirstOrDefault();
            return _hostDoc.GetElement(type) as FamilySymbol;
        }

        /// <summary>
        /// The mass category is turned on through the interface manager in its own subtransaction.
        /// The group rollback undoes this as well.
        /// </summary>
        private void TurnOnMassCategory()
        {
            using Transaction subtransaction = new Transaction(_hostDoc);
            subtransaction.Start(Language.GetFunctionFromMultilanguageString("AddSubTransactionName"));
            _interfaceManager.TurnOnMassCategory(_uiDoc);
            subtransaction.Commit();
        }

        /// <summary>
        /// Only free-form elements are deleted and the materials are kept, so ChangeMaterial can
        /// run again with another material name on the same family.
        /// </summary>
        public void ClearFamilyDocument()
        {
            if (_familyDoc == null)
                return;
            List<ElementId> freeFormIds = new FilteredElementCollector(_familyDoc)
                .OfClass(typeof(FreeFormElement))
                .Where(x => x?.IsValidObject ?? false)
                .Select(s => s.Id).ToList();
            if (freeFormIds.Any() == false)
                return;
            using Transaction clearTr = new Transaction(_familyDoc);
            clearTr.Start(Language.GetFunctionFromMultilanguageString("AddTransactionName"));
            _familyDoc.Delete(freeFormIds);
            clearTr.Commit();
        }

        /// <summary>
        /// Closes without saving. Nothing happens if no family document was opened.
        /// </summary>
        public void CloseFamilyDoc()
        {
            _familyDoc?.Close(false);
        }
    }
}
