/*
 * Bundles alignment options and forwards an alignment request to the IPublicAligner resolved from
 * the main IoC container. AlignSettings carries an offset, two flags and a progress bar title.
 * Align passes the ids, meshes and settings through to the resolved aligner unchanged.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.PublicAlignerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.StaticClasses.PublicAlignerNS;

public class AlignSettings
{
    public double Offset { get; }
    public bool AddHeightOffset { get; }
    public bool ResetShape { get; }
    public string ProgressBarTitle { get; set; }

    public AlignSettings(double offset, bool addHeightOffset, bool resetShape)
    {
        Offset = offset;
        AddHeightOffset = addHeightOffset;
        ResetShape = resetShape;
        // The title is looked up in the multi-language manager at construction, so each instance
        // starts with the text for the AlignToposolid key. The setter lets a caller replace it.
        ProgressBarTitle = IoCContainer
            .ResolveMain<IMultiLangManager>()
            .GetValue(MultiLangKey.AlignToposolid);
    }

    public static AlignSettings GetDefault()
    {
        return new AlignSettings(
            offset: 0,
            addHeightOffset: true,
            resetShape: true);
    }
}

public class PublicAlignerProvider
{
    public static void Align(UIApplication uiApp, IList<ElementId> ids, IList<Mesh> meshes, AlignSettings alignSettings)
    {
        IPublicAligner publicAligner = IoCContainer.ResolveMain<IPublicAligner>();
        publicAligner.Align(uiApp, ids, meshes, alignSettings);
    }
}
