using System;
namespace UltimateTopographyEditTool.Properties
{
  /// <summary>
  /// Indicates that the value of the marked element could be <c>null</c> sometimes,
  /// so the check for <c>null</c> is necessary before its usage.
  /// </summary>
  /// <example><code>
  /// [CanBeNull] public object Test() { return null; }
  /// public void UseTest() {
  ///   var p = Test();
  ///   var s = p.ToString(); // Warning: Possible 'System.NullReferenceException'
  /// }
  /// </code></example>
  [AttributeUsage(
    AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
    AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event)]
  [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "UnusedMember.Local")]
  internal sealed class CanBeNullAttribute : Attribute { }
  /// <summary>
  /// Indicates that the value of the marked element could never be <c>null</c>.
  /// </summary>
  /// <example><code>
  /// [NotNull] public object Foo() {
  ///   return null; // Warning: Possible 'null' assignment
  /// }
  /// </code></example>
  [AttributeUsage(
    AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
    AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event)]
  [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "UnusedMember.Local")]
  internal sealed class NotNullAttribute : Attribute { }

  /// <summary>
  /// Indicates that the marked method builds string by format pattern and (optional) arguments.
  /// Parameter, which contains format string, should be given in constructor. The format string
  /// should be in <see cref="string.Format(IFormatProvider,string,object[])"/>-like form.
  /// </summary>
  /// <example><code>
  /// [StringFormatMethod("message")]
  /// public void ShowError(string message, params object[] args) { /* do something */ }
  /// public void Foo() {
  ///   ShowError("Failed: {0}"); // Warning: Non-existing argument in format string
  /// }
  /// </code></example>
  [AttributeUsage(
    AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property |
    AttributeTargets.Delegate)]
  [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "UnusedMember.Local")]
  internal sealed class StringFormatMethodAttribute : Attribute
  {
    /// <param name="formatParameterName">
    /// Specifies which parameter of an annotated method should be treated as format-string
    /// </param>
    public StringFormatMethodAttribute([NotNull] string formatParameterName)
    {
      // Name of the parameter that holds the format string.
      FormatParameterName = formatParameterName;
    }
    [NotNull] public string FormatParameterName { get; private set; }
  }

  /// <summary>
  /// For a parameter that is expected to be one of the limited set of values.
  /// Specify fields of which type should be used as values for this parameter.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Field | AttributeTargets.Property)]
  [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "UnusedMember.Local")]
  internal sealed class ValueProviderAttribute : Attribute
  {
    /// <summary>
    /// Name of the type whose fields supply the allowed values.
    /// </summary>
    public ValueProviderAttribute([NotNull] string name) { Name = name; }
    [NotNull] public string Name { get; private set; }
  }

  /// <summary>
  /// Members are marked used because the analyzer reads them, not code.
  /// </summary>
  [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
  [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "UnusedMember.Local")]
  [Flags]
  public enum ImplicitUseKindFlags
  {
    /// <summary>
    /// Default combines access, assignment and fixed-signature instantiation, value 1|2|4 = 7.
    /// </summary>
    Default=Access|Assign|InstantiatedWithFixedConstructorSignature,
    /// <summary>Only entity marked with attribute considered used</summary>
    Access = 1,
    /// <summary>Indicates implicit assignment</summary>
    Assign = 2,
    /// <summary>Indicates implicit instantiation with fixed constructor signature.
    /// That means any unused constructor parameters will not be reported as warning</summary>
    InstantiatedWithFixedConstructorSignature = 4,
    /// <summary>Indicates implicit instantiation</summary>
    InstantiatedNoFixedConstructorSignature = 8
  }
  [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "UnusedMember.Local")]
  [Flags]
  public enum ImplicitUseTargetFlags
  {
    /// <summary>
    /// Default means only the marked entity itself.
    /// </summary>
    Default=Itself,
    /// <summary>Members of attributed type are used</summary>
    Members = 2,
    /// <summary>Inheritors of attributed type are used</summary>
    WithInheritors = 4,
    /// <summary>Entity marked with attribute and all its members used</summary>
    WithMembers = Itself | Members,
    /// <summary>
    /// WithMembers is Itself | Members, 1|2 = 3, so Itself must stay 1.
    /// </summary>
    Itself=1
  }

  [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "UnusedMember.Local")]
  internal sealed class UsedImplicitlyAttribute : Attribute
  {
    /// <summary>
    /// Without arguments, both flag sets take their Default values.
    /// </summary>
    public UsedImplicitlyAttribute()
      : this(ImplicitUseKindFlags.Default, ImplicitUseTargetFlags.Default) { }
    public UsedImplicitlyAttribute(ImplicitUseKindFlags useKindFlags)
      : this(useKindFlags, ImplicitUseTargetFlags.Default) { }
    public UsedImplicitlyAttribute(ImplicitUseTargetFlags targetFlags)
      : this(ImplicitUseKindFlags.Default, targetFlags) { }
    public UsedImplicitlyAttribute(
      ImplicitUseKindFlags useKindFlags, ImplicitUseTargetFlags targetFlags)
    {
      UseKindFlags = useKindFlags;
      TargetFlags = targetFlags;
    }
    public ImplicitUseKindFlags UseKindFlags { get; private set; }
    public ImplicitUseTargetFlags TargetFlags { get; private set; }
  }

  /// <summary>
  /// Can be applied to attributes, type parameters, and parameters of a type assignable to <see cref="System.Type"/> (<example>
  /// <code>
  /// [MeansImplicitUse]
  /// public class FooAttribute : Attribute { }
  /// 
  /// [Foo]
  /// public class Bar { } // Bar will be considered used
  /// </code>
  /// </example>)
  /// <remarks>Can be applied to attributes, type parameters, or parameters of a type assignable to <see cref="System.Type"/>, .</remarks>
  /// </summary>
  [AttributeUsage(
    AttributeTargets.Parameter | AttributeTargets.Method | AttributeTargets.Class | AttributeTargets.Struct |
    AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Field |
    AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
  [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "UnusedMember.Local")]
  [MeansImplicitUse]
  [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "UnusedMember.Local")]
  internal sealed class MeansImplicitUseAttribute : Attribute
  {
    /// <summary>
    /// Without arguments, both flag sets take their Default values.
    /// </summary>
    public MeansImplicitUseAttribute()
      : this(ImplicitUseKindFlags.Default, ImplicitUseTargetFlags.Default) { }
    public MeansImplicitUseAttribute(ImplicitUseKindFlags useKindFlags)
      : this(useKindFlags, ImplicitUseTargetFlags.Default) { }
    public MeansImplicitUseAttribute(ImplicitUseTargetFlags targetFlags)
      : this(ImplicitUseKindFlags.Default, targetFlags) { }
    public MeansImplicitUseAttribute(
      ImplicitUseKindFlags useKindFlags, ImplicitUseTargetFlags targetFlags)
    {
      UseKindFlags = useKindFlags;
      TargetFlags = targetFlags;
    }
    [UsedImplicitly] public ImplicitUseKindFlags UseKindFlags { get; private set; }
    [UsedImplicitly] public ImplicitUseTargetFlags TargetFlags { get; private set; }
  }

  /// <summary>
  /// Indicates that a method does not make any observable state changes.
  /// The same as <c>System.Diagnostics.Contracts.PureAttribute</c>.
  /// </summary>
  /// <example><code>
  /// [Pure] private int Multiply(int x, int y) { return x * y; }
  /// public void Foo() {
  ///   const int a = 2, b = 2;
  ///   Multiply(a, b); // Waring: Return value of pure method is not used
  /// }
  /// </code></example>
  [AttributeUsage(AttributeTargets.Method)]
  [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "UnusedMember.Local")]
  internal sealed class PureAttribute : Attribute { }  

  /// <summary>
  /// Describes the dependency between the input and the output of the marked element.
  /// </summary>
  [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = true)]
  [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "UnusedMember.Global")]
  internal sealed class ContractAnnotationAttribute : Attribute
  {
    [NotNull] public string Contract { get; private set; }
    /// <summary>
    /// Without a flag, full states are not forced.
    /// </summary>
    public ContractAnnotationAttribute([NotNull] string contract) : this(contract, false) { }
    public ContractAnnotationAttribute([NotNull] string contract, bool forceFullStates)
    {
      Contract = contract;
      ForceFullStates = forceFullStates;
    }

    public bool ForceFullStates { get; private set; }
  }

  /// <summary>
  /// Indicates that marked element should be localized or not.
  /// </summary>
  /// <example><code>
  /// [LocalizationRequiredAttribute(true)]
  /// public class Foo {
  ///   private string str = "my string"; // Warning: Localizable string
  /// }
  /// </code></example>
  [AttributeUsage(AttributeTargets.All)]
  [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "UnusedMember.Local")]
  internal sealed class LocalizationRequiredAttribute : Attribute
  {
    /// <summary>
    /// Without an argument, localization is required.
    /// </summary>
    public LocalizationRequiredAttribute() : this(true) { }
    public LocalizationRequiredAttribute(bool required)
    {
      Required = required;
    }
    public bool Required { get; private set; }
  }

  /// <summary>
  /// Indicates that marked method is assertion method, i.e. it halts control flow if
  /// one of the conditions is satisfied. To set the condition, mark one of the parameters with
  /// <see cref="AssertionConditionAttribute"/> attribute
  /// </summary>
  [AttributeUsage(AttributeTargets.Method)]
  [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "UnusedMember.Local")]
  internal sealed class AssertionMethodAttribute : Attribute { }

  /// <summary>
  /// Indicates the condition parameter of the assertion method. The method itself should be
  /// marked by <see cref="AssertionMethodAttribute"/> attribute. The mandatory argument of
  /// the attribute is the assertion type.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "UnusedMember.Local")]
  internal sealed class AssertionConditionAttribute : Attribute
  {
    public AssertionConditionAttribute(AssertionConditionType conditionType)
    {
      ConditionType = conditionType;
    }
    public AssertionConditionType ConditionType { get; private set; }
  }

  /// <summary>
  /// Specifies assertion type. If the assertion method argument satisfies the condition,
  /// then the execution continues. Otherwise, execution is assumed to be halted
  /// </summary>
  public enum AssertionConditionType
  {
    /// <summary>Marked parameter should be evaluated to true</summary>
    IS_TRUE = 0,
    /// <summary>Marked parameter should be evaluated to false</summary>
    IS_FALSE = 1,
    /// <summary>Marked parameter should be evaluated to null value</summary>
    IS_NULL = 2,
    /// <summary>Marked parameter should be evaluated to not null value</summary>
    IS_NOT_NULL = 3,
  }

  /// <summary>
  /// Indicates the type of collection element access.
  /// </summary>
  [Flags]
  public enum CollectionAccessType
  {
    /// <summary>
    /// None is 0, so it never overlaps the other flags.
    /// </summary>
    None,

    /// <summary>
    /// Method only reads collection contents.
    /// </summary>
    Read = 1,

    /// <summary>
    /// Method not only reads collection contents, but also modifies existing data.
    /// </summary>
    ModifyExistingContent = 2,

    /// <summary>
    /// Allow adding of new values to the collection.
    /// </summary>
    UpdatedContent = ModifyExistingContent | 4,
  }

  /// <summary>
  /// Indicates that a collection passed as the marked parameter is not enumerated.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  internal sealed class NoEnumerationAttribute : Attribute { }
  
  /// <summary>
  /// Marks a string as code in another language for the analyzer.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method | AttributeTargets.Class | AttributeTargets.Delegate)]
  internal sealed class InjectedLanguageAttribute : Attribute
  {
    /// <summary>Specify the language identifier of the injected code fragment</summary>
    public InjectedLanguage Language { get; set; }
  }
    
  public enum InjectedLanguage
  {
    CSS,
    HTML,
    JAVASCRIPT,
    JSON,
    XML,
  }
}
