using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

/// <summary>
/// 
/// Поможет избавиться от ошибки: При попытке изменения объекта возникло исключение: невозможно выполнить операцию над объектом, не проведя его в цепочке вызовов "BeginChangeTransaction/EndChangeTransaction
/// 
/// </summary>
internal sealed class WallTypeFailureService
{
    public WallTypeFailureService() { }

    private Guid _guid => new Guid("3VF8FVgTfEi_prsGGnWrUA");

    /// <summary>
    /// Runs the failure inside a transaction group that is always rolled back, so the dummy wall
    /// type and any resolution applied never stay in the document; only the status is kept.
    /// </summary>
    public ResolvedElements PostFailureInGroup(Document doc, IList<ElementId> elId)
    {

        using (var t = new TransactionGroup(doc))
        {
            t.Start("t");

            ResolvedElements result = GetSketchCreationFailure(doc, elId);

            t.RollBack();

            return result;
        }
    }

    private ResolvedElements GetSketchCreationFailure(Document doc, IList<ElementId> elId)
    {
        using (Transaction someAction = new Transaction(doc))
        {
            someAction.Start("Обойти ошибку: При попытке изменения объекта возникло исключение: невозможно выполнить операцию над объектом, не проведя его в цепочке вызовов \"BeginChangeTransaction/EndChangeTransaction\"");

            #region dummy
            // Чтобы получить ошибку Revit должен сгенерить какой-то объект, к которому привязана эта ошибка, мы и генерим объект
            Element dummyEl = DuplicateFirstWallType(doc);
            ElementId dummyElId = dummyEl.Id;

            FailureMessage failureMessage = new FailureMessage(new FailureDefinitionId(_guid));

            // The only resolution offered deletes the dummy wall type, so whether that element
            // survives the commit tells which way the failure was handled.
            failureMessage.AddResolution(FailureResolutionType.DeleteElements, DeleteElements.Create(doc, dummyEl.Id));

            // Failing elements are set only when the list is non-empty; an empty list leaves the
            // message bound to no elements.
            if (elId.Any())
            {
                failureMessage.SetFailingElements(elId);
            }

            doc.PostFailure(failureMessage);

            #endregion

            // Commit is where the posted failure gets processed; the status and the dummy's
            // existence must both be read after it.
            TransactionStatus transactionStatus = someAction.Commit();

            // В случае отката транзакции ошибка не была разрешена
            // Иначе проверяем существует ли dummyEl, если да то ошибка далеко; если нет ошибка закрыта
            // Taking Control of Failure Messages
            // https://thebuildingcoder.typepad.com/blog/2015/08/failure-handling-while-uninterruptable-without-transaction.html
            var errorStatus = transactionStatus.Equals(TransactionStatus.RolledBack)
                ? ResolvedElements.TransactionRolledBack
                : ((CheckIfDummyElementStillExists(doc, dummyElId) ? ResolvedElements.SomosRas : ResolvedElements.SuccessResolveFailure));

            return errorStatus;
        }
    }

    /// <summary>
    /// A deleted element may still come back as a stale object, so validity is checked and not just
    /// non-null.
    /// </summary>
    private bool CheckIfDummyElementStillExists(Document doc, ElementId dummyElId)
    {
        return doc.GetElement(dummyElId)?.IsValidObject == true;
    }

    /// <summary>
    /// Assumes the document holds at least one wall type; with none, FirstOrDefault yields null and
    /// Duplicate throws.
    /// </summary>
    public Element DuplicateFirstWallType(Document doc)
    {
        IList<Element> res = new FilteredElementCollector(doc)
            .OfClass(typeof(WallType))
            .ToElements();

        WallType dummyObject = (WallType) res.FirstOrDefault();

        List<string> oldNames = res.Select(e => e.Name).ToList();

        string dummyName = GenerateNewUniqueNameFromMask("dummyObject", oldNames);
        return dummyObject.Duplicate(dummyName);
    }

    /// <summary>
    /// Возвращает уникальное имя составленное из маски и индекса по возрастанию + 1
    /// </summary>
    /// <param name="mask"></param>
    /// <param name="usedNames"></param>
    /// <returns></returns>
    string GenerateNewUniqueNameFromMask(string mask, List<string> usedNames)
    {
        if (!usedNames.Any(e => e == mask)) return mask;
        return Enumerable.Range(0, int.MaxValue).Select(e => mask + "(" + (e + 1).ToString() + ")")
            .FirstOrDefault(e => !usedNames.Any(u => u == e));
    }
}
