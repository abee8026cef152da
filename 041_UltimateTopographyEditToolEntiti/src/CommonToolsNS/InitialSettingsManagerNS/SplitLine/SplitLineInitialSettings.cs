/*
 * Holds the split-line tool's remembered offsets, modes, elevation type and level id.
 * Newtonsoft.Json converts them to and from JSON so they can be kept as one string.
 */
using Newtonsoft.Json;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.SplitLine
{
    internal class SplitLineInitialSettings
    {
        public double AbsoluteOffset { get; set; }
        public double RelativeOffset { get; set; }
        public SplitLineMode SplitLineMode { get; set; }
        public ElevationType ElevationType { get; set; }
        public long SelectedLevelIdIntegerValue { get; set; }
        public SplitLineDrawMode SplitLineDrawMode { get; set; }

        /// <summary>
        /// Json.NET builds instances through this parameterless constructor and then sets the
        /// properties. A property absent from the JSON keeps its C# default (zero, or the enum's
        /// zero value) rather than the GetDefault value.
        /// </summary>
        public SplitLineInitialSettings()
        {

        }

        public SplitLineInitialSettings(double absoluteOffset, double relativeOffset, SplitLineMode splitLineMode,
            ElevationType elevationType, long selectedLevelIdIntegerValue, SplitLineDrawMode splitLineDrawMode)
        {
            AbsoluteOffset = absoluteOffset;
            RelativeOffset = relativeOffset;
            SplitLineMode = splitLineMode;
            ElevationType = elevationType;
            SelectedLevelIdIntegerValue = selectedLevelIdIntegerValue;
            SplitLineDrawMode = splitLineDrawMode;
        }

        /// <summary>
        /// Every public property is written, and under Json.NET's default settings the enum values
        /// go out as numbers.
        /// </summary>
        public string Serilalise()
        {
            return JsonConvert.SerializeObject(this);
        }

        public static SplitLineInitialSettings GetFromString(string data)
        {
            return JsonConvert.DeserializeObject<SplitLineInitialSettings>(data);
        }

        public static SplitLineInitialSettings GetDefault()
        {
            return new SplitLineInitialSettings(0, 0, SplitLineMode.ELEVATION_NUMBER, ElevationType.FROM_NUMBER, -1,
                SplitLineDrawMode.CONNECT_LINES);
        }
    }
}
