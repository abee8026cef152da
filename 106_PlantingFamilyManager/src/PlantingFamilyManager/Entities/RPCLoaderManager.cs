/*
 * Builds preview images for a list of RPC geometries while a modal progress window is shown.
 * DoWork opens the RPCLoader dialog, owned by the graphic-representation view, and hooks
 * ProcessRPCGeometries to its ContentRendered event, so the work starts once the dialog has drawn
 * and runs inside ShowDialog. For each geometry, a new family document is made from the family
 * template and given the geometry's RpcId. It is then saved as a temporary RFA and loaded into the
 * dummy project, and its first type's preview is stored on the geometry and saved to disk. The
 * dummy project is only changed inside one transaction group, which is rolled back before the
 * project is closed unsaved.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Autodesk.Revit.DB;
using PlantingFamilyManager.Handlers;
using PlantingFamilyManager.Main;
using PlantingFamilyManager.Views.Converters;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ChildViews;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities;

namespace PlantingFamilyManager.Entities
{
    public class RPCLoaderManager
    {
        #region Init, Fields, Properties

        private Document _doc;
        /// <summary>
        /// Entries are updated in place: GeometryImage is set on each entry whose preview could be
        /// made, and entries that fail keep their old image.
        /// </summary>
        private List<EnvRPCGeometry> _rpcGeometries;
        private ModifyGraphRepresentationView _modifyGraphRepresentationView;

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

        #endregion

        #region Methods
        
        public void DoWork()
        {
            // The third argument is Count + 1 and each finished item reports i + 2. With 3
            // geometries the status goes 2, 3, 4 and ends equal to that argument.
            RPCLoader loaderWindow = new RPCLoader(1, 0, _rpcGeometries.Count + 1);
            loaderWindow.Owner = _modifyGraphRepresentationView;
            // The handler must be attached before ShowDialog, because ShowDialog blocks until the
            // window closes. The handler then runs on the UI thread after the first render.
            loaderWindow.ContentRendered += new EventHandler(ProcessRPCGeometries);
            loaderWindow.ShowDialog();
        }

        private void ProcessRPCGeometries(object sender, EventArgs e)
        {
            // The handler only acts when the sender is an RPCLoader; for any other sender nothing
            // happens.
            RPCLoader worker = sender as RPCLoader;
            if (worker != null)
            {
                // One dummy project is opened for the whole run and reused as the host that each
                // family is loaded into to get its preview.
                Document dummyDoc = _doc.Application.OpenDocumentFile(ApplicationSettings.DummyProject);
                // This group is never committed, only rolled back after the loop, so nothing done
                // to the dummy project is kept.
                TransactionGroup trans = new TransactionGroup(dummyDoc);
                trans.Start("DUMMY");
                for (int i = 0; i < _rpcGeometries.Count; i++)
                {
                    try
                    {
                        // A fresh family document is made from the template for every geometry.
                        Document familyDoc = _doc.Application.NewFamilyDocument(ApplicationSettings.FamilyTemplate);
                        using (Transaction t1 = new Transaction(familyDoc))
                        {
                            t1.Start("DUMMY");
                            Family fam = familyDoc.OwnerFamily;
                            if (fam != null)
                            {
                                // Writes the owner family's category through its built-in
                                // parameter, using the value as given. A missing owner family or
                                // parameter is skipped.
                                Parameter parPlantingType = fam.get_Parameter(BuiltInParameter.FAMILY_CATEGORY_PARAM);
                                if (parPlantingType != null)
                                {
                                    parPlantingType.Set(4);
                                }
                            }

                            t1.Commit();
                        }
                        
                        using (Transaction t = new Transaction(familyDoc))
                        {
                            t.Start("DUMMY");
                            // If the template has no ID_PARAM family parameter, the RpcId is not
                            // written, and the family is still saved and previewed.
                            FamilyParameter fp = familyDoc.FamilyManager.get_Parameter(BuiltInParameter.ID_PARAM);
                            if (fp != null)
                            {
                                familyDoc.FamilyManager.Set(fp, _rpcGeometries[i].RpcId);
                            }
                            t.Commit();
                        }

                        // Save a temporary RFA file
                        string tempFilename = FileSystemBL.CreateTempFamilyForPreview(familyDoc, familyDoc.Title);  
                        
                        Family loadedFamily = null;
                        bool isLoaded = false;
                        using (Transaction t = new Transaction(dummyDoc))
                        {
                            t.Start("DUMMY");
                            // LoadFamily reports success in its return value. When it is false,
                            // loadedFamily is not used and no image is made for this item.
                            isLoaded = dummyDoc.LoadFamily(tempFilename, new FamilyLoadOptions(), out loadedFamily);
                            t.Commit();
                        }
                        
                        if (isLoaded)
                        {
                            DocumentPreviewSettings docSettings = dummyDoc.GetDocumentPreviewSettings();
                            docSettings.ForceViewUpdate(true);
                            
                            // Only the first type of the loaded family is previewed, at a
                            // requested size of 100 by 100 pixels.
                            FamilySymbol loadedSymbol = dummyDoc.GetElement(loadedFamily.GetFamilySymbolIds().First()) as FamilySymbol;
                            Size size = new Size(100,100);
                            Bitmap bmp = loadedSymbol.GetPreviewImage(size);
                            // GetPreviewImage can return null. In that case the geometry's image
                            // is not set and nothing is saved to the RPC folder.
                            if (bmp != null)
                            {
                                _rpcGeometries[i].GeometryImage = CommonConverters.ImageConverterFromResource(bmp);
                                FileSystemBL.SaveImageToRPCFolder(_rpcGeometries[i]);
                            }
                            using (Transaction t = new Transaction(dummyDoc))
                            {
                                t.Start("Delete Temp");
                                // Deletes the loaded family in its own transaction before the next
                                // item; the outer group's rollback also undoes the load.
                                dummyDoc.Delete(loadedFamily.Id);
                                t.Commit();
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }

                    // An exception for one geometry is swallowed, so progress still advances and
                    // the loop goes on to the next item. Cancellation is checked only after an
                    // item is done, so the current item always finishes.
                    worker.UpdateStatus(i + 2);
                    if (worker.ProcessCancelled)
                    {
                        break;
                    }
                }

                // Runs whether the loop ended normally or was cancelled. It signals the dialog,
                // discards all dummy-project changes and closes the project without saving.
                worker.JobCompleted();
                trans.RollBack();
                dummyDoc.Close(false);
                
                
            }
        }

        #endregion
    }
}
