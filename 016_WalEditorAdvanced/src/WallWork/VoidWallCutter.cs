/*
 * Makes family instances cut walls as voids. The list overloads fan out to Cut(instance, wall),
 * which returns early when CountFFInInstance is zero. Otherwise it opens its own transaction,
 * removes any existing cut, and adds the cut again. If that commit does not succeed, a second
 * transaction sets ShiftParameter to +ShiftValue when the instance name contains
 * TransactionN.IsForWallText, or to -ShiftValue otherwise, and adds the cut again.
 */
using Autodesk.Revit.DB;

using System.Collections.Generic;

using WalEditorAdvanced.Common;

using WalEditorAdvanced.FamilyWork;



namespace WalEditorAdvanced.WallWork

{

    static class VoidWallCutter

    {

        const BuiltInParameter ShiftParameter = (BuiltInParameter)(-1001364);

        const double ShiftValue = 0.0164042;



        public static void Cut(Element instance, List<Wall> walls)

        {
            walls.ForEach(wall =>
            Cut(instance, wall)
           );

        }



        public static void Cut(List<FamilyInstance> instances, Wall wall)

        {

            instances.ForEach(instance =>

                        Cut(instance, wall)

            );

        }



        public static void Cut(Element instance, Wall wall)

        {



            if (CountFFInInstance.Get(instance.ToFamilyInstance()) == 0)

            {

                return;

            }



            Document doc = instance.Document;



            using (Transaction t = new Transaction(doc))

            {

                // The same options go to Commit, so failures raised by the cut pass through
                // FailureProcessing, and a rollback clears them.
                var failureOption = t.GetFailureHandlingOptions();

                failureOption.SetFailuresPreprocessor(new FailureProcessing());

                failureOption.SetClearAfterRollback(true);

                t.SetFailureHandlingOptions(failureOption);



                t.Start(TransactionN.CutTransactionName);



                // Removing first means AddInstanceVoidCut is never asked to add a cut that already
                // exists.
                if (InstanceVoidCutUtils.InstanceVoidCutExists(wall, instance))

                {

                    InstanceVoidCutUtils.RemoveInstanceVoidCut(doc, wall, instance);

                }



                InstanceVoidCutUtils.AddInstanceVoidCut(doc, wall, instance);



                var isNeedReloadIfExist = t.Commit(failureOption);



                if (isNeedReloadIfExist != TransactionStatus.Committed)

                {

                    using (Transaction t2 = new Transaction(doc, TransactionN.Delete2milliTransactionName))

                    {

                        t2.Start();



                        // This retry runs with default failure handling, unlike the first attempt.
                        if (instance.Name.Contains(TransactionN.IsForWallText))

                            instance.get_Parameter(ShiftParameter).Set(
                                ShiftValue);

                        else

                            instance.get_Parameter(ShiftParameter).Set(-ShiftValue);



                        InstanceVoidCutUtils.AddInstanceVoidCut(doc, wall, instance);



                        t2.Commit();

                    }
                }

            }

        }

    }

}
