/*
 * Declares one conversion that maps a double value to another double.
 */
namespace DWGR
{
    public interface IUnitConvertor
    {
        double Convert(double value);
    }
}
