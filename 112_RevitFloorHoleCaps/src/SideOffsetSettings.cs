/*
 * Holds a single side offset value with a JSON round trip through Newtonsoft.Json, and
 * CreateDefault gives 0.0. The public parameterless constructor and the public setter let
 * JsonConvert create an instance and fill in SideOffset when deserializing.
 */
using Autodesk.Revit.DB;
using Newtonsoft.Json;
using RevitFloorHoleCaps.Annotations;

namespace RevitFloorHoleCaps; // the floor hole caps' own classes: other parts hold global classes of the same names

internal sealed class SideOffsetSettings
{
    private double sideOffsetField;

    public SideOffsetSettings()
    {
    }

    public SideOffsetSettings(double sideOffset)
    {
        this.SideOffset = sideOffset;
    }

    public double SideOffset
    {
        get { return this.sideOffsetField; }
        set { this.sideOffsetField = value; }
    }

    public string ToJson()
    {
        return JsonConvert.SerializeObject(this);
    }
    
    public static SideOffsetSettings FromJson(string json)
    {
        return JsonConvert.DeserializeObject<SideOffsetSettings>(json);
    }

    public static SideOffsetSettings CreateDefault()
    {
        return new SideOffsetSettings(0.0);
    }
}
