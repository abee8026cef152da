/*
 * Creates caps over a floor's hole profiles and aligns them to a topography reference. Inside one
 * transaction, each profile yields a cap from the element creator and, when a side offset applies,
 * a helper element built from the profile's base loops; both get their shape editor enabled. After
 * the commit, the helpers are aligned to the topography with zero offset. The caps are then
 * aligned to the topography and the helpers with the requested offset, and the helpers are deleted
 * in a second transaction. One success result is returned for each profile.
 */
using System.Linq;
using System.Reflection;

using Autodesk.Revit.DB;

using RevitFloorHoleCaps.Entities;
using RevitFloorHoleCaps.Entities.Holes;
using RevitFloorHoleCaps.Entities.Holes.Profiles;
using RevitFloorHoleCaps.Entities.ShapeByTopoFloorAligner;
using RevitFloorHoleCaps.Utils.Extensions;
using RevitFloorHoleCaps.Entities.FloorCreatorNS;
using System.Collections.Generic;
using Autodesk.Revit.UI;

namespace RevitFloorHoleCaps; // the floor hole caps' own classes: other parts hold global classes of the same names

internal sealed class FloorHoleCapsFactory : IFloorHoleCapsFactory
{
    private readonly IFloorHolesProfilesFactory m_FloorHolesProfilesFactory;
    private readonly IFloorAligner m_FloorAligner;
    private readonly IElementCreator m_ElementCreator;
    private readonly FeatureFlags m_SupportedVersion;

    public FloorHoleCapsFactory(IFloorHolesProfilesFactory floorHolesProfilesFactory, 
                                IFloorAligner floorAligner,
                                IElementCreator elementCreator,
                                FeatureFlags supportedVersion)
    {
        m_FloorHolesProfilesFactory = floorHolesProfilesFactory;
        m_FloorAligner = floorAligner;
        m_ElementCreator = elementCreator;
        m_SupportedVersion = supportedVersion;
    }

    public IReadOnlyCollection<FloorHoleCapCreationResult> CreateCaps(Document document,
                                                                      IFloor floor,
                                                                      FloorHoleCapsCreationOptions floorHoleCapsCreationOptions)
    {
        var holesProfiles = m_FloorHolesProfilesFactory.FindHoleProfiles(floor);
        // No topography reference is passed here, so the caps are aligned to no topography.
        return CreateCaps(null, document, floor, holesProfiles, floorHoleCapsCreationOptions,null);
    }

    public FloorHoleCapCreationResult CreateCap(Document document,
                                                IFloor floor,
                                                IHoleProfile holeProfile,
                                                FloorHoleCapsCreationOptions floorHoleCapsCreationOptions)
    {
        // The main overload adds exactly one result per profile, so Single() on a one-profile
        // array finds one result.
        return CreateCaps(null,
                          document,
                          floor,
                          new[] { holeProfile },
                          floorHoleCapsCreationOptions,
                          null).Single();
    }

    public IReadOnlyCollection<FloorHoleCapCreationResult> CreateCaps(
        UIApplication application, 
        Document document,
        IFloor floor,
        IReadOnlyCollection<IHoleProfile> holesProfiles, 
        FloorHoleCapsCreationOptions floorHoleCapsCreationOptions,
        Reference topo)
    {
        var result = new List<FloorHoleCapCreationResult>();
        // An empty profile list returns before any transaction is opened or any alignment runs.
        if (holesProfiles.IsEmpty())
        {
            return result;
        }

        var allChanges = new List<HostObject>();
        var capHostObjects = new List<HostObject>();
        using (var transaction = new Transaction(document))
        {
            transaction.Start("Создание отверстий");
            var transactionFailureHandlingOptions = transaction.GetFailureHandlingOptions();
            // LineOffAxis becomes the failures preprocessor for this transaction, so failures
            // raised while the caps are built go through it.
            transactionFailureHandlingOptions.SetFailuresPreprocessor(new LineOffAxis());
            transaction.SetFailureHandlingOptions(transactionFailureHandlingOptions);
            
            foreach (var holeProfile in holesProfiles)
            {
                var (cap, helpObject) = CreateCap(holeProfile, document, floorHoleCapsCreationOptions);
                // Regenerates after each creation so that the openings and the shape editor below
                // work on the new element's current geometry.
                document.Regenerate();

                if (IsOldRevitVersion())
                {
                    AddOpenings(cap, holeProfile);
                }
                AddCapGeometryToCanvasAndRegenerate(cap);

                allChanges.Add(cap);
                result.Add(new FloorHoleCapCreationResult(cap.Id, floor.Id, FloorHoleCapCreationStatus.Success));
                
                // Without a helper the loop moves on, so capHostObjects holds only helpers that
                // were actually created.
                if (helpObject == null)
                {
                    continue;
                }
                AddCapGeometryToCanvasAndRegenerate(helpObject);
           
                capHostObjects.Add(helpObject);
            }
            transaction.Commit();
        }
        if (CollectionChecks.HasItems(capHostObjects))
        {
            // Helpers are aligned first, with offset 0, so they sit on the topography before they
            // serve as references for the caps; when topo is null the reference list is empty.
            m_FloorAligner.AlignCaps(application, capHostObjects, new List<Reference>{topo}.Where(r => r != null).ToList(), 0, floorHoleCapsCreationOptions.IncludeInteriotPoints);
        }

        // References for the caps are the topography, when given, followed by one Reference per
        // helper; with a topo and two helpers the list has three entries.
        var currentAlightningTop = new List<Reference> { topo }.Where(r => r != null).Concat(capHostObjects.Select(h => new Reference(h))).ToList();
        m_FloorAligner.AlignCaps(application,allChanges,currentAlightningTop,floorHoleCapsCreationOptions.Offset, floorHoleCapsCreationOptions.IncludeInteriotPoints);
       
        // Runs after both alignments, leaving only the caps in the document.
        DeleteHelpObjects(document, capHostObjects);
        return result;
    }

