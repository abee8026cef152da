/*
 * Three CAD selection modes; Ini is 0, so default(CadSelectionMode) yields Ini.
 */
namespace Controls;

internal enum CadSelectionMode
{
    Ini = 0,
    CadSelection = 1,
    SelectionInsideCad = 2,
}
