/*
 * Holds the split line tool's startup values and turns them into a JSON string and back with
 * Newtonsoft.Json, so they can be kept as one text value.
 */
using Newtonsoft.Json;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.SplitLine
{
    using UltimateTopographyEditTool.Common.EnumsNS; // here, not above: other parts hold global types of the same names

    /// <summary>
    /// Хранит настройки для инструмента "Разрезать тополинии"
    /// </summary>
    internal class SplitLineInitialSettings
    {
        public double AbsoluteOffset { get; set; }
        public double RelativeOffset { get; set; }
        public SplitLineMode SplitLineMode { get; set; }
        public ElevationType ElevationType { get; set; }
        public long SelectedLevelIdIntegerValue { get; set; }
        public SplitLineDrawMode SplitLineDrawMode { get; set; }

        /// <summary>
        /// JsonConvert.DeserializeObject builds the object through this constructor. Properties
        /// absent from the JSON keep the C# defaults from here (0 offsets, 0 level id, enum value
        /// 0), not the values of GetDefault.
        /// </summary>
        public SplitLineInitialSettings()
        {

        }

        public SplitLineInitialSettings(double absoluteOffset, double relativeOffset, SplitLineMode splitLineMode, ElevationType elevationType, long selectedLevelIdIntegerValue, SplitLineDrawMode splitLineDrawMode)
        {
            AbsoluteOffset = absoluteOffset;
            SplitLineMode = splitLineMode;
            ElevationType = elevationType;
            RelativeOffset = relativeOffset;
            SplitLineDrawMode = splitLineDrawMode;
            SelectedLevelIdIntegerValue = selectedLevelIdIntegerValue;
        }

        /// <summary>
        /// Сериализует на основе свойств
        /// </summary>
        /// <returns></returns>
        public string Serilalise()
        {
            // Each public property is written under its own name. After renaming a property, a
            // value stored under the old name is ignored on reading and the constructor default is
            // used instead.
            string data = JsonConvert.SerializeObject(this);
            return data;
        }

        /// <summary>
        /// Десериализует на основе свойств
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static SplitLineInitialSettings GetFromString(string data)
        {
            var settings = JsonConvert.DeserializeObject<SplitLineInitialSettings>(data);
            return settings;
        }

        /// <summary>
        /// Возвращает значения по умолчанию
        /// </summary>
        /// <returns></returns>
        public static SplitLineInitialSettings GetDefault()
        {
            // Both offsets are 0 and the level id is -1, whereas the parameterless constructor
            // leaves the level id at 0.
            return new SplitLineInitialSettings(default, default, SplitLineMode.InterpolationBetweenCrossPoints, ElevationType.AbsoluteHight, -1, SplitLineDrawMode.CurrentView);
        }
    }
}
