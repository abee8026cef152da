using System;
using System.Linq;
using Autodesk.Revit.DB;

/// <summary>
/// Writes the analysis value's label (the mean height or slope) into the analysis shape's shared
/// text parameter, when the shape has it. The first commit holds no GUID for that parameter: the
/// GUID is the program's own.
/// </summary>
internal sealed class SharedParameterManager : IElementParameterWriter
{
    private readonly Guid _labelParameterGuid = new Guid("969402d3-a820-4672-98ff-77aba317b741");

    public void SetParameter(Element element, string value)
    {
        element.Parameters.Cast<Parameter>()
            .FirstOrDefault(parameter => parameter.IsShared && parameter.GUID.Equals(_labelParameterGuid))
            ?.Set(value);
    }
}