    private void DeleteHelpObjects(Document document, IList<HostObject> capHostObjects)
    {
        if (!capHostObjects.Any())
        {
            return;
        }
        using var transaction = new Transaction(document);
        transaction.Start("Удаление временных объектов");
        document.Delete(capHostObjects.Select(h => h.Id).ToList());
        transaction.Commit();
    }

    private bool IsOldRevitVersion()
    {
        // If Version() gives null, as RevitVersionReader does for an unreadable number, the lifted
        // comparison is false, so no openings are added.
        return m_SupportedVersion
              .Version() < 2022;
    }

    private (HostObject Cap, HostObject CapHelpObject) CreateCap(IHoleProfile holeProfile, Document document,
        FloorHoleCapsCreationOptions floorHoleCapsCreationOptions)
    {
        var cl = holeProfile.GetCurveLoopsForElement();
        var cap = m_ElementCreator.Create(document, cl, floorHoleCapsCreationOptions);

        // A helper is made only when SideOffset is zero or more and the profile has offsetted
        // profiles; the cap uses GetCurveLoopsForElement, while the helper uses the base hole
        // loops.
        if (floorHoleCapsCreationOptions.SideOffset < 0 || !holeProfile.OffsettedHoleProfiles.Any())
        {
            return (cap, null);
        }
        var initialHoleCl = holeProfile.GetBaseCurveLoops();
        var capHostObject = m_ElementCreator.Create(document, initialHoleCl, floorHoleCapsCreationOptions);
        return (cap, capHostObject);

    }

    private void AddOpenings(HostObject element,
                             IHoleProfile holeProfile)
    {
        var doc = element.Document;
        foreach (CurveArray opening in holeProfile.Openings)
        {
            // Each opening's curves are cut into the cap; the true argument requests an opening
            // perpendicular to the face.
            doc.Create.NewOpening(element, opening, true);
        }
        doc.Regenerate();
    }

    private void AddCapGeometryToCanvasAndRegenerate(HostObject host)
    {
        // The editor is found by reflection on the runtime type, first as a GetSlabShapeEditor
        // method and then as a ShapeEditor property; if neither exists, nothing is enabled but the
        // document still regenerates.
        var shapeEditor = GetSlabShapeEditor(host) ?? GetShapeEditor(host);
        if (shapeEditor is not null)
        {
            shapeEditor.Enable();
        }
        host.Document.Regenerate();
    }

    private SlabShapeEditor GetSlabShapeEditor(Element element)
    {
        var method = element.GetType().GetMethod("GetSlabShapeEditor", BindingFlags.Instance | BindingFlags.Public);
        return method?.Invoke(element, new object[] { }) as SlabShapeEditor;
    }

    private static SlabShapeEditor GetShapeEditor(Element element)
    {
        var elementType = element.GetType();
        var property = elementType.GetProperty("ShapeEditor", BindingFlags.Instance | BindingFlags.Public);
        var slabShapeEditor = property?.GetMethod.Invoke(element, new object[] { });
        return slabShapeEditor as SlabShapeEditor;
    }
}
