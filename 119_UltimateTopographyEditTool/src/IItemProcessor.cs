using System.Collections.Generic;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Applies a batch of edit commands to the model, or rolls them back.
/// </summary>
internal interface IItemProcessor
{
    void Apply(UIApplication uiapp, IList<IEditCommand> modifiedCandidateList);
    /// <summary>
    /// Takes the same kind of command list as Apply, so a batch that was applied can be reverted.
    /// </summary>
    void Revert(UIApplication uiapp, IList<IEditCommand> candidates);
}
