using System;

namespace ResultingSurfaceIoC.Annotations;

/// <summary>
/// The values are bit flags, so combinations such as Default must stay built with OR from the
/// single bits.
/// </summary>
[Flags]
public enum ImplicitUseKindFlags
{
  /// <summary>
  /// Default combines Access, Assign and InstantiatedWithFixedConstructorSignature, which gives the
  /// value 7.
  /// </summary>
  Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
  Access = 1,
  Assign = 2,
  InstantiatedWithFixedConstructorSignature = 4,
  InstantiatedNoFixedConstructorSignature = 8,
}

[Flags]
public enum ImplicitUseTargetFlags
{
  Default = Itself,
  Itself = 1,
  Members = 2,
  WithInheritors = 4,
  /// <summary>
  /// WithMembers combines Itself and Members, which gives the value 3.
  /// </summary>
  WithMembers = Itself | Members,
}

[Flags]
public enum CollectionAccessType
{
  /// <summary>Method does not use or modify content of the collection.</summary>
  None = 0,

  /// <summary>Method only reads content of the collection but does not modify it.</summary>
  Read = 1,

  /// <summary>Method can change content of the collection but does not add new elements.</summary>
  ModifyExistingContent = 2,

  /// <summary>Method can add new elements to the collection.</summary>
  UpdatedContent = ModifyExistingContent | 4
}

/// <summary>
/// Specifies assertion type for the parameter of an assertion method.
/// </summary>
public enum AssertionConditionType
{
  /// <summary>
  /// The condition is true if the parameter value is true.
  /// </summary>
  IS_TRUE = 0,

  /// <summary>
  /// The condition is true if the parameter value is false.
  /// </summary>
  IS_FALSE = 1,

  /// <summary>
  /// The condition is true if the parameter value is null.
  /// </summary>
  IS_NULL = 2,
  /// <summary>
  /// The condition is true if the parameter value is not null.
  /// </summary>
  IS_NOT_NULL = 3
}
