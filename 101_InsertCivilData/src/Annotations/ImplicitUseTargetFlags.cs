/*
 * Flags for what an implicit-use mark covers; WithMembers is 1|2 = 3, and Default equals Itself.
 */
using System;

namespace InsertCivilData.Annotations
{
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        Default = Itself,
        Itself = 1,
        Members = 2,
        WithMembers = Itself | Members,
        WithInheritors = 4
    }
}
