/*
 * Combinable flags for kinds of implicit use; Default is 1|2|4 = 7, which is every flag except
 * InstantiatedNoFixedConstructorSignature.
 */
using System;

namespace InsertCivilData.Annotations
{
    [Flags]
    public enum ImplicitUseKindFlags
    {
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
        Access = 1,
        Assign = 2,
        InstantiatedWithFixedConstructorSignature = 4,
        InstantiatedNoFixedConstructorSignature = 8
    }
}
