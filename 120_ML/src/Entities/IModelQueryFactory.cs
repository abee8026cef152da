using Autodesk.Revit.DB;
namespace ML.Entities;
    
/// <summary>
/// Builds element filters for Document queries; none runs a query itself. Isogypsum identities,
/// elevation notes and cross-section storages each get their own filter. The additional-storage
/// filter narrows the cross-section one, and the last two serve the text-note updater.
/// </summary>
public interface IModelQueryFactory
{
    /// <summary>
    ///     ElementFilter based on <see cref="IsogypsumModelCurveStorage"/>
    ///     <br/>
    ///     Returns elements with isogypsum's identities
    /// </summary>
    /// <returns><see cref="ElementFilter"/>to <see cref="Document.GetElements"/></returns>
    ElementFilter CreateIsogypsumWithTextNoteIdentityFilter();
    /// <summary>
    ///     ElementFilter based on <see cref="IsogypsumElevationStorage"/>
    /// </summary>
    /// <returns><see cref="ElementFilter"/>to <see cref="Document.GetElements"/></returns>
    ElementFilter CreateIsogypsumElevationTextNotesFilter();
    /// <summary>
    ///     ElementFilter based on <see cref="CrossLineDataStorage"/>
    /// </summary>
    /// <returns><see cref="ElementFilter"/>to <see cref="Document.GetElements"/></returns>
    ElementFilter CreateCrossLineDataStoragesFilter();
    /// <summary>
    ///     ElementFilter based on <see cref="CrossLineDataStorage"/>,
    ///     but get only additional storages
    /// </summary>
    /// <returns><see cref="ElementFilter"/>to <see cref="Document.GetElements"/></returns>
    ElementFilter CreateAdditionalCrossLineDataStoragesFilter();
    /// <summary>
    ///     ElementFilter that collects only elements with elevation parameter value
    /// </summary>
    /// <returns><see cref="ElementFilter"/>to <see cref="Document.GetElements"/></returns>
    ElementFilter LevelFilterForTextNoteUpdater();
    /// <summary>
    ///     ElementFilter that collects only elements with text notes parameter value from
    ///     PBP minus or SurveyGenPlan elements
    /// </summary>
    /// <returns><see cref="ElementFilter"/>to <see cref="Document.GetElements"/></returns>
    ElementFilter PBPorSurveyFilterForTextNoteUpdater();
}
