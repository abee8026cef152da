/*
 * Checks whether a failure posted with a DeleteElements resolution actually gets resolved. Reset
 * registers a warning-level failure definition. BuildSolid creates a throwaway DirectShape, posts
 * that failure against it and reads the outcome after the commit. Both methods take the same Guid
 * from GetFailureDefinitionId, so the failure BuildSolid posts is the one Reset registered, and
 * Reset has to run first.
 */
using System;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class DirectShapeFailureProbe : ISolidBuilder
{
    private Guid GetFailureDefinitionId()
    {
        return new Guid(StringResolver.Lookup2(-1193616067));
    }

    public void Reset()
    {
        // Create a new failure definition
        var failDefniFailures = 
            FailureDefinition.CreateFailureDefinition(
                new FailureDefinitionId(GetFailureDefinitionId()), 
                FailureSeverity.Warning, 
                StringResolver.Lookup2(-1193616106));

        // Add the resolution type and the type
        failDefniFailures.AddResolutionType(
            FailureResolutionType.DeleteElements, 
            StringResolver.Lookup2(-1193616273), typeof(DeleteElements));
    }

    public ContextInfo BuildSolid(Document document)
    {
        // Start a transaction
        using (var transaction = new Transaction(document))
        {
            transaction.Start(StringResolver.Lookup2(-1193622779));
            // The generic-model DirectShape gets no geometry here; it exists only as the element
            // that the posted failure offers to delete.
            var prFailureDefinitionIdObj2 = 
                DirectShape.CreateElement(
                    document, 
                    new ElementId(BuiltInCategory.OST_GenericModel));

            // Post failure
            var failureMessage =
                new FailureMessage(
                    new FailureDefinitionId(
                        GetFailureDefinitionId()));
            failureMessage.AddResolution(
                FailureResolutionType.DeleteElements,
                DeleteElements.Create(document,
                    prFailureDefinitionIdObj2.Id));
            document.PostFailure(failureMessage);

            //Commit transaction
            var transactionStatus = transaction.Commit();
            switch (transactionStatus)
            {
                case TransactionStatus.RolledBack:
                    return ContextInfo.RolledBack;

                // After a commit, an element that is still valid means the DeleteElements
                // resolution was not applied, which is reported as Failure. An element that no
                // longer exists means the failure was resolved by deleting it, which is reported
                // as Success.
                case TransactionStatus.Committed:
                    return prFailureDefinitionIdObj2.IsValidObject
                        ? ContextInfo.Failure
                        : ContextInfo.Success;

                // Any commit status other than RolledBack or Committed throws.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
