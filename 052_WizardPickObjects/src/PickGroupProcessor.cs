using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
// ReSharper disable InheritdocConsiderUsage

internal sealed class PickGroupProcessor : PickProcessorBase
{
    private readonly Document Document;
    private readonly WizardPickObjects.MultiPickObject.PickProcessorOptions _options;

    public PickGroupProcessor(Document document, WizardPickObjects.MultiPickObject.PickProcessorOptions options = null)
    {
        Document = document;
        _options = options ?? new WizardPickObjects.MultiPickObject.PickProcessorOptions();
    }

    /// <summary>
    /// Получить коллекцию для выбора (Формат [[{выбор1,выбор2,выбор3}],[выбор1]])
    /// </summary>
    /// <param name="reference"></param>
    public override IList<List<Reference>> GetGroupedReferences(Reference reference)
    {
        // результирующий список
        var listOfLists = new List<List<Reference>>();

        // The first group always holds the reference as seen inside its own document, so the
        // comparer can match it against elements gathered there.
        var reference2 = GetReferenceFromLink(reference);
        listOfLists.Add(new List<Reference>() { reference2 });
        var refLine = GetRefLine(reference);
        // Если был выбран не линейный элемент, выбираем только один объект (т.к. это не обработано)
        bool pickOnlyOneParam = refLine is null;
        // Non-curve elements have no join ends to follow, so only the single picked reference is
        // returned.
        if (pickOnlyOneParam)
        {
            return ConvertToHostReferences(reference, listOfLists);
        }

        // The start end and the end end are searched separately so each side gives its own set of
        // chains; they are paired up afterwards.
        GetCollectionsRecursive(refLine, listOfLists.First(), listOfLists, new List<Reference>(), GroupSlot.BeforeOrigin);
        var listOfListsStart = listOfLists.ToList();
        // Reset to a fresh list so the end-side chains do not include the start-side ones.
        listOfLists = new List<List<Reference>>() { new List<Reference>() { reference2 } };
        GetCollectionsRecursive(refLine, listOfLists.First(), listOfLists, new List<Reference>(), GroupSlot.AfterOrigin);
        var listOfListsEnd = listOfLists.ToList();
        var mergedListOfLists = MergeTwoCollections(listOfListsStart, listOfListsEnd);

        bool fixNotClosedCircle = mergedListOfLists.Where(a => a.Count > 1).Count() > 1;
        // More than one group with several elements means the walk branched; only the first group
        // (the picked element alone) is kept.
        if (fixNotClosedCircle)
        {
            mergedListOfLists = mergedListOfLists.Take(1).ToList();
        }

        // References were built inside the link document, so they must be turned back into host
        // references before selection.
        var result = ConvertToHostReferences(reference, mergedListOfLists);
        return result;
    }

    /// <summary>
    /// Перевести ссылки из связанного файла в ссылки открытой модели
    /// </summary>
    /// <param name="reference">Исходная ссылка</param>
    /// <param name="collections">Коллекции ссылок</param>
    private IList<List<Reference>> ConvertToHostReferences(Reference reference, IList<List<Reference>> collections)
    {
        // A reference with no linked element id already belongs to the open model and needs no
        // conversion.
        if (IsRefFromCurrentFile(reference))
        {
            return collections;
        }

        var linkInstance = Document.GetElement(reference) as RevitLinkInstance;
        if (linkInstance is null)
        {
            return collections;
        }

        return collections
            .Select(collection => collection.Select(x => x.CreateLinkReference(linkInstance)).ToList())
            .ToList();
    }

    /// <summary>
    /// Для данного Reference получить ссылку на объект в связанном файле
    /// </summary>
    /// <param name="reference">Исходная ссылка. Полученная из Selection в другом файле</param>
    private Reference GetReferenceFromLink(Reference reference)
    {
        var reference2 = IsRefFromCurrentFile(reference)
            ? reference
            : reference.CreateReferenceInLink();
        return reference2;
    }

    /// <summary>
    /// Проверка является ли исходный файл Ref - файлом открытой модели
    /// </summary>
    /// <param name="reference">Исходная ссылка</param>
    private bool IsRefFromCurrentFile(Reference reference)
    {
        var result = reference.LinkedElementId.Equals(ElementId.InvalidElementId);
        return result;
    }

    /// <summary>
    /// Получить объект Location для данного Reference
    /// </summary>
    /// <param name="reference">Исходная ссылка. Полученная из Selection в другом файле</param>
    private LocationCurve GetRefLine(Reference reference)
    {
        var element = Document.GetElement(reference);
        var linkInstance = element as RevitLinkInstance;
        var result = linkInstance is null
            ? element.Location as LocationCurve
            : (linkInstance.GetLinkDocument().GetElement(reference.LinkedElementId).Location as LocationCurve);
        return result;
    }

