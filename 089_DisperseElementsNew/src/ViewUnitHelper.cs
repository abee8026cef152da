/*
 * Static helpers: the id of the last element the collector returns for the active view, and a
 * numeric factor for a unit name.
 */
using System.Linq;
using Autodesk.Revit.DB;

internal sealed class ViewUnitHelper
{
    public ViewUnitHelper()
    {
    }

    public static ElementId GetActiveViewElementId(Document document)
    {
        // Last() throws when the active view's collector returns no element.
        FilteredElementCollector collector = new FilteredElementCollector(document, document.ActiveView.Id); Element lastElement = collector.Last(); ElementId elementId = lastElement.Id;
        return elementId;
    }

    public static double GetUnitFactor(string unitName)
    {
        // Any name that matches no test keeps the factor 1.
        double factor = 1d; bool isThousand = unitName == ConstantPool.adp(469152199) || unitName == ConstantPool.adp(469152246);
        if (isThousand)
        {
            factor = 1000;
        }
        bool isHundred = unitName == ConstantPool.adp(469152149);
        if (isHundred)
        {
            factor = 100;
        }
        bool isTen = unitName == ConstantPool.adp(469152136);
        if (isTen)
        {
            factor = 10;
        }
        bool isOne = unitName == ConstantPool.adp(469152190);
        if (isOne)
        {
            factor = 1d;
        }
        // Every test runs in order, so a later match would override an earlier one. The names
        // tested here give 304.7851265, and the next test's names give 25.4000508.
        bool isFeet = unitName == ConstantPool.adp(469152084) || unitName == ConstantPool.adp(469152077);
        if (isFeet)
        {
            factor = 304.7851265;
        }
        bool isInches = unitName == ConstantPool.adp(469152108) || unitName == ConstantPool.adp(469152007);
        if (isInches)
        {
            factor = 25.4000508;
        }
        double result = factor;
        return result;
    }
}
