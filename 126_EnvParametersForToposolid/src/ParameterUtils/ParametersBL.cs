/*
 * Registers and detects five earthwork shared parameters, identified by fixed GUIDs, on
 * toposolids, and handles a foundation family that may carry them. CreateParameters binds the five
 * definitions to the Toposolid category through a temporary shared parameter file.
 * CheckIfParameterExist confirms the binding on a temporary toposolid that is then rolled back,
 * and DeleteExistingParameterIfExistsButWithoutBinding deletes elements carrying those GUIDs.
 * CheckIfFamilyExists searches structural foundation families for the GUIDs, and LoadDefaultFamily
 * loads a family file stored beside the assembly. Only the GUID constants are shared, and the
 * methods that change the document open their own transactions, so they must be called while no
 * transaction is open.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CutFillCalculation;
using EnvParametersForToposolid.MultiLang;
using EnvParametersForToposolid.GeomUtils;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Events;

namespace EnvParametersForToposolid.ParameterUtils
{
    public static class ParametersBL
    {
        /// <summary>
        /// These five GUIDs identify the earthwork parameters in every lookup, and CreateParameters
        /// also uses each GUID string as the parameter name. Lookups compare against
        /// Guid.ToString(), which gives lowercase hyphenated text, so the constants must stay in
        /// that exact form to match.
        /// </summary>
        public const string CALCULATEEARTHWORKSGUID = "b099ddd5-e920-44a2-82bb-678198d0dd8c";
        public const string EARTHWORKNETGUID = "63c7b3f1-250c-4b78-8518-11a22d89fb5f";
        public const string EARTHWORKFILLGUID = "150393da-f9e2-4f06-9524-a8b303c87883";
        public const string EARTHWORKCUTGUID = "dbb0886a-6f15-4e74-8f5c-618183307449";
        public const string WARNINGEARTHWORKCALCULATIONGUID = "9f9c887c-d9a5-4536-94ac-88f864eeb66e";
        /// <summary>
        /// Returns true as soon as one structural foundation type belongs to a family whose family
        /// document defines all five GUIDs. symbId is set to -1 in every case and carries no type
        /// id. Because it calls EditFamily, it must not run while the host document has an open
        /// transaction.
        /// </summary>
        public static bool CheckIfFamilyExists(Document doc, out int symbId)
        {
            bool result = false;

            // Only element types are collected, so each FamilySymbol is visited, and a family with
            // several types is opened once per type.
            FilteredElementCollector collector = new FilteredElementCollector(doc)
                        .OfCategory(BuiltInCategory.OST_StructuralFoundation)
                        .WhereElementIsElementType();

            List<FamilySymbol> familiessymbols =
                collector.Cast<FamilySymbol>().ToList();

            foreach (FamilySymbol x in familiessymbols)
            {
                bool isPasNorm = false;
                bool isNm = false;
                bool isVol = false;
                bool isDepths = false;
                bool isSpot = false;

                // EditFamily opens the family as a separate document, which lets its
                // SharedParameterElement list be read without changing the host document.
                Document famdoc = doc.EditFamily(x.Family);
                FilteredElementCollector sharedFilterCollector =
                  new FilteredElementCollector(famdoc)
                  .OfClass(typeof(SharedParameterElement));
                IEnumerable<SharedParameterElement> sharedParameters =
                  sharedFilterCollector.Cast<SharedParameterElement>();

                // Each flag is set on its own, so element order does not matter. A family missing
                // any one GUID leaves that flag false and fails the test below.
                foreach (SharedParameterElement sparamE in sharedParameters)
                {
                    if (sparamE.GuidValue.ToString() == CALCULATEEARTHWORKSGUID)
                    {
                        isPasNorm = 1 == 1;
                    }
                    if (sparamE.GuidValue.ToString() == EARTHWORKNETGUID)
                    {
                        isNm = 1 == 1;
                    }
                    if (sparamE.GuidValue.ToString() == EARTHWORKFILLGUID)
                    {
                        isVol = 1 == 1;
                    }

                    if (sparamE.GuidValue.ToString() == EARTHWORKCUTGUID)
                    {
                        isDepths = 1 == 1;
                    }

                    if (sparamE.GuidValue.ToString() == WARNINGEARTHWORKCALCULATIONGUID)
                    {
                        isSpot = 1 == 1;
                    }
                }

                // The first family passing all five checks ends the search. If none passes, result
                // stays false, which includes a document with no foundation types.
                if (isPasNorm && isNm && isVol && isDepths && isSpot)
                {
                    result = true;
                    break;
                }
            }

            symbId = -1;
            return result;
        }

        /// <summary>
        /// Finds the document's SharedParameterElements whose GUID matches one of the five
        /// constants and deletes them together in one transaction. Bindings are not inspected, so a
        /// matching element is deleted whether it is bound or not. When nothing matches, no
        /// transaction is started and the document is untouched. Must be called outside any open
        /// transaction.
        /// </summary>
        public static void DeleteExistingParameterIfExistsButWithoutBinding(Document doc)
        {
            FilteredElementCollector collector =
              new FilteredElementCollector(doc)
                .OfClass(typeof(SharedParameterElement));

            SharedParameterElement SharedParameterElement1 = null;
            SharedParameterElement SharedParameterElement2 = null;
            SharedParameterElement SharedParameterElement3 = null;
            SharedParameterElement SharedParameterElement4 = null;
            SharedParameterElement SharedParameterElement5 = null;

            IEnumerable<SharedParameterElement> sharedParameters =
              collector.Cast<SharedParameterElement>();

            // Each slot keeps the last element seen for its GUID, and an element can match at most
            // one slot because the five GUIDs differ.
            foreach (SharedParameterElement sparamE in sharedParameters)
            {
                if (sparamE.GuidValue.ToString() == CALCULATEEARTHWORKSGUID)
                {
                    SharedParameterElement1 = sparamE;
                }
                if (sparamE.GuidValue.ToString() == EARTHWORKNETGUID)
                {
                    SharedParameterElement2 = sparamE;
                }
                if (sparamE.GuidValue.ToString() == EARTHWORKFILLGUID)
                {
                    SharedParameterElement3 = sparamE;
                }
                if (sparamE.GuidValue.ToString() == EARTHWORKCUTGUID)
                {
                    SharedParameterElement4 = sparamE;
                }
                if (sparamE.GuidValue.ToString() == WARNINGEARTHWORKCALCULATIONGUID)
                {
                    SharedParameterElement5 = sparamE;
                }
            }

            // Unmatched slots stay null and are filtered out, so the list holds zero to five
            // elements; for example, it holds two if only the fill and cut parameters exist.
            List<SharedParameterElement> sharedParametersNotNull = new List<SharedParameterElement>
            {
                SharedParameterElement1,
                SharedParameterElement2,
                SharedParameterElement3,
                SharedParameterElement4,
                SharedParameterElement5
            }.Where(x => x != null).ToList();

            List<ElementId> sharedParametersIds = null;
            if (sharedParametersNotNull != null)
            {
                if (sharedParametersNotNull.Any())
                {
                    sharedParametersIds = sharedParametersNotNull.Select(x => x.Id).ToList();
                }
            }

            // sharedParametersIds stays null when nothing matched, and that is how the empty case
            // skips the transaction below.
            if (sharedParametersIds != null)
            {
                if (sharedParametersIds.Any())
                {
                    // All ids go to a single Delete call, so every removal lands in the same
                    // committed transaction.
                    using (Transaction transaction = new Transaction(doc))
                    {
                        transaction.Start(Messages.TransactionNameGlobal.Message);

                        doc.Delete(sharedParametersIds);

                        transaction.Commit();
                    }
                }
            }
        }
        /// <summary>
        /// Loads FoundationAlongPlan.rfa from the folder holding the executing assembly and returns
        /// LoadFamily's boolean, with loadedFamily set by that call. An exception during loading is
        /// caught and ignored, which leaves result false.
        /// </summary>
        public static bool LoadDefaultFamily(Document doc, out Family loadedFamily)
        {
            bool result = false;
            loadedFamily = null;

            string assemblyLocation = Assembly.GetExecutingAssembly().Location;

            // Get the directory of the assembly
            string assemblyDirectory = Path.GetDirectoryName(assemblyLocation);

            // Construct the full path to the .rfa file
            string fullPath = Path.Combine(assemblyDirectory, "FoundationAlongPlan.rfa");

            // Checked up front, so a missing file returns false without starting a transaction.
            bool fileExists = File.Exists(fullPath);
            if (!fileExists)
            {
                // The .rfa file is not found
                return result;
            }

            using (Transaction transaction = new Transaction(doc))
            {
                try
                {
                    transaction.Start(Messages.TransactionNameGlobal.Message);

                    // The boolean from LoadFamily is passed through unchanged, and the transaction
                    // is committed whatever its value.
                    bool loadedFamilyResult = doc.LoadFamily(fullPath, out loadedFamily);
                    result = loadedFamilyResult;

                    transaction.Commit();
                }
                catch (Exception ex)
                {
                }
            }
            // Reached with false after a caught exception; in that case the using block disposes
            // the started transaction without committing it.
            return result;
        }
        /// <summary>
        /// Tests whether the five parameters really exist on toposolid instances by creating a
        /// temporary toposolid and reading its parameters by GUID. Returns true only when all five
        /// are present, with parameterId set to the id value of the CALCULATEEARTHWORKSGUID
        /// parameter. The document needs at least one ToposolidType and one Level, and no
        /// transaction may be open.
        /// </summary>
        public static bool CheckIfParameterExist(Document doc, out long parameterId)
        {
            bool result = false;
            // This default survives every failing case; for example, if four of the five
            // parameters are found, parameterId stays ElementId.InvalidElementId.Value.
            parameterId = ElementId.InvalidElementId.Value;
            // The group wraps the creation transaction, so the rollback at the end discards the
            // temporary toposolid and leaves the document as it was.
            using (TransactionGroup transactionGroup = new TransactionGroup(doc))
            {
                transactionGroup.Start(Messages.TransactionNameGlobal.Message);

                // The first ToposolidType and the first Level found are used, since only whether
                // the parameters are present is read afterwards.
                ElementId toposolidTypeId =
                        new FilteredElementCollector(doc)
                        .OfClass(typeof(ToposolidType))
                        .FirstElementId();

                Toposolid topodolidDummy = null;
                ElementId levelId =
                        new FilteredElementCollector(doc)
                        .OfClass(typeof(Level))
                        .FirstElementId();
                try
                {
                    using (Transaction transaction = new Transaction(doc))
                    {
                        Autodesk.Revit.ApplicationServices.Application app = doc.Application;
                        // The handler is attached only around this commit, so it sees the failures
                        // raised by creating the temporary toposolid. It is detached right after,
                        // so later transactions are not affected.
                        app.FailuresProcessing += Messages.DeleteWarning.DeleteDummyToposolid;
                        // The boundary loop is built before the transaction starts, and its shape
                        // comes from GeometryBL.
                        CurveLoop curveLoop = GeometryBL.CreateTempCurveLoop(doc);

                        transaction.Start(Messages.TransactionNameCreateTempToposolid.Message);

                        topodolidDummy = Toposolid.Create(doc, new List<CurveLoop> { curveLoop }, toposolidTypeId, levelId);

                        transaction.Commit();
                        app.FailuresProcessing -= Messages.DeleteWarning.DeleteDummyToposolid;
                    }
                }
                catch (Exception ex)
                {
                    // Detaches the handler on the exception path too, because the normal detach
                    // after Commit is skipped when an exception is thrown.
                    Autodesk.Revit.ApplicationServices.Application app = doc.Application;
                    app.FailuresProcessing -= Messages.DeleteWarning.DeleteDummyToposolid;
                }

                // Parameters bound to the Toposolid category appear on the new instance, so a null
                // here means that GUID's parameter is not available on toposolids.
                Parameter argsPasNorm = topodolidDummy.get_Parameter(new Guid(ParametersBL.CALCULATEEARTHWORKSGUID));

                Parameter argsNm = topodolidDummy.get_Parameter(new Guid(ParametersBL.EARTHWORKNETGUID));

                Parameter argsVol = topodolidDummy.get_Parameter(new Guid(ParametersBL.EARTHWORKFILLGUID));

                Parameter argsDepths = topodolidDummy.get_Parameter(new Guid(ParametersBL.EARTHWORKCUTGUID));

                Parameter argsSpot = topodolidDummy.get_Parameter(new Guid(ParametersBL.WARNINGEARTHWORKCALCULATIONGUID));

                bool isPasNorm = argsPasNorm != null;
                bool isNm = argsNm != null;
                bool isVol = argsVol != null;
                bool isDepths = argsDepths != null;
                bool isSpot = argsSpot != null;

                // All five must be non-null; any single missing parameter makes the whole check
                // false.
                if (isPasNorm && isNm && isVol && isDepths && isSpot)
                {
                    result = true;

                    // The id is read here, before the rollback below, while the temporary
                    // toposolid still exists.
                    parameterId = argsPasNorm.Id.Value;
                }

                // Rolling back instead of assimilating keeps the temporary toposolid from
                // persisting; the values needed afterwards were already copied into result and
                // parameterId.
                transactionGroup.RollBack();

            }

            return result;
        }
        /// <summary>
        /// Creates the five shared parameter definitions and binds them as instance parameters of
        /// the Toposolid category. It points the application at a new empty temporary file and
        /// writes each definition into its own uniquely named group. It then binds all five in one
        /// transaction, restores the previous shared parameter file name and deletes the temporary
        /// file. The yes/no parameter is user-editable, while the three volume parameters and the
        /// text parameter are read-only and hidden when empty. Must be called outside an open
        /// transaction.
        /// </summary>
        public static void CreateParameters(Document doc)
        {
            //We are going to create data for this class
            ExternalDefinitionCreationOptions ExternalDefinitionCreationOptions1;

            //It is necessary that we generate a shared parameters file for Revit hold some value
            //as group value, so we check if it exists previously and save it for restore it
            //after we finish our operations
            string origFileHolder = doc.Application.SharedParametersFilename;

            //We set temporal name file for shared parameters
            string tempFile = Path.GetTempFileName() + ".txt";

            //We create the temporary file
            using (FileStream fileStream = File.Create(tempFile)) ;

            //We set the empty file as the source of shared parameters
            doc.Application.SharedParametersFilename = tempFile;

            //ParameterBL.calculateearthworks
            ExternalDefinitionCreationOptions1 = new ExternalDefinitionCreationOptions(ParametersBL.CALCULATEEARTHWORKSGUID,
              SpecTypeId.Boolean.YesNo)
            {
                GUID = new Guid(ParametersBL.CALCULATEEARTHWORKSGUID),
                Visible = true,
                UserModifiable = true,
                HideWhenNoValue = false,
                Description = MultiLangController.GetStringValueByVariableName("ParameterDESC") + ": "
                    + MultiLangController.GetStringValueByVariableName("parameterPASNORM2INFO") + System.Environment.NewLine
                    + MultiLangController.GetStringValueByVariableName("parameterPASNORM2RESULT")
                    + System.Environment.NewLine + System.Environment.NewLine + MultiLangController.GetStringValueByVariableName("parameterPASNORM2RESULT2")
                    + System.Environment.NewLine + System.Environment.NewLine + MultiLangController.GetStringValueByVariableName("parameterPASNORM2RESULT3")
            };

            // Create an new ExternalDefinition instance
            //The below line of code does the followings:
            //1.- tells the revit document we are going to work with shared parameters file
            //2.- access to the Groups ofD parameters of the shared parameters file
            //3.- Creates a new group shared parameter in the shared parameters file
            //4.- Access the Definitions of the created parameter
            ExternalDefinition ExternalDefinitionParametroCalculeArg1 =
              doc.Application.OpenSharedParameterFile().Groups.Create("TempGroupPasNrm").Definitions.Create(
                ExternalDefinitionCreationOptions1) as ExternalDefinition;

            //We set options for create the shared parameter EarthWork out
            ExternalDefinitionCreationOptions ExternalDefinitionCreationOptions2 =
              new ExternalDefinitionCreationOptions(ParametersBL.EARTHWORKNETGUID, SpecTypeId.Volume)
              {
                  GUID = new Guid(ParametersBL.EARTHWORKNETGUID),
                  Visible = true,
                  UserModifiable = false,
                  HideWhenNoValue = true,
                  Description = MultiLangController.GetStringValueByVariableName("ParameterDESC") + ": "
                    + MultiLangController.GetStringValueByVariableName("parameterPASNORM2RESULT") + System.Environment.NewLine
                    + MultiLangController.GetStringValueByVariableName("parameterPASNORM2RESULT2")
              };

            //We create the parameter EarthWork out
            ExternalDefinition ExternalDefinitionParameterNm =
              doc.Application.OpenSharedParameterFile().Groups.Create("TempGroup1").
                Definitions.Create(ExternalDefinitionCreationOptions2) as ExternalDefinition;

            //We set options for create the shared parameter of soil Volume
            ExternalDefinitionCreationOptions ExternalDefinitionCreationOptions3 =
              new ExternalDefinitionCreationOptions(ParametersBL.EARTHWORKFILLGUID, SpecTypeId.Volume)
              {
                  GUID = new Guid(ParametersBL.EARTHWORKFILLGUID),
                  Visible = true,
                  UserModifiable = false,
                  HideWhenNoValue = true,
                  Description = MultiLangController.GetStringValueByVariableName("ParameterDESC") + ": "
                    + MultiLangController.GetStringValueByVariableName("parameterPASNORM2RESULT")
              };

            //We create the parameter Volume of soil
            ExternalDefinition ExternalDefinitionParameterVol =
              doc.Application.OpenSharedParameterFile().Groups.Create("TempGroup2").
                Definitions.Create(ExternalDefinitionCreationOptions3) as ExternalDefinition;


            //We set options for create the shared parameter of depth of soil
            ExternalDefinitionCreationOptions ExternalDefinitionCreationOptions4 =
              new ExternalDefinitionCreationOptions(ParametersBL.EARTHWORKCUTGUID, SpecTypeId.Volume)
              {
                  GUID = new Guid(ParametersBL.EARTHWORKCUTGUID),
                  Visible = true,
                  UserModifiable = false,
                  HideWhenNoValue = true
              };
            // The description is assigned after the initializer here, which has the same effect as
            // setting it inside it; the cut parameter gets only the general result text.
            ExternalDefinitionCreationOptions4.Description = MultiLangController.GetStringValueByVariableName("ParameterDESC") + ": "
                    + MultiLangController.GetStringValueByVariableName("parameterPASNORM2RESULT");
            //We create the parameter of depth of soil
            //2.- Access the Definitions of the created parameter
            ExternalDefinition ExternalDefinitionParameterDepths =
              doc.Application.OpenSharedParameterFile().Groups.Create("TempGroup3").
                Definitions.Create(ExternalDefinitionCreationOptions4) as ExternalDefinition;

            //We set options for create the shared parameter of spot earth work to estimate
            ExternalDefinitionCreationOptions ExternalDefinitionCreationOptions5 =
              new ExternalDefinitionCreationOptions(ParametersBL.WARNINGEARTHWORKCALCULATIONGUID, SpecTypeId.String.Text)
              {
                  GUID = new Guid(ParametersBL.WARNINGEARTHWORKCALCULATIONGUID),
                  Visible = true,
                  UserModifiable = false,
                  HideWhenNoValue = true
              };
            // The warning parameter is a text parameter, unlike the three volume ones, and its
            // description uses the third result message.
            ExternalDefinitionCreationOptions5.Description = MultiLangController.GetStringValueByVariableName("ParameterDESC") + ": "
                    + MultiLangController.GetStringValueByVariableName("parameterPASNORM2RESULT3");
            //We create the parameter spot earth work to estimate
            //2.- Access the Definitions of the created parameter
            ExternalDefinition ExternalDefinitionParameterSpot =
              doc.Application.OpenSharedParameterFile().Groups.Create("TempGroup4").
                Definitions.Create(ExternalDefinitionCreationOptions5) as ExternalDefinition;

            //Once the parameters have been created, we are going to tell the document what the correct parameters are
            //that we are going to work with
            using (Transaction transaction = new Transaction(doc))
            {

                // The five definitions already exist in the temporary file; this transaction only
                // attaches them to the document.
                transaction.Start(Messages.TransactionNameAddParameterToDocument.Message);

                CategorySet category = doc.Application.Create.NewCategorySet();

                // A single category set holding only Toposolid is shared by all five bindings, so
                // every parameter applies to toposolid instances only.
                Category cat = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Toposolid);

                category.Insert(cat);

                // We create an instance of the parameter.
                InstanceBinding instanceBinding = doc.Application.Create.NewInstanceBinding(category);

                // We finally associate that created parameter with the Revit document
                doc.ParameterBindings.Insert(ExternalDefinitionParametroCalculeArg1, instanceBinding, GroupTypeId.Geometry);

                // Every insert reuses the same instance binding and the Geometry group, so the
                // five parameters are listed together under that group.
                doc.ParameterBindings.Insert(ExternalDefinitionParameterNm, instanceBinding, GroupTypeId.Geometry);

                doc.ParameterBindings.Insert(ExternalDefinitionParameterVol, instanceBinding, GroupTypeId.Geometry);

                doc.ParameterBindings.Insert(ExternalDefinitionParameterDepths, instanceBinding, GroupTypeId.Geometry);

                doc.ParameterBindings.Insert(ExternalDefinitionParameterSpot, instanceBinding, GroupTypeId.Geometry);

                // Bindings are committed before the file name is restored, and once inserted the
                // definitions are held by the document and no longer need the temporary file.
                transaction.Commit();

                //We restore the old file that was created
                doc.Application.SharedParametersFilename = origFileHolder;
                // The application's shared parameter file name was restored on the line above, so
                // the application no longer points at this file when it is deleted.
                File.Delete(tempFile);

            }

            doc.Regenerate();
        }
    }
}
