/*
 * Identifies one picked surface: a Revit reference, possibly into a linked model, together with
 * the floor face that is meant. It classifies the element behind the reference as Host,
 * DirectShape or Invalid, following a link instance into its linked document. It picks the top or
 * bottom face by testing whether the pick point lies on one of the element's top faces. Two
 * instances are equal when the floor face, element id and linked element id all match;
 * ReferenceCache uses this equality to reuse items.
 */
namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using static NordeZa.GeometryTools.FaceTools;
using ExportLandXmlIoC.Common.MiscClasses;
using ExportLandXmlIoC.Entities.MultilangManagerNS;

partial class SurfaceReference
{
    private readonly Localizer m_localizer;
    private readonly IRevitVersionDetector m_unitHandler;
    private readonly Reference m_Reference;
    private readonly FloorFace m_floorFace;
    private readonly string m_name;
    private readonly SurfaceCreateMode mf__SurfaceCreateMode;

    public Reference GetReference()
    {
        return m_Reference;
    }

    public FloorFace GetFloorFace()
    {
        return m_floorFace;
    }

    public string GetName()
    {
        return m_name;
    }

    public SurfaceCreateMode GetKind()
    {
        return mf__SurfaceCreateMode;
    }

    /// <summary>
    /// A null element or any unlisted class gives Invalid. For a link instance, the call below
    /// binds to the RevitLinkInstance overload, which classifies the linked element instead of the
    /// instance itself.
    /// </summary>
    private SurfaceCreateMode mf__GetSurfaceCreateMode(Element element)
    {
        if (element is TopographySurface)
        {
            return SurfaceCreateMode.Host;
        }
        else if (element is HostObject)
        {
            return SurfaceCreateMode.Host;
        }
        else if (element is DirectShape)
        {
            return SurfaceCreateMode.DirectShape;
        }
        else if (element is RevitLinkInstance linkInstance)
        {
            return mf__GetSurfaceCreateMode(linkInstance);
        }
        else
        {
            return SurfaceCreateMode.Invalid;
        }
    }
    private SurfaceCreateMode mf__GetSurfaceCreateMode(RevitLinkInstance link)
    {
        var linkedElement = link.GetLinkDocument().GetElement(GetReference().LinkedElementId);
        return mf__GetSurfaceCreateMode(linkedElement);
    }

    /// <summary>
    /// Topography and direct shapes always use the top face; other elements keep the requested
    /// face.
    /// </summary>
    private FloorFace PrepareLinkedFloorFace(Element element, FloorFace floorFace)
    {
        return (element is TopographySurface || GetKind().Equals(SurfaceCreateMode.DirectShape)) ? FloorFace.Top : floorFace;
    }

    /// <summary>
    /// The method recurses through link instances, creating a reference in each link's document,
    /// until it reaches a non-link element or null.
    /// </summary>
    private Element mf__GetElement(Document document, Reference reference)
    {
        var element = document.GetElement(reference);
        var linkedInstance = element as RevitLinkInstance;
        if (linkedInstance == null)
        {
            return element;
        }

        var linkedDocument = linkedInstance.GetLinkDocument();
        var linkedReference = reference.CreateReferenceInLink();
        
        return mf__GetElement(linkedDocument, linkedReference);
    }

    /// <summary>
    /// Topography is checked before HostObject so that it gets its own description; elements of any
    /// other type fall back to their id text.
    /// </summary>
    private string mf__GetInfo(Element element)
    {
        var topo = element as TopographySurface;
        if (topo != null)
        {
            return mf__GetTopographyInfo(topo);
        }

        var host = element as HostObject;
        if (host != null)
        {
            return mf__GetHostObjectInfo(host);
        }

        var linkInstance = element as RevitLinkInstance;
        if (linkInstance != null)
        {
            return mf__GetLinkInfo(linkInstance);
        }

        return element.Id.ToString();
    }
    private string mf__GetLinkInfo(RevitLinkInstance link)
    {
        var linkedElement = link.GetLinkDocument().GetElement(GetReference().LinkedElementId);
        var title = mf__GetInfo(linkedElement);
        // The result has the form "<linked element info> located in Link => <translated text> =
        // <host element id>)".
        return title + " located in Link => " + m_localizer.Translate2(MultiLangKey.InHostText) + " = " + GetReference().ElementId + ")";
    }

    private FloorFace mf__GetFloorFace(Document document)
    {
        // Direct shapes count as top faces without any geometry test.
        if (GetKind().Equals(SurfaceCreateMode.DirectShape))
        {
            return FloorFace.Top;
        }

        var element = mf__GetLinkedElement(document);
        var transform = mf__GetTransform(document);
        return mf__GetFloorFace(element, transform);
    }
    private Transform mf__GetTransform(Document document)
    {
        var documentElement = document.GetElement(GetReference());
        var element = documentElement as RevitLinkInstance;
        if (element == null)
        {
            return Transform.Identity;
        }
        return element.GetTotalTransform();
    }
    private Element mf__GetLinkedElement(Document document)
    {
        var element = document.GetElement(GetReference());
        var linkInstance = element as RevitLinkInstance;
        if (linkInstance == null)
        {
            return element;
        }

        return linkInstance.GetLinkDocument().GetElement(GetReference().LinkedElementId);
    }
    private FloorFace mf__GetFloorFace(Element element, Transform transform)
    {
        if (element is TopographySurface)
        {
            return FloorFace.Top;
        }

        var globalPoint = GetReference().GlobalPoint;

        // A top face counts when the pick point, already in host coordinates, projects onto it
        // within 0.001. For example, a distance of 0.0005 gives Top, while 0.01 or a failed
        // projection (a null Distance makes the comparison false) gives Bottom.
        return FaceAnalyser.GetTopFaces(element, new Options(), transform).FirstOrDefault(x => x.Project(globalPoint)?.Distance < 0.001) != null ? FloorFace.Top : FloorFace.Bottom;
    }

    public override bool Equals(object obj)
    {
        var s = obj as SurfaceReference;
        if (s == null)
        {
            return false;
        }
        // The name and the pick point are not compared, so two picks on the same element and face
        // are equal.
        return GetFloorFace().Equals(s.GetFloorFace()) 
            && GetReference().ElementId.Equals(s.GetReference().ElementId)
            && GetReference().LinkedElementId.Equals(s.GetReference().LinkedElementId);
    }

    public bool IsLinked()
    {
        // True when the reference carries a real linked element id, meaning it points into a link.
        return !GetReference().LinkedElementId.Equals(ElementId.InvalidElementId);
    }
}
