/// <summary>
/// The functions for Revit 2018-2020 (clImpliment20): those releases have the units API of 2021
/// (unit types and display units), so they are clFunction21's.
/// </summary>
public class clFunction20 : clFunction21
{
}
