using Newtonsoft.Json;
using System;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Настройки смещений и соединения откосом для создаваемой поверхности
/// </summary>
internal sealed class SlopeConnectionSettings
{
    public SlopeConnectionSettings()
    {
    }

    public SlopeConnectionSettings(double horizontalOffset, double bottomOffset, bool enableSlopeConnection, double slopeForView, Model.CreationMode creationMode)
    {
        // Negative horizontal offsets are clamped to 0; the property setters and JSON reading skip
        // this clamp.
        HorizontalOffset = horizontalOffset < 0d ? 0d : horizontalOffset;
        BottomOffset = bottomOffset;
        EnableSlopeConnection = enableSlopeConnection;
        SlopeForView = slopeForView;
        CreationMode = creationMode;
    }

    /// <summary>
    /// Тангенс угла крутого откоса
    /// </summary>
    /// <returns></returns>
    public double SteepSlopeTangent()
    {
        // The angle is in radians, close to 85 degrees, giving a tangent of about 11.43.
        return Math.Tan(1.4835298641951802);
    }

    public double HorizontalOffset { get; set; }

    public double BottomOffset { get; set; }

    public bool EnableSlopeConnection { get; set; }

    public double SlopeForView { get; set; }

    public Model.CreationMode CreationMode { get; set; }

    /// <summary>
    /// Метод для создания настроек по умолчанию
    /// </summary>
    /// <returns></returns>
    public static SlopeConnectionSettings CreateDefault()
    {
        return new SlopeConnectionSettings(1d, 1d, true, 1d, Model.CreationMode.IgnoreExisting);
    }

    public string ToJson()
    {
        // Every public property is written, CreationMode as its numeric enum value by default.
        return JsonConvert.SerializeObject(this);
    }

    public static SlopeConnectionSettings FromJson(string json)
    {
        // Fields missing from the JSON keep their type defaults through the parameterless
        // constructor, and a "null" string gives null.
        return JsonConvert.DeserializeObject<SlopeConnectionSettings>(json);
    }

    /// <summary>
    /// Проверка на отсутствие горизонтального смещения
    /// </summary>
    /// <returns></returns>
    public bool IsHorizontal()
    {
        // Offsets under 1e-05 count as zero to absorb floating-point noise.
        return Math.Abs(HorizontalOffset) < 1e-05;
    }

    /// <summary>
    /// Метод для вычисления уклона по перепаду высот
    /// </summary>
    /// <param name="height"></param>
    /// <returns></returns>
    public double ComputeSlope(double height)
    {
        if (!EnableSlopeConnection)
        {
            // With slope connection off, a fixed slope of 1/6 is used whatever the height.
            return 0.16666666666666666;
        }
        // The result is never negative; a SlopeForView of 0 gives infinity, or NaN when the height
        // is also 0.
        return Math.Abs(height / SlopeForView);
    }

    public SlopeConnectionSettings CloneWithoutOffsets()
    {
        return new SlopeConnectionSettings(0d, 0d, EnableSlopeConnection, SlopeForView, CreationMode);
    }
}
