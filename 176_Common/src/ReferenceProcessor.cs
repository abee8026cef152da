using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using g3;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Base for turning picked references into scatter hosts; subclasses supply the points to place.
/// </summary>
abstract class ReferenceProcessor
{
    protected Document document;
    protected UIDocument uiDocument;
    protected IList<Reference> references;
    protected Random random;
    protected PlacementOptions scatterContext;
    public List<TryCreateHostResult> Results;

    /// <summary>
    /// Get all objects for placement
    /// </summary>
    /// <returns></returns>
    public abstract List<ScatterPoint> EnumerateElements();

    #region The constructor that fills the class with data

    /// <summary>
    /// Search for all hosts
    /// </summary>
    public ReferenceProcessor(Document document, IList<Reference> hosts, PlacementOptions pars)
    {
        // Results starts empty and stays empty if no reference yields a usable host.
        references = new List<Reference>();
        Results = new List<TryCreateHostResult>();
        this.document = document;
        uiDocument = new UIDocument(document);
        //The selection may contain null
        references = hosts.Where(q => q != null).ToList();
        scatterContext = pars;
        random = new Random();

        //Loop through every host we have
        List<TryCreateHostResult> tmporarySelectedHosts = new List<TryCreateHostResult>();
        // Cleared first so the status shows only the last valid type id found in this run.
        pars.SetStatusMessage(string.Empty);
        foreach (var current in references)
        {
            try
            {
                Element host = this.document.GetElement(current);
                // Missing or deleted elements are skipped; the null check falls through to true.
                if (!host?.IsValidObject ?? true) continue;

                var tmpDoc = this.document;
                Transform totalTransform = Transform.Identity;

                //The element may come from a linked model
                if (host is RevitLinkInstance rlInstance)
                {
                    // For a link, the element lives in the link document and its geometry must be
                    // moved by the link's total transform into host coordinates.
                    tmpDoc = rlInstance.GetLinkDocument();
                    if (!tmpDoc?.IsValidObject ?? true) continue;
                    Element temporaryElement = tmpDoc.GetElement(current.LinkedElementId);
                    if (!temporaryElement?.IsValidObject ?? true) continue;

                    host = temporaryElement;
                    totalTransform = rlInstance.GetTotalTransform();
                }

                //Create a host of a specific type - grass or something else. Determine its attributes
                TransformedGeometryBuilder builder = new TransformedGeometryBuilder(tmpDoc, totalTransform, pars.OffsetFromBoundary);
                TryCreateHostResult tryCreateHost = builder.TryCreate(host);

                //Failed to create a host from an element
                if (tryCreateHost?.GetPolygons()?.Any() != true) continue;

                bool isValid = MiscHelpers.GetElementType(host, ResourceKeys.FourthKey, out string id,
                    out TypeDetails typeDetails);
                if (isValid && !string.IsNullOrEmpty(id))
                    pars.SetStatusMessage(id);

                //Set the id of the created host object, with which the commands will continue to work
                tryCreateHost.SetStableRepresentation(current.ConvertToStableRepresentation(this.document));
                if (!string.IsNullOrWhiteSpace(tryCreateHost.GetStableRepresentation()))
                    tmporarySelectedHosts.Add(tryCreateHost);
            }
            catch (Exception) {
            }

        }

        // Only hosts that report successful creation are kept.
        Results = tmporarySelectedHosts.Where(obj => obj.CreateHostSuccessfully()).ToList();
    }
    #endregion
}
