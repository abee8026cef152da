/*
 * Declares Init and GetCommonRectangle, which returns a System.Drawing Rectangle.
 */
using System.Drawing;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ScreenManagerNS
{
    internal interface IScreenManager
    {
        void Init();

        Rectangle GetCommonRectangle();
    }
}
