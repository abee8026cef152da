/*
 * Revit external event handler that finishes an alignment editing session;
 * RollbackTransactionsHandler raises FinishExternalEventHander.Instance once it has undone the
 * session's steps. Execute restores the saved view navigation. When IsFinish is set, it rebuilds
 * the active state's alignment as a Revit element inside one transaction group and stores the
 * alignment data on that element. If the active state is still the initial state of a new
 * alignment, nothing is built. Thin lines are restored at the end, except when there is no active
 * alignment, where Execute returns early.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System;
using System.Linq;
using AlignmentCreator.Common.AlignmentCreation;
using AlignmentCreator.Common.Data.Entities.CurveSettingsData;
using AlignmentCreator.Common.States.AlignmentStates;
using BralaVik;
using AlignmentData = AlignmentCreator.Common.Data.Entities.AlignmentData.EnvAlignment;
using AlignmentStorage = AlignmentCreator.Storages.AlignmentStorage;
namespace AlignmentCreator.Common.Handers;

public class FinishExternalEventHander : IExternalEventHandler
{
    /// <summary>
    /// Static, so one flag serves every instance; only the parameterless constructor resets it to
    /// false, and Execute builds anything only while it is true.
    /// </summary>
    public static bool IsFinish;
    public static ExternalEvent Instance;
 
    public FinishExternalEventHander(Document doc)
    {
        this.doc = doc;
    }
    public FinishExternalEventHander()
    {
        IsFinish = false;
    }
 
    /// <summary>
    /// Set only by the document constructor; all of Execute's transactions run against this
    /// document.
    /// </summary>
    private Document doc;
 
    public string GetName()
    {
        return "FinishCreateAlignment";
    }
 
    public void Execute(UIApplication uiapp)
    {
        try
        {
            // Brings back the views saved by RollbackTransactionsHandler; any failure is ignored
            // so finishing still goes on.
            RollbackTransactionsHandler.ViewNavigator?.Restore();
        }
        catch
        {
        }
        if (AlignmentStatesManager.ActiveState?.EnvAlignment == null)
        {
            return;
        }
        if (IsFinish)
        {
            using TransactionGroup transGroup = new TransactionGroup(doc);
            // Assimilate at the end merges everything below into a single undo entry under this
            // localized name.
            transGroup.Start(LocalizationHelper.bfz("Create Alignment"));
            try
            {
                if (AlignmentStatesManager.InitialState?.Guid.Equals(AlignmentStatesManager.ActiveState?.Guid) == true &&
                    AlignmentStatesManager.ActiveState?.EnvAlignment?.IsNewInstance == true)
                {
                    using Transaction t = new Transaction(doc);
                    // A transaction is opened only when none is running; if the document is
                    // already modifiable, the work joins the open transaction, and HasStarted then
                    // keeps this code from committing it.
                    if (!doc.IsModifiable)
                    {
                        t.Start("Пустая транзакция");
                    }
                    // Creates a generic-model DirectShape and deletes it at once, so the group
                    // records a change while the document keeps no new element.
                    var dShape = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
                    doc.Delete(dShape.Id);
                    if (t.HasStarted())
                    {
                        t.Commit();
                    }
                }
                else
                {
                    using Transaction t2 = new Transaction(doc);
                    if (!doc.IsModifiable)
                    {
                        t2.Start("Пустая транзакция");
                    }
                    AlignmentSetup.DeleteUnusedDirectShapes(doc);
                    
                    object el = AlignmentElementBuilder.CreateAlignmentElement(doc, AlignmentStatesManager.ActiveState?.EnvAlignment);
                    if (t2.HasStarted())
                    {
                        t2.Commit();
                    }
                    // Data is stored only when the created element exists and is still valid;
                    // otherwise the group holds just the committed transaction.
                    if (el != null && AlignmentFactory.Element(el)?.IsValidObject == true)
                    {
                            AlignmentData alignment = new AlignmentData(el);
                            AlignmentStatesManager.ActiveState?.EnvAlignment?.CloneGeometryDataToEnvAlignment(
                                alignment);
                            alignment.CrossSections = AlignmentStatesManager.ActiveState?.EnvAlignment
                                ?.CrossSections.Where(c => c.IsCrossSectionActive)
                                .Select(c => c.Clone())
                                .ToList();
                            // Cross-section geometry is rebuilt on the new alignment, from the
                            // active sections cloned above, before its face vertices are collected
                            // for storage.
                            alignment.RebuildCrossSectionGeometry(false);
                            var referenceSurfaceGeometry = CrossSectionSolidBuilder.CollectFaceVertices(alignment.ReferenceSurfaceGeometry);
                            AlignmentStorage.SetData(AlignmentFactory.Element(el), alignment, referenceSurfaceGeometry);
                    }
                    
                }

                transGroup.Assimilate();
            }
            catch (Exception ex)
            {
                // On any failure, the whole group is rolled back if it is still open, undoing
                // every transaction inside it, and the message is shown.
                if (transGroup.GetStatus() == TransactionStatus.Started)
                {
                    transGroup.RollBack();
                }
                TaskDialog.Show(GetName(), ex.Message);
            }
        }
        AlignmentSetup.RestoreThinLines();
    }
}
