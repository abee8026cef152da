using System.Collections.Generic;
using Autodesk.Revit.DB;
using ML.Entities.Selection;
using ML.Entities.Selection.Filters;
namespace ML.Entities;

/// <summary>
///     A factory for creating new instances <see cref="IExtendedSelectionFilter"/>,
///     inability to select something leads to occurring of <see cref="OperationCanceledException"/>
/// </summary>
public interface IDocumentSelector
{
    /// <summary>
    ///     Selection of present elements in document with following filtering of the elements by model curves
    /// </summary>
    /// <returns>A <see cref="IList"/> or <see cref="ModelCurve"/>s</returns>
    IEnumerable<ModelCurve> GetSelectedModelCurves();

    /// <summary>
    ///     The method depends on preselection of modelcurves. If something were
    /// not selected, then user will be offered
    /// to set selection of <see cref="ModelCurve"/>s manually.
    ///    <br/>
    ///    Will return chain of <see cref="ModelCurve"/>s, that user selected.
    /// All in the chain are connected with their ends between themselves, the other ends of the lines
    /// are also connected with sketch planes bounded to them.
    ///    <br/>
    ///    The chain of lines also contains their bounding sketch planes.
    /// If the solution is not possible, then MessageForm is shown with opportunity
    /// to fix it manually.
    /// </summary>
    /// <returns></returns>
    ModelCurvesChain SelectModelCurvesChain();

    /// <summary>
    ///     Prompts user to pick elements of category isogypsum or isogypsum text note
    /// </summary>
    /// <returns></returns>
    Reference PromptIsogypsumOrIsogypsumText();
}
