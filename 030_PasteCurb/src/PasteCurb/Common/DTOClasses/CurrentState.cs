/*
 * Holds process-wide settings as static fields that any code can read or replace at any time, with
 * no locking. Until they are set, the values are the defaults: 0 for HeightOffset, false for the
 * flags and the zero value of each enum type.
 */
using PasteCurb.Common.Enumerations;

namespace PasteCurb.Common.DTOClasses;

public static class CurrentState
{
    private static double _heightOffset;
    private static bool _isChain;
    private static Option _option;
    private static EscSender _escSender;
    private static bool _isWindowActive;
    private static SimplifyType _simplifyType;
    

    public static double HeightOffset
    {
        get => _heightOffset;
        set => _heightOffset = value;
    }

    public static bool IsChain
    {
        get => _isChain;
        set => _isChain = value;
    }

    public static Option Option
    {
        get => _option;
        set => _option = value;
    }

    public static EscSender EscSender
    {
        get => _escSender;
        set => _escSender = value;
    }

    public static bool IsWindowActive
    {
        get => _isWindowActive;
        set => _isWindowActive = value;
    }

    public static SimplifyType SimplifyType
    {
        get => _simplifyType;
        set => _simplifyType = value;
    }
}
