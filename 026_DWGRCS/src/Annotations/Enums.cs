using System;

namespace DWGRCS.Annotations
{
  /// <summary>
  /// Itself equals Default, and WithMembers combines bits 1 and 2.
  /// </summary>
  [Flags]
  public enum ImplicitUseTargetFlags
  {
    Default = 1,
    Itself = Default,
    Members = 2,
    WithMembers = Itself | Members,
    WithInheritors = 4,
  }

  /// <summary>
  /// Assertion condition type
  /// </summary>
  public enum AssertionConditionType
  {
    /// <summary>
    /// True value
    /// </summary>
    IS_TRUE,

    /// <summary>
    /// False value
    /// </summary>
    IS_FALSE,

    /// <summary>
    /// Null value
    /// </summary>
    IS_NULL,

    /// <summary>
    /// Not null value
    /// </summary>
    IS_NOT_NULL,
  }

  /// <summary>
  /// Method parameter access types
  /// </summary>
  [Flags]
  public enum CollectionAccessType
  {
    /// <summary>
    /// Nothing
    /// </summary>
    None = 0,


    /// <summary>
    /// Access for read values only
    /// </summary>
    Read = 1,

    /// <summary>
    /// Access for modify existing values only
    /// </summary>
    ModifyExistingContent = 2,

    /// <summary>
    /// Access for update, create and remove values
    /// </summary>
    UpdatedContent = ModifyExistingContent | 4
  }

  [Flags]
  public enum ImplicitUseKindFlags
  {
    /// <summary>
    /// Default combines bits 1, 2 and 4 to give 7, and leaves out
    /// InstantiatedNoFixedConstructorSignature.
    /// </summary>
    Default = Access | Assign | InstantiatedWithFixedConstructorSignature,

    /// <summary>
    /// Only entity marked with attribute considered used
    /// </summary>
    Access = 1,

    /// <summary>
    /// Indicates implicit assignment to a member
    /// </summary>
    Assign = 2,

    /// <summary>
    /// Indicates implicit instantiation of a type with fixed constructor signature.
    /// That means any unused constructor parameters won't be reported as such.
    /// </summary>
    InstantiatedWithFixedConstructorSignature = 4,

    /// <summary>
    /// Indicates implicit instantiation of a type
    /// </summary>
    InstantiatedNoFixedConstructorSignature = 8,
  }
}
