using System.Collections.Generic;
using Autodesk.Revit.DB;
using PlantingAreaSchedule.Common;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal interface IElementProcessor
{
    /// <summary>
    /// Initialize is called with the document before the other members are used.
    /// </summary>
    void Initialize(Document doc);

    bool AreFieldsResolvable();

    bool HasPlantMix(Element element);

    ElementId GetParameterId(EnvScheduleFieldType option);

    bool HasFamilyThumbnail(Element element);

    /// <summary>
    /// Copies parameter values from the source element to the target element, except the listed
    /// parameter ids.
    /// </summary>
    void CopyParameters(Element source, Element target, IList<ElementId> elementIds);

    /// <summary>
    /// Looks the thumbnail parameter up again once thumbnails exist; AreThumbnailFieldsResolvable
    /// reports whether the fields every schedule needs are in the document.
    /// </summary>
    void ResolveThumbnailParameter(Document doc);

    bool AreThumbnailFieldsResolvable();

    bool HasScheduleRow(int seqNumber);

    ElementId GetScheduleRowId(int seqNumber);
}
