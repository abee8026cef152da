/*
 * Chooses and applies color overrides for picked surfaces through an element registry. A single
 * pick toggles: an active override is removed, and otherwise one is added with a resolved color
 * key. A batch of references only adds overrides to inactive items, and for classified host
 * surfaces it asks the config once and reuses that key for the rest of the batch. Applying a color
 * key recolors every active override whose key differs. SetContext has to run before key
 * resolution, which reads the document field.
 */
using Autodesk.Revit.UI;
using DorleLin.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

#nullable disable
internal sealed class SurfaceTypeAssigner : IOverrideRegistry
{
  private readonly IElementRegistry elementRegistry;
  private readonly IElementClassifier elementClassifier;
  private readonly IConfig config;
  private Autodesk.Revit.DB.Document document;
  private ColorKey cachedColorKey;

  public SurfaceTypeAssigner(IElementRegistry elementRegistry, IElementClassifier elementClassifier, IConfig config)
  {
    this.elementRegistry = elementRegistry;
    this.elementClassifier = elementClassifier;
    this.config = config;
  }

  public void SetContext(UIApplication application) => this.document = application.ActiveUIDocument.Document;

  public void Apply(Autodesk.Revit.DB.Reference reference)
  {
    IElementOverride elementOverride = this.GetOverride(reference);
    if (elementOverride.IsActive())
    {
      elementOverride.Remove();
    }
    else
    {
      ColorKey theType = this.ResolveColorKey(reference, false);
      elementOverride.Apply(theType);
    }
  }

  public void Apply(IList<Autodesk.Revit.DB.Reference> references)
  {
    // Resetting the cache means each batch queries the config at most once.
    this.cachedColorKey = ColorKey.Undefined;
    foreach (Autodesk.Revit.DB.Reference reference in references)
    {
      IElementOverride elementOverride = this.GetOverride(reference);
      if (!elementOverride.IsActive())
      {
        ColorKey theType = this.ResolveColorKey(reference, true);
        elementOverride.Apply(theType);
      }
    }
  }

  public void Apply(ColorKey colorKey)
  {
    foreach (IElementOverride objectCommand in this.elementRegistry.GetAll().Where<IElementOverride>(item => item.GetColorKey() != colorKey).Where<IElementOverride>(item => item.IsActive()).ToList<IElementOverride>())
      objectCommand.Apply(colorKey);
  }

  private ColorKey ResolveColorKey(Autodesk.Revit.DB.Reference reference, bool useCache)
  {
    Autodesk.Revit.DB.Element element = this.document.GetElement(reference);
    // For a reference into a link, the linked element replaces the instance so its own type is
    // judged. When the link document is unavailable, the instance itself is classified.
    if (this.IsLinked(reference) && element is Autodesk.Revit.DB.RevitLinkInstance linkInstance && linkInstance.GetLinkDocument() != null)
      element = linkInstance.GetLinkDocument().GetElement(reference.LinkedElementId);
    // Order matters: floors and roofs are Slab even when the classifier would also accept them.
    // Classified linked elements and anything unmatched fall back to Topo.
    if (this.IsSlabOrRoof(element))
      return ColorKey.Slab;
    if (this.IsTopography(element))
      return ColorKey.Topo;
    if (this.IsClassified(element))
    {
      if (this.IsLinked(reference))
        return ColorKey.Topo;
      // Single picks always read the config fresh. Batch picks reuse the first key they resolve.
      if (!useCache)
        return this.GetConfiguredColorKey();
      if (!this.cachedColorKey.Equals(ColorKey.Undefined))
        return this.cachedColorKey;
      ColorKey theType = this.GetConfiguredColorKey();
      this.cachedColorKey = theType;
      return theType;
    }
    return ColorKey.Topo;
  }

  private ColorKey GetConfiguredColorKey() => this.config.GetColorKey();

  private bool IsLinked(Autodesk.Revit.DB.Reference reference)
  {
    return !reference.LinkedElementId.Equals(Autodesk.Revit.DB.ElementId.InvalidElementId);
  }

  private bool IsClassified(Autodesk.Revit.DB.Element element) => this.elementClassifier.IsHostSurface(element);

  private bool IsTopography(Autodesk.Revit.DB.Element element)
  {
    return element is Autodesk.Revit.DB.Architecture.TopographySurface;
  }

  private bool IsSlabOrRoof(Autodesk.Revit.DB.Element element)
  {
    return element is Autodesk.Revit.DB.Floor || element is Autodesk.Revit.DB.RoofBase || element is Autodesk.Revit.DB.FootPrintRoof;
  }

  private IElementOverride GetOverride(Autodesk.Revit.DB.Reference reference) => this.elementRegistry.Get(reference);
}