    /// <summary>
    /// Рекурсивный метод для поиска всех "продолжающихся" труб/воздуховодов для данного элемента
    /// </summary>
    /// <param name="refLocationStart">Ссылка для элемента с которого начать поиск</param>
    /// <param name="baseBasedBaseT">Базовая коллекция, в которую будут входить только выбранные элементы (без присоединенных)</param>
    /// <param name="collectionT">выходной список коллекций</param>
    /// <param name="basedCollectionT">доп. коллекция для рекурсии</param>
    /// <param name="conditionsEnd">набор условий для поиска: «поиск только для начала», «поиск только для конца» и «поиск везде» по линии трубы/воздуховода</param>
    private void GetCollectionsRecursive(LocationCurve refLocationStart, List<Reference> baseBasedBaseT, List<List<Reference>> collectionT, List<Reference> basedCollectionT, GroupSlot conditionsEnd)
    {
        ReferenceComparer matcher = new ReferenceComparer2(Document).fn;
        // Only two-connector MEP curves continue a chain; fittings, taps and non-MEP elements stop
        // it. Elements already in the current chain or among the siblings are skipped so the walk
        // cannot loop back.
        List<Element> lineElementsToRecursion = GetEnumRange(conditionsEnd)
            .SelectMany(index => refLocationStart.get_ElementsAtJoin(index).Cast<Element>())
            .Where(x => !baseBasedBaseT.Any(reference => matcher(reference, new Reference(x))))
            .Where(x => !basedCollectionT.Any(reference => matcher(reference, new Reference(x))))
            .Where(x => (x as MEPCurve)?.ConnectorManager.Connectors.Size == 2)
            .ToList();

        // если !!Отключить выбор элементов в группах!!
        bool deleteSelectObjectsByGroups = _options.SelectElementsInGroups is false;
        if (deleteSelectObjectsByGroups)
        {
            lineElementsToRecursion = lineElementsToRecursion.Where(x => x.GroupId.Equals(ElementId.InvalidElementId)).ToList();
        }

        // A dead end closes the chain: the accumulated path becomes one output group.
        bool isEmptyLines = !lineElementsToRecursion.Any();
        if (isEmptyLines)
        {
            collectionT.Add(baseBasedBaseT);
        }

        var references = lineElementsToRecursion.Select(x => new Reference(x)).ToList();

        foreach (var lineElementNext in lineElementsToRecursion)
        {
            LocationCurve locationCurveX = lineElementNext.Location as LocationCurve;
            var basedCollectionX = baseBasedBaseT.Append(new Reference(lineElementNext)).ToList();

            // Siblings are passed as the exclusion list so the next step does not step onto a
            // parallel branch; beyond the first element both ends are searched.
            GetCollectionsRecursive(locationCurveX,
                basedCollectionX,
                collectionT,
                references,
                GroupSlot.BeforeAndAfter
                );
        }
    }

    /// <summary>
    /// Объединяем коллекции
    /// </summary>
    /// <param name="list1"></param>
    /// <param name="list2"></param>
    private IList<List<Reference>> MergeTwoCollections(List<List<Reference>> list1, List<List<Reference>> list2)
    {
        List<List<Reference>> reference = new List<List<Reference>>();
        int list1Num = 0;
        int list2Num = 0;
        // Lists are walked in lockstep; the shorter one wraps, and on wrap index 1 is used instead
        // of 0 so the lone picked-element group at index 0 is merged only once. Example: counts 3
        // and 2 give pairs (0,0), (1,1), (2,1).
        var maxCount = Math.Max(list1.Count, list2.Count);
        for (int i = 0; i < maxCount; i++)
        {
            var mergedList = list1[list1Num].Concat(list2[list2Num]).Distinct(new ReferenceComparer2(Document)).ToList();
            reference.Add(mergedList);
            list1Num = list1Num == list1.Count - 1 ? 0 : list1Num + 1;
            bool fixErrorMoreThatTwoLines = list1Num == 0 && list1.Count > 1;
            if (fixErrorMoreThatTwoLines)
            {
                list1Num = 1;
            }

            list2Num = list2Num == list2.Count - 1 ? 0 : list2Num + 1;
            bool fixErrorMoreThatTwoLines2 = list2Num == 0 && list2.Count > 1;
            if (fixErrorMoreThatTwoLines2)
            {
                list2Num = 1;
            }
        }

        // With more than two groups on a side, one extra group holding every reference from both
        // sides is appended.
        bool moreThatTwoLines = list1.Count > 2 || list2.Count > 2;
        if (moreThatTwoLines)
        {
            reference.Add(
                    list1.SelectMany(x => x)
                        .Concat(
                            list2.SelectMany(x => x)
                        )
                        .Distinct(new ReferenceComparer2(Document))
                        .ToList());
        }

        return (reference);
    }

    /// <summary>
    /// Получить список для перебора
    /// </summary>
    /// <param name="conditions"></param>
    /// <returns>IEnumerable<int> 0 if only start, 1 if only end, 2 if all</returns>
    private IEnumerable<int> GetEnumRange(GroupSlot conditions)
    {
        switch (conditions)
        {
            case GroupSlot.BeforeOrigin:
                // 0 is the start of the location curve and 1 is its end, as get_ElementsAtJoin
                // expects.
                return Enumerable.Range(0, 1);
            case GroupSlot.AfterOrigin:
                return Enumerable.Range(1, 1);
            case GroupSlot.BeforeAndAfter:
                return Enumerable.Range(0, 2);
            default:
                return new List<int>();
        }
    }
}
