using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Misc;
using RevitLegendGenerator.Entities.Options;

namespace ColorAnalyseCommonSchemas.Entities.ExtensibleStorages
{
    /// <summary>
    /// Класс настроек для создания легенды.
    /// </summary>
    public class LegendSettings
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LegendSettings"/> class.
        /// Конструктор с установкой основных параметров для легенда.
        /// Параметры указаны в единицах Unit (Метрических or Имперских в зависимости от типа единиц Ревита).
        /// </summary>
        /// <param name="style">Тип легенды. Горизонтальная - вертикальная, установка тега слева, справа, по-центру.</param>
        /// <param name="width">Ширина легенды.</param>
        /// <param name="height">Высота легенды.</param>
        /// <param name="gap">Расстояние (пустой промежуток) между легендами.</param>
        /// <param name="matTagUniqueId">Параметры тегов.</param>
        /// <param name="distToTag">Расстояние до тега.</param>
        public LegendSettings(Style style, double width, double height, double gap, string matTagUniqueId, double distToTag)
        {
            Style = style;
            Width = width;
            Height = height;
            Gap = gap;
            MatTagUniqueId = matTagUniqueId;
            DistToTag = distToTag;
            // Only the two centred styles produce a tag without a leader. HasLeader is derived
            // once here, so changing Style later does not update it.
            HasLeader = !style.Equals(Style.HorCenter) && !style.Equals(Style.VertCenter);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LegendSettings"/> class.
        /// Пустой конструктор.
        /// </summary>
        public LegendSettings() 
        { 
        }
        /// <summary>
        /// Возвращает дефолтные настройки для легенда.
        /// </summary>
        /// <param name="doc">Активный документ (нужен для определения параметров для конвертации в юниты).</param>
        public static LegendSettings GetDefault(Document doc, string defaultMaterialTagUniqueId)
        {
            // Only the four feet/inch display types count as imperial. Every other length unit
            // takes the metric branch.
            bool isImperial = IsDocImperial(doc);

            double width = isImperial ? 20.0 : 16.404199475065617;     //Ширина легенды.
            double height = isImperial ? 10.0 : 6.561679790026246;     //Высота легенды.
            double gap = isImperial ? 5.0 : 3.280839895013123;         //Расстояние (пустой промежуток) между легендами.
            double distToTag = isImperial ? 0.1 : 0.09842519685039369; //С какого расстояния по-умолчанию располагать тег.

            return new LegendSettings(Style.VertLeft, width, height, gap, defaultMaterialTagUniqueId, distToTag);
        }

        private static bool IsDocImperial(Document doc)
        {
            DisplayUnitType units = doc.GetUnits().GetFormatOptions(UnitType.UT_Length).DisplayUnits;
            return units.Equals(DisplayUnitType.DUT_DECIMAL_FEET) ||
                units.Equals(DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES) ||
                units.Equals(DisplayUnitType.DUT_DECIMAL_INCHES) ||
                units.Equals(DisplayUnitType.DUT_FRACTIONAL_INCHES);
        }

        /// <summary>
        /// Возвращает настройки для генерации эскиза.
        /// </summary>
        public ThumbnailOptions GetThumbnailOptions()
        {
            return new ThumbnailOptions(Width, Height, Gap);
        }
        /// <summary>
        /// Возвращает настройки для генерации тега.
        /// </summary>
        public TagCreationOptions GetTagCreationOptions(Document doc)
        {
            // The tag is kept by UniqueId. If it cannot be found or is no longer valid,
            // InvalidElementId is passed on.
            Element tagElement = doc.GetElement(MatTagUniqueId);
            return new TagCreationOptions
                (IsElemValid(tagElement) ? tagElement.Id : ElementId.InvalidElementId,
                TagPositionMapper.MapStyleToTagPosition(Style),
                DistToTag,
                HasLeader);
        }
        private bool IsElemValid(Element elem)
        {
            return elem is object && elem.IsValidObject;
        }
        /// <summary>
        /// Gets or sets тип легенды. Горизонтальная - вертикальная, установка тега слева, справа, по-центру.
        /// </summary>
        public Style Style { get; set; }
        /// <summary>
        /// Gets or sets ширина легенды.
        /// </summary>
        public double Width { get; set; }
        /// <summary>
        /// Gets or sets высота легенды.
        /// </summary>
        public double Height { get; set; }
        /// <summary>
        /// Gets or sets расстояние (пустой промежуток) между легендами.
        /// </summary>
        public double Gap { get; set; }
        /// <summary>
        /// Gets or sets параметры тегов.
        /// </summary>
        public string MatTagUniqueId { get; set; }
        /// <summary>
        /// Gets or sets расстояние до тега.
        /// </summary>
        public double DistToTag { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether true значит тег с указателем, false значит тег без него.
        /// </summary>
        public bool HasLeader { get; set; }
    }
}
