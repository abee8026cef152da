/*
 * Two point settings modes: SmartPoint is 0 and the default, CustomSettings is 1.
 */
namespace Controls;

internal enum PointSettingsMode
{
    SmartPoint = 0,
    CustomSettings = 1,
}
