/*
 * Names three exit outcomes with fixed values 0, 1 and 2.
 */
namespace CurveDrawerNS.Misc
{
    public enum ExitType
    {
        Accept = 0,
        Cancel = 1,
        UndoRedo = 2,
    }
}
