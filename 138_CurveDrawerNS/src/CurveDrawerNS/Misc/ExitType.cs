/*
 * Three outcomes with implicit values 0, 1 and 2.
 */
namespace CurveDrawerNS.Misc;

public enum ExitType
{
    Accept,
    Cancel,
    UndoRedo
}
