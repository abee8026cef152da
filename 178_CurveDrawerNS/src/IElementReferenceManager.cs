using Autodesk.Revit.DB;
using CurveDrawerNS.Entities.CurveElementManagerNS;
using CurveDrawerNS.PublicClassesNS;
using System;
using System.Collections.Generic;

/// <summary>
/// Keeps the document's references in step with the managed curve elements.
/// </summary>
internal interface IElementReferenceManager
{
    void Configure(Document document);
    /// <summary>
    /// The flag is applied to every reference; the changed list is returned.
    /// </summary>
    IList<Reference> Configure(IList<Reference> references, bool value);
    void Configure(bool value);
    void Configure(Action<IList<EnvCurveElement>> callback);
    /// <summary>
    /// The callback is called with the elements whenever they change.
    /// </summary>
    void SubscribeElements(Action<IList<EnvCurveElement>> callback);
    /// <summary>
    /// Options must be set before references are managed.
    /// </summary>
    void Configure(CurveDrawerManagerOptions options);
}
