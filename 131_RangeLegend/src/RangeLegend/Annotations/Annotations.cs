/*
 * Defines enums for assertion conditions, collection access and implicit use; three are bit flags
 * whose composite members combine single bits.
 */
using System;
namespace RangeLegend.Annotations;

public enum AssertionConditionType
{
    IS_TRUE = 0,
    IS_FALSE = 1,
    IS_NULL = 2,
    IS_NOT_NULL = 3,
}

[Flags]
public enum CollectionAccessType
{
    None = 0,
    Read = 1,
    ModifyExistingContent = 2,
    UpdatedContent = 6,
}

[Flags]
public enum ImplicitUseKindFlags
{
    /// <summary>
    /// Default is Access, Assign and InstantiatedWithFixedConstructorSignature together: 1 | 2 | 4
    /// = 7.
    /// </summary>
    Default = 7,
    Access = 1,
    Assign = 2,
    InstantiatedWithFixedConstructorSignature = 4,
    InstantiatedNoFixedConstructorSignature = 8,
}

[Flags]
public enum ImplicitUseTargetFlags
{
    Default = 1,
    Itself = 1,
    Members = 2,
    WithInheritors = 4,
    /// <summary>
    /// WithMembers is Itself plus Members, 1 | 2 = 3.
    /// </summary>
    WithMembers = 3,
}
