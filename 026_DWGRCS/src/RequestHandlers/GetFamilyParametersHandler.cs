/*
 * Builds the parameter lists the UI offers for the families in MainViewModel.FamilyIDs by placing
 * a temporary instance of each family symbol and reading its parameters. Execute records the
 * document in ViewModelManager and resets lstFamiliesParameters. It then runs SetFamilyParameters
 * inside a transaction that is always rolled back, and finally calls
 * ViewModelManager.SetInstancesParametersList once both lists are filled. lstFamiliesParameters
 * ends up holding writable String parameters, while lstFamiliesMeasurableOnlyParameters also holds
 * Length, Width and, in some cases, Double parameters.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using DWGR;
using DWGRCS.MVVM.VM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DWGRCS.RequestHandlers
{
    public class GetFamilyParametersHandler : IExternalEventHandler
    {
        private Document? _doc = null;
        private UIDocument? _uidoc = null;
        private List<View>? _viewList = null;

        public GetFamilyParametersHandler() { }


        public void Execute(UIApplication uiapp)
        {
            _uidoc = uiapp.ActiveUIDocument;
            _doc = _uidoc.Document;
            ViewModelManager.SetDocument(_doc);
            Common.Data.EscSender = Common.EscSender.User;

            try
            {
                MainViewModel.lstFamiliesParameters = new();

                // IsModifiable means a transaction is already open, where a new Transaction cannot
                // start but a SubTransaction can; either way the rollback removes the placed
                // instances and symbol activations, while the collected lists stay in memory.
                if(_doc.IsModifiable)
                {
                    using SubTransaction t1 = new SubTransaction(_doc);
                    {
                        t1.Start();
                        SetFamilyParameters();
                        t1.RollBack();
                    }
                }
                else
                {
                    using Transaction t1 = new Transaction(_doc, "Set family parameters");
                    {
                        t1.Start();
                        SetFamilyParameters();
                        t1.RollBack();
                    }
                }
                ViewModelManager.SetInstancesParametersList();
            }
            catch (Exception ex)
            {
                TaskDialog.Show(GetName(), ex.Message);
            }

        }

        private void SetFamilyParameters()
        {
            // Offsets each placed instance along X in internal units: the first goes at 0, the
            // second at 20, the third at 40.
            double moveX = 0;
            MainViewModel.lstFamiliesMeasurableOnlyParameters = new List<InstanceProperty>();
            MainViewModel.lstFamiliesMeasurableOnlyParameters.Add(new InstanceProperty("Length", false,false));
            MainViewModel.lstFamiliesMeasurableOnlyParameters.Add(new InstanceProperty("Width", false, false));
            foreach (ElementId id in MainViewModel.FamilyIDs)
            {
                // A missing element yields null and is skipped; an element that is not a
                // FamilySymbol makes the cast throw, which ends the scan in Execute's catch.
                FamilySymbol? fa = (FamilySymbol)_doc!.GetElement(id);
                if (fa is not null)
                {
                    // A symbol must be active and the document regenerated before an instance of
                    // it can be created.
                    if (!fa.IsActive)
                    {
                        fa.Activate();
                        _doc.Regenerate();
                    }

                    FamilyInstance instance = _doc!.Create.NewFamilyInstance(new XYZ(moveX, 0, 0), fa, StructuralType.UnknownFraming);
                    moveX += 20;

                    // True when any block in lstRes has an empty AcadAttributes collection; only
                    // then are Double parameters considered.
                    bool isEmpty = MainViewModel.lstRes.Any(item => item.AcadAttributes.Count == 0);

                    foreach (Parameter p in instance.Parameters)
                    {
                        // A parameter qualifies if it is a String, or a Double when isEmpty holds,
                        // is not read-only, and its name is not yet in lstFamiliesParameters;
                        // Double parameters never enter that list, so their names are checked
                        // again below.
                        bool add = (p.StorageType == StorageType.String || (p.StorageType == StorageType.Double && isEmpty)) &&
                            MainViewModel.lstFamiliesParameters.Where(item => item.Name == p.Definition.Name).Count() == 0 &&
                            !p.IsReadOnly;

                        if (add)
                        {
                            bool readOnly = true;
                            if (p.StorageType == StorageType.String)
                            {
                                readOnly = false;
                            }
                            else if (p.StorageType == StorageType.Double)
                            {
                                readOnly = true;
                            }

                            // The Mark parameter is flagged with true in the second argument and
                            // put in both lists, skipping the branches below.
                            if (((InternalDefinition)p.Definition).BuiltInParameter == BuiltInParameter.ALL_MODEL_MARK)
                            {
                                InstanceProperty ip = new InstanceProperty(p.Definition.Name, true, readOnly);
                                MainViewModel.lstFamiliesParameters.Add(ip);
                                MainViewModel.lstFamiliesMeasurableOnlyParameters.Add(ip);
                                continue;
                            }

                            InstanceProperty newProperty = new InstanceProperty(p.Definition.Name, false, readOnly);

                            if (p.StorageType == StorageType.String)
                            {
                                MainViewModel.lstFamiliesParameters.Add(newProperty);
                                MainViewModel.lstFamiliesMeasurableOnlyParameters.Add(newProperty);
                            }
                            else if (p.StorageType == StorageType.Double || p.StorageType == StorageType.Integer)
                            {
                                // Keeps measurable names unique; because Length and Width are
                                // seeded first, a family's own Double Length or Width is not added
                                // a second time.
                                bool isEmpty1 = MainViewModel.lstFamiliesMeasurableOnlyParameters.Where(item => item.Name == p.Definition.Name).Count() == 0;
                                if (isEmpty1)
                                {
                                    MainViewModel.lstFamiliesMeasurableOnlyParameters.Add(newProperty);
                                }
                            }
                        }
                    }
                }
            }
        }

        public string GetName()
        {
            return "Get family parameters";
        }
    }
}
