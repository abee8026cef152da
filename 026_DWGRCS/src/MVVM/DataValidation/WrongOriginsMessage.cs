using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace DWGRCS.MVVM.DataValidation;

/// <summary>
/// Registers and posts a Revit warning for blocks that share one insertion point.
/// </summary>
public class WrongOriginsMessage
{
    /// <summary>
    /// This GUID must stay fixed; Init and Post find the same failure definition through it.
    /// </summary>
    private Guid failureGUid = new Guid("294FEBF7-BF77-4C9B-B9FF-E8D62B7877D6");
    private string comment = Translation.Dictionary.MultipleFamilySelectionWarning;
    private string failureSolvingCommentIgnore = Translation.Dictionary.btnMultipleFamilyIgnore;
    private string failureSolvingCommentMove = Translation.Dictionary.btnMultipleFamilyMove;

    public WrongOriginsMessage()
    {
        
    }
    public void Init()

    {
        var failureId = new FailureDefinitionId(failureGUid);

        var definition = FailureDefinition.CreateFailureDefinition(
            failureId,
            FailureSeverity.Warning,
            comment

        );

        // The only resolution offered deletes the failing elements.
        definition.AddResolutionType(FailureResolutionType.DeleteElements, failureSolvingCommentIgnore, typeof(Autodesk.Revit.DB.DeleteElements));
    }
    
    /// <summary>
    /// Post first duplicates a wall type inside the open transaction, then posts the warning. It
    /// expects a running transaction.
    /// </summary>
    public void Post(Document doc, IList<ElementId> idsToHighlight)
    {
        //добавление нового типа сюда,
        var newFamily = DuplicateFamilyObj(doc);
        

        var failureMessage = new FailureMessage(new FailureDefinitionId(failureGUid));
        failureMessage.AddResolution(FailureResolutionType.DeleteElements, Autodesk.Revit.DB.DeleteElements.Create(doc, idsToHighlight));
        
        //Подсвечивание предупреждений о неправильном положении символов
        failureMessage.SetFailingElements(idsToHighlight);
        doc.PostFailure(failureMessage);
    }
    
    private Element DuplicateFamilyObj(Document doc)
    {
        var collection  = new FilteredElementCollector(doc)
            .OfClass(typeof(WallType)).ToElements();
 
        // Throws when the project has no wall types, because wallType is then null.
        var wallType = (WallType) collection.FirstOrDefault();
 
        var elementTypeNames = collection.Select(x => x.Name).ToList();

        var newTypeName = GetNewItemName("DWGExplotedFamily", elementTypeNames);
        
        Element wt = wallType.Duplicate(newTypeName);
        return wt;
    }

    /// <summary>
    /// retrieves a unique name for a new element that doesn't already exist in the given list
    /// </summary>
    /// <param name="itemName">The base name for the new item.</param>
    /// <param name="elementNames">A list of existing element names that should be excluded from the new name.</param>
    /// <returns>A unique item name that doesn't already exist in the given list.</returns>
    private string GetNewItemName(string itemName, List<string> elementNames)
    {
        if (elementNames.All(id => id != itemName))
            return itemName;

        return Enumerable.Range(0, int.MaxValue).Select(n => $"{itemName}_{n}").FirstOrDefault(newKeyName => elementNames.All(id => id != newKeyName));
    }
}
