/*
 * Plain value enums for assertion conditions, collection access, implicit-use kinds and targets,
 * and embedded language kinds; the three [Flags] enums combine bit values.
 */
using System;

namespace InsertCivilData.Annotations
{
    public enum AssertionConditionType
    {
        IS_TRUE = 0,
        IS_FALSE = 1,
        IS_NULL = 2,
        IS_NOT_NULL = 3
    }

    [Flags]
    public enum CollectionAccessType
    {
        None = 0,
        Read = 1,
        ModifyExistingContent = 2,
        /// <summary>
        /// UpdatedContent is 6, the ModifyExistingContent bit (2) plus bit 4.
        /// </summary>
        UpdatedContent = 6
    }

    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Default is 7: Access, Assign and InstantiatedWithFixedConstructorSignature together.
        /// </summary>
        Default = 7,
        Access = 1,
        Assign = 2,
        InstantiatedWithFixedConstructorSignature = 4,
        InstantiatedNoFixedConstructorSignature = 8
    }

    [Flags]
    public enum ImplicitUseTargetFlags
    {
        Default = 1,
        Itself = 1,
        Members = 2,
        WithInheritors = 4,
        /// <summary>
        /// WithMembers is 3, Itself plus Members; Default equals Itself.
        /// </summary>
        WithMembers = 3
    }

    public enum InjectedLanguage
    {
        CSS = 0,
        HTML = 1,
        JAVASCRIPT = 2,
        JSON = 3,
        XML = 4
    }
}
