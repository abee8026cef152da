/*
 * Renders preview images for a list of RPC geometries while a modal progress dialog is shown.
 * DoWork opens the dialog, and its ContentRendered handler does the work. For each geometry it
 * builds a family from the family template, writes the RpcId into a family parameter, saves the
 * family with FileSystemBL and loads it into the dummy project. It then renders a 100×100 preview
 * of the family's first type and stores the image on the geometry and in the RPC folder. All
 * changes to the dummy project sit in one transaction group that is rolled back, and the project
 * is closed unsaved.
 */
using Autodesk.Revit.DB;
using PlantingFamilyManager.Handlers;
using PlantingFamilyManager.Main;
using PlantingFamilyManager.Views.Converters;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ChildViews;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PlantingFamilyManager.Entities
{
    public class RPCLoaderManager
    {
        private Document _doc;
        private List<EnvRPCGeometry> _rpcGeometries;
        private ModifyGraphRepresentationView _modifyGraphRepresentationView;
        /// <summary>
        /// Keeps the caller's list itself, so the images written during the work land on the same
        /// EnvRPCGeometry objects the caller holds.
        /// </summary>
        public RPCLoaderManager(Document doc, List<EnvRPCGeometry> rpcGeometries, ModifyGraphRepresentationView modifyGraphRepresentationView)
        {
            _doc = doc;
            _rpcGeometries = rpcGeometries;
            _modifyGraphRepresentationView = modifyGraphRepresentationView;
        }

        public Document Doc
        {
            get { return _doc; }
            set { _doc = value; }
        }

        public List<EnvRPCGeometry> RpcGeometries
        {
            get { return _rpcGeometries; }
            set { _rpcGeometries = value; }
        }

        public ModifyGraphRepresentationView ModifyGraphRepresentationView
        {
            get { return _modifyGraphRepresentationView; }
            set { _modifyGraphRepresentationView = value; }
        }

        public void DoWork()
        {
            // The third argument is the item count plus one, which matches the last value
            // UpdateStatus receives: with 3 geometries it is 4, and the loop reports 2, 3 and 4.
            RPCLoader rpcLoader = new RPCLoader(1, 0, _rpcGeometries.Count + 1);
            rpcLoader.Owner = _modifyGraphRepresentationView;
            // The work is hooked to ContentRendered so it starts only after the dialog is drawn;
            // ShowDialog blocks here until the dialog closes.
            rpcLoader.ContentRendered += new EventHandler(OnContentRendered);
            rpcLoader.ShowDialog();
        }

        private void OnContentRendered(object sender, EventArgs e)
        {
            if (sender is RPCLoader rpcLoader)
            {
                Document tempFamilyDoc = null;
                // Opened fresh on each run and closed without saving at the end, so the file on
                // disk keeps its contents.
                Document dummyDoc = _doc.Application.OpenDocumentFile(ApplicationSettings.DummyProject);
                using (TransactionGroup tg = new TransactionGroup(dummyDoc))
                {
                    tg.Start("Delete Temp Family.");
                    for (int i = 0; i < _rpcGeometries.Count; i++)
                    {
                        try
                        {
                            // Each geometry gets a new family document, so no parameter value
                            // carries over from the previous item.
                            tempFamilyDoc = _doc.Application.NewFamilyDocument(ApplicationSettings.FamilyTemplate);
                            using (Transaction trans = new Transaction(tempFamilyDoc))
                            {
                                trans.Start("Creating type catalog.");
                                if (tempFamilyDoc.OwnerFamily is Family family)
                                {
                                    Parameter builtInFamilyOtherModelCategoryTypeId = family.get_Parameter(BuiltInParameter.FAMILY_CONTENT_CATEGORY);
                                    if (builtInFamilyOtherModelCategoryTypeId != null)
                                    {
                                        // Sets the family category parameter to the raw integer 4;
                                        // if the template has no such parameter, the family keeps
                                        // the template's category.
                                        builtInFamilyOtherModelCategoryTypeId.Set(4);
                                    }
                                }
                                trans.Commit();
                            }

                            using (Transaction trans = new Transaction(tempFamilyDoc))
                            {
                                trans.Start("Add Parameter RPCId");

                                // The IFC export-as family parameter is used to carry the RpcId;
                                // when the template lacks it, the family is still built, just
                                // without the id.
                                FamilyParameter builtRpcIDTypeId = tempFamilyDoc.FamilyManager.get_Parameter(BuiltInParameter.IFC_EXPORT_ELEMENT_AS);
                                if (builtRpcIDTypeId != null)
                                {
                                    tempFamilyDoc.FamilyManager.Set(builtRpcIDTypeId, _rpcGeometries[i].RpcId);
                                }
                                trans.Commit();
                            }
                            string tempFamilyPath = FileSystemBL.CreateTempFamilyForPreview(tempFamilyDoc, "TD_ShadeTree_Planting");
                            Family testFamily = null;
                            var isComplete = false;
                            using (Transaction trans = new Transaction(dummyDoc))
                            {
                                trans.Start("Load from planting.");
                                isComplete = dummyDoc.LoadFamily(tempFamilyPath, new FamilyLoadOption(), out testFamily);
                                trans.Commit();
                            }
                            if (isComplete)
                            {
                                DocumentPreviewSettings documentPreviewSettings = dummyDoc.GetDocumentPreviewSettings();
                                documentPreviewSettings.ForceViewUpdate(true);
                                var idd = testFamily.GetFamilySymbolIds();
                                // Only the first type of the loaded family is rendered; an empty
                                // type list makes First throw, and the catch below absorbs it.
                                var elementType = dummyDoc.GetElement(idd.First()) as FamilySymbol;
                                System.Drawing.Size type = new System.Drawing.Size(100, 100);
                                System.Drawing.Bitmap renderImage = elementType.GetPreviewImage(type);
                                if (renderImage != null)
                                {
                                    _rpcGeometries[i].GeometryImage = CommonConverters.ImageConverterFromResource(renderImage);
                                    FileSystemBL.SaveImageToRPCFolder(_rpcGeometries[i]);
                                }
                                using (Transaction trans = new Transaction(dummyDoc))
                                {
                                    trans.Start("Delete Temp Family.");
                                    dummyDoc.Delete(testFamily.Id);
                                    trans.Commit();
                                }
                            }
                        }
                        catch (Exception) { }
                        // An exception anywhere in one item is swallowed, and progress still
                        // advances to the next item.
                        rpcLoader.UpdateStatus((i + 1) + 1);
                        // Cancellation is checked only after an item finishes, so the current item
                        // always runs to its end.
                        if (rpcLoader.ProcessCancelled)
                        {
                            break;
                        }
                    }
                    rpcLoader.JobCompleted();
                    // Rolling back discards every load and delete made in the dummy project during
                    // the loop.
                    tg.RollBack();
                }
                dummyDoc.Close(false);
            }
        }
    }
}
