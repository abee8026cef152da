/*
 * Holds the state gathered for one selected host: the host object, its planting settings, two
 * lists of boundary loops, type names and elements. Each field stays null until its setter runs.
 * Getters return the stored list itself, so a change made through one getter's result is seen by
 * everyone holding that list.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System.Collections.Generic;
using Autodesk.Revit.DB;

internal class HostObjectSelection
{
    private HostObject hostObject;
    private EnvPlantingSettings plantingSettings;
    private List<LoopNode> boundaryCandidates;
    private List<LoopNode> alternateBoundaries;
    private List<string> typeNames;
    private List<Element> elements;

    public HostObject GetHostObject()
    {
        return hostObject;
    }

    public void SetHostObject(HostObject value)
    {
        hostObject = value;
    }

    public EnvPlantingSettings GetPlantingSettings()
    {
        return plantingSettings;
    }

    public void SetPlantingSettings(EnvPlantingSettings value)
    {
        plantingSettings = value;
    }

    public List<LoopNode> GetBoundaryCandidates()
    {
        return boundaryCandidates;
    }

    public void SetBoundaryCandidates(List<LoopNode> value)
    {
        boundaryCandidates = value;
    }

    public List<LoopNode> GetAlternateBoundaries()
    {
        return alternateBoundaries;
    }

    public void SetAlternateBoundaries(List<LoopNode> value)
    {
        alternateBoundaries = value;
    }

    public List<string> GetTypeNames()
    {
        return typeNames;
    }

    /// <summary>
    /// This overload stores typeNames, not boundary candidates; C# chooses among the three
    /// SetBoundaryCandidates overloads by the list's element type.
    /// </summary>
    public void SetBoundaryCandidates(List<string> value)
    {
        typeNames = value;
    }

    public List<Element> GetElements()
    {
        return elements;
    }

    /// <summary>
    /// This overload stores elements and is chosen when the argument is a List&lt;Element&gt;.
    /// </summary>
    public void SetBoundaryCandidates(List<Element> value)
    {
        elements = value;
    }
}
