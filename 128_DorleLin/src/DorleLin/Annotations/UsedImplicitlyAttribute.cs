using System;

namespace DorleLin.Annotations
{
  /// <summary>
  /// This attribute is intended to mark publicly available API which should not be removed and so is treated as used.
  /// </summary>
  /// <example><code>
  /// [UsedImplicitly] public class TypeConverter {}
  /// 
  /// public class SummaryData
  /// {
  ///   [UsedImplicitly]    
  ///   public SummaryData() {}  
  /// }
  /// 
  /// [UsedImplicitly(ImplicitUseKindFlags.InstantiatedNoFixedConstructorSignature)]public class Foo {}
  /// </code></example>
  [AttributeUsage(AttributeTargets.All)]
  public sealed class UsedImplicitlyAttribute : Attribute
  {
    private readonly ImplicitUseKindFlags ok;
    private readonly ImplicitUseTargetFlags ol;

    /// <summary>
    /// Every shorter constructor chains to the two-argument one, filling omitted flags with
    /// Default.
    /// </summary>
    public UsedImplicitlyAttribute()
      : this(ImplicitUseKindFlags.Default, ImplicitUseTargetFlags.Default)
    {
    }

    public UsedImplicitlyAttribute(ImplicitUseKindFlags useKindFlags)
      : this(useKindFlags, ImplicitUseTargetFlags.Default)
    {
    }

    public UsedImplicitlyAttribute(ImplicitUseTargetFlags targetFlags)
      : this(ImplicitUseKindFlags.Default, targetFlags)
    {
    }

    /// <summary>
    /// Only constructor that assigns the fields, so both are always set whichever overload is used.
    /// </summary>
    public UsedImplicitlyAttribute(ImplicitUseKindFlags useKindFlags, ImplicitUseTargetFlags targetFlags)
    {
      ok = useKindFlags;
      ol = targetFlags;
    }

    public ImplicitUseKindFlags UseKindFlags => ok;

    public ImplicitUseTargetFlags TargetFlags => ol;
  }
}
