/*
 * Tracks the elements the tool has bound to picked references and deletes them from the Revit
 * document on request. BindElement(Document) must run first, because it sets the document and
 * starts the empty resolver list that every other member reads. Each picked reference finds or
 * creates a ReferenceGroupResolver, which is cached in that list. The current face selection mode
 * then decides whether a whole group or a single matcher is deleted or released. No method here
 * opens a transaction around doc.Delete, so callers must already hold one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ToolStep = UltimateTopographyEditTool.Common.EnumsNS.MainMode; // ToolStep is 161's MainMode under another name
using FaceSelectionMode = UltimateTopographyEditTool.Common.EnumsNS.AddFaceMode; // FaceSelectionMode is 161's AddFaceMode under another name
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ElementCollector : IElementBinder
{
    readonly IRecordProvider recordProviderParam;
    readonly IPropertyBinder propertyBinderParam;
    Document doc;
    IList<ReferenceGroupResolver> resolvers;
    /// <summary>
    /// Holds the offset read at the previous DeleteAll. It stays null until the first call, so that
    /// first call always counts as a change.
    /// </summary>
    OffsetRequest lastOffsetRequest;
    
    public ElementCollector(IRecordProvider recordProviderParam, IPropertyBinder propertyBinderParam)
    {
        this.recordProviderParam = recordProviderParam;
        this.propertyBinderParam = propertyBinderParam;
    }

    public void BindElement(Reference referenceParam)
    {
        // The mode is read from the shared settings on every pick, so a mode switch takes effect
        // on the next reference. Any mode other than the two handled here throws.
        switch (GetSelectionMode())
        {
            case FaceSelectionMode.WholeFace:
                SelectWholeFace(referenceParam);

                break;
            case FaceSelectionMode.SpecifyMesh:
                SelectMesh(referenceParam);

                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private void SelectMesh(Reference referenceParam)
    {
        // The null-conditional sends a missing resolver and a missing matcher to the same early
        // return.
        IGeometryMatcher matcher = GetResolver(referenceParam)?.FindElementGroup(referenceParam);
        if (matcher == null)
        {
            return;
        }

        // The matcher's element ids are deleted only when all its elements match; otherwise
        // ReleaseElements is called and nothing is deleted.
        if (matcher.AllElementsMatch())
        {
            DeleteMatcherElements(matcher);
            return;
        }

        matcher.ReleaseElements();
    }

    private void DeleteMatcherElements(IGeometryMatcher matcherParam)
    {
        IList<ElementId> elementIds = matcherParam.GetElementIds();
        // An empty id list returns early, so doc.Delete is never called with nothing to remove.
        if (!elementIds.Any())
        {
            return;
        }

        doc.Delete(elementIds);
    }

    private void SelectWholeFace(Reference referenceParam)
    {
        ElementGroup group = GetResolver(referenceParam)?.FindGroup(referenceParam);
        if (group == null)
        {
            return;
        }

        if (group.AllElementsMatch())
        {
            group.DeleteElements();
            return;
        }

        group.ReleaseElements();
    }

    private ReferenceGroupResolver GetResolver(Reference referenceParam)
    {
        // Resolvers are reused across picks: the first cached resolver whose Matches accepts the
        // reference wins. A new one is fetched and cached only when none does.
        return FindCachedResolver(referenceParam) ?? CreateResolver(referenceParam);
    }

    private ReferenceGroupResolver CreateResolver(Reference referenceParam)
    {
        ReferenceGroupResolver resolver = recordProviderParam.GetRecord(doc, referenceParam);
        resolvers.Add(resolver);
        return resolver;
    }

    private ReferenceGroupResolver FindCachedResolver(Reference referenceParam)
    {
        return resolvers.FirstOrDefault(resolver => resolver.Matches(referenceParam));
    }

    public void BindElement(Document docParam)
    {
        doc = docParam;
        resolvers = new List<ReferenceGroupResolver>();
    }

    public void DeleteAll()
    {
        // When no earlier offset is recorded, the method reports a change and deletes.
        // lastOffsetRequest is only updated inside HasOffsetChanged.
        if (!HasOffsetChanged())
        {
            return;
        }

        var elementIds = resolvers.SelectMany(resolver => resolver.GetElementIds()).ToList();
        if (!CollectionHelper.HasElements(elementIds))
        {
            return;
        }

        doc.Delete(elementIds);
    }

    private bool HasOffsetChanged()
    {
        if (lastOffsetRequest == null)
        {
            lastOffsetRequest = propertyBinderParam.GetValue();
            return true;
        }

        OffsetRequest currentOffsetRequest = propertyBinderParam.GetValue();
        // Example: offsets A then A give isSame true, so DeleteAll returns early. Offsets A then B
        // store B and report a change, so the bound elements are deleted.
        bool isSame = lastOffsetRequest.IsEquivalentTo(currentOffsetRequest);
        lastOffsetRequest = currentOffsetRequest;
        return !isSame;
    }

    public IList<ITopoPoint> GetPoints()
    {
        // Walks from resolvers to groups to matchers, skips matchers without elements and gathers
        // the points of the rest in that order.
        return resolvers.SelectMany(resolver => resolver.GetGroups())
                        .SelectMany(group => group.GetMatchers())
                        .Where(matcher => matcher.HasElements())
                        .SelectMany(matcher => matcher.GetPoints())
                        .Select(point => point)
                        .ToList();
    }

    public void UnbindElement()
    {
        // Unlike DeleteAll, this skips the offset check and gathers GetAllElementIds from each
        // resolver.
        var elementIds = resolvers.SelectMany(resolver => resolver.GetAllElementIds()).ToList();
        if (!CollectionHelper.HasElements(elementIds))
        {
            return;
        }

        doc.Delete(elementIds);
    }

    public bool HasElements()
    {
        return resolvers.Any(resolver => resolver.HasElements());
    }

    private FaceSelectionMode GetSelectionMode()
    {
        return ServiceLocator.GetSelectionSettings().GetValue();
    }
}
