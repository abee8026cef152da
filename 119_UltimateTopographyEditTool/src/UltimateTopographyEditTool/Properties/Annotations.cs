/*
 * Declares attribute classes that only carry metadata and have no behavior. Each one stores its
 * constructor arguments in private readonly fields, which get-only properties expose, and its
 * AttributeUsage fixes where it may be placed. When a class has both a parameterless constructor
 * and a string constructor, the parameterless one leaves the string null, so those properties are
 * marked CanBeNull. The assembly-level Razor attributes allow repeats, so several can be stacked
 * on one assembly. The remaining classes hold no state, so their presence on a target is their
 * whole meaning.
 */
using System;
namespace UltimateTopographyEditTool.Properties
{
    /// <summary>
    /// Only methods may carry this attribute; with the parameterless constructor, Justification
    /// reads null, so readers must test it before use.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MustUseReturnValueAttribute : Attribute
    {
        public MustUseReturnValueAttribute()
        {
        }

        public MustUseReturnValueAttribute([NotNull] string justification)
        {
            _justification = justification;
        }

        [CanBeNull] public string Justification => _justification;
        /// <summary>
        /// Assigned only in the string constructor and readonly, so an instance's justification
        /// cannot change after construction.
        /// </summary>
        private readonly string _justification;
    }

    // NoEnumerationAttribute: built once, from 161's JetBrainsAnnotations.cs (the same class)

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
        public NotifyPropertyChangedInvocatorAttribute()
        {
        }

        /// <summary>
        /// Stores the name as given and never checks it against any parameter of the marked method.
        /// </summary>
        public NotifyPropertyChangedInvocatorAttribute([NotNull] string parameterName)
        {
            _parameterName = parameterName;
        }

        [CanBeNull] public string ParameterName => _parameterName;
        private readonly string _parameterName;
    }

    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class PathReferenceAttribute : Attribute
    {
        public PathReferenceAttribute()
        {
        }

        /// <summary>
        /// The constructor parameter carries PathReference itself, which AttributeUsage.Parameter
        /// allows; basePath is stored unchanged.
        /// </summary>
        public PathReferenceAttribute([NotNull, PathReference] string basePath) {_basePath = basePath;}

        [CanBeNull] public string BasePath => _basePath;
        private readonly string _basePath;
    }

    /// <summary>
    /// Inherited = false means reflection on a subclass does not report this attribute from its
    /// base, and AttributeTargets.All lets it sit on any declaration.
    /// </summary>
    [AttributeUsage(AttributeTargets.All,Inherited = false)]
    [MeansImplicitUse(ImplicitUseTargetFlags.WithMembers)]
    public sealed class PublicAPIAttribute : Attribute
    {
        public PublicAPIAttribute()
        {
        }

        /// <summary>
        /// Comment stays null when the parameterless constructor is used.
        /// </summary>
        public PublicAPIAttribute([NotNull] string comment)
        {
            _comment = comment;
        }

        [CanBeNull] public string Comment => _comment;
        private readonly string _comment;
    }

    // PureAttribute: built once, from 161's JetBrainsAnnotations.cs (the same class)

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class RazorDirectiveAttribute : Attribute
    {
        /// <summary>
        /// The only constructor requires the directive, so unlike the optional-string attributes
        /// there is no way to build one without supplying a value.
        /// </summary>
        public RazorDirectiveAttribute([NotNull] string directive)
        {
            _directive = directive;
        }

        [NotNull] public string Directive => _directive;
        private readonly string _directive;
    }

    /// <summary>
    /// Method-only marker with no state.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RazorHelperCommonAttribute : Attribute
    {
        public RazorHelperCommonAttribute()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class RazorImportNamespaceAttribute : Attribute
    {
        /// <summary>
        /// Assembly-level and repeatable, so one instance is written per namespace name.
        /// </summary>
        public RazorImportNamespaceAttribute([NotNull] string name)
        {
            _name = name;
        }

        [NotNull] public string Name => _name;
        private readonly string _name;
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class RazorInjectionAttribute : Attribute
    {
        /// <summary>
        /// Both values are plain strings stored as given; the type is a name rather than a
        /// System.Type, so nothing resolves it at construction.
        /// </summary>
        public RazorInjectionAttribute([NotNull] string type, [NotNull] string fieldName)
        {
            _type = type;
            _fieldName = fieldName;
        }

        [NotNull] public string Type => _type;

        [NotNull] public string FieldName => _fieldName;
        private readonly string _type;
        private readonly string _fieldName;
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class RazorLayoutAttribute : Attribute
    {
        public RazorLayoutAttribute()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class RazorPageBaseTypeAttribute : Attribute
    {
        public RazorPageBaseTypeAttribute([NotNull] string baseType)
        {
            _baseType = baseType;
        }

        /// <summary>
        /// The two-argument form is the only way to set PageName; the single-argument constructor
        /// leaves it null.
        /// </summary>
        public RazorPageBaseTypeAttribute([NotNull] string baseType, string pageName)
        {
            _baseType = baseType;
            _pageName = pageName;
        }

        [NotNull] public string BaseType => _baseType;
        [CanBeNull] public string PageName => _pageName;
        private readonly string _baseType;
        private readonly string _pageName;
    }

    /// <summary>
    /// ASP.NET MVC attribute. Indicates that the marked parameter or method is a Razor section.<para/>
    /// Use this attribute for custom wrappers similar to <c>System.Web.WebPages.WebPageBase.RenderSection(String,Boolean)</c>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
    public sealed class RazorSectionAttribute : Attribute
    {
        public RazorSectionAttribute()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RazorWriteLiteralMethodAttribute : Attribute
    {
        public RazorWriteLiteralMethodAttribute()
        {
        }
    }

    /// <summary>
    /// ASP.NET MVC attribute. Indicates that the marked parameter or method is a Razor write method.<para/>
    /// Use this attribute for custom wrappers similar to <c>System.Web.WebPages.WebPageBase.Write(Object)</c>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RazorWriteMethodAttribute : Attribute
    {
        public RazorWriteMethodAttribute()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class RazorWriteMethodParameterAttribute : Attribute
    {
        public RazorWriteMethodParameterAttribute()
        {
        }
    }

    /// <summary>
    /// Marker for properties, fields and parameters; it holds no data.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class RegexPatternAttribute : Attribute
    {
        public RegexPatternAttribute()
        {
        }
    }

    /// <summary>
    /// Unlike the other classes here it is not sealed, so it can be subclassed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public class RequireStaticDelegateAttribute : Attribute
    {
        public RequireStaticDelegateAttribute()
        {
        }

        /// <summary>
        /// A named property set at the usage site, e.g. [RequireStaticDelegate(IsError = true)]; it
        /// stays false when omitted.
        /// </summary>
        public bool IsError { get => _isError; set => _isError = value; }
        private bool _isError;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RouteParameterConstraintAttribute : Attribute
    {
        /// <summary>
        /// ConstraintName is fixed by the constructor, while ProposedType is optional, is only set
        /// through a named argument, and remains null otherwise.
        /// </summary>
        public RouteParameterConstraintAttribute([NotNull] string constraintName)
        {
            _constraintName = constraintName;
        }
        [NotNull] public string ConstraintName => _constraintName;
        [CanBeNull] public Type ProposedType { get => _proposedType; set => _proposedType = value; }
        private readonly string _constraintName;
        private Type _proposedType;
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class RouteTemplateAttribute : Attribute
    {
        public RouteTemplateAttribute()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class SourceTemplateAttribute : Attribute
    {
        public SourceTemplateAttribute()
        {
        }
    }

    // StringFormatMethodAttribute: built once, from 161's JetBrainsAnnotations.cs (the same class)

    /// <summary>
    /// Specifies which function parameters should be recognized as structured message templates, introducing automatic
    /// argument type checking for message templates.
    /// </summary>
    /// <example>
    /// <code>
    /// void LogException(Exception exception, <b>[StructuredMessageTemplate]</b> string message, object[] args) {}
    /// </code>
    /// </example>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class StructuredMessageTemplateAttribute : Attribute
    {
        public StructuredMessageTemplateAttribute()
        {
        }
    }

    /// <summary>
    /// Marked Obsolete without the error flag, so applying it produces a compiler warning rather
    /// than a build error.
    /// </summary>
    [Obsolete("Use [ContractAnnotation('=> halt')] instead")]
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class TerminatesProgramAttribute : Attribute
    {
        public TerminatesProgramAttribute()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class UriStringAttribute : Attribute
    {
        public UriStringAttribute()
        {
        }

        /// <summary>
        /// Parameterless use leaves HttpVerb null; the verb string is stored unchecked.
        /// </summary>
        public UriStringAttribute(string httpVerb)
        {
            _httpVerb = httpVerb;
        }

        [CanBeNull] public string HttpVerb => _httpVerb;
        private readonly string _httpVerb;
    }

    // ValueProviderAttribute: built once, from 161's JetBrainsAnnotations.cs (the same class)

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = true)] 
    public sealed class ValueRangeAttribute : Attribute
    {
        /// <summary>
        /// Signed and unsigned overloads let either range kind be written, and AllowMultiple lets
        /// several ranges be listed on one target. An int-literal pair such as (1, 10) binds to the
        /// long overload, because C# prefers the signed target when both conversions exist.
        /// </summary>
        public ValueRangeAttribute(long from, long to)
        {
            _from = from;
            _to = to;
        }

        public ValueRangeAttribute(ulong from, ulong to)
        {
            _from = from;
            _to = to;
        }

        /// <summary>
        /// The single-value form stores the same boxed value at both ends, e.g. ValueRange(5) gives
        /// From = To = 5L.
        /// </summary>
        public ValueRangeAttribute(long value)
        {
            _from = _to = value;
        }

        public ValueRangeAttribute(ulong value)
        {
            _from = _to = value;
        }

        /// <summary>
        /// Exposed as object because the value may be a boxed long or a boxed ulong. Callers must
        /// unbox to the matching type, since casting a boxed ulong straight to long throws
        /// InvalidCastException.
        /// </summary>
        public object From => _from;
        public object To => _to;
        private readonly object _from;
        private readonly object _to;
    }

    /// <summary>
    /// Property-only marker with no state; only its placement matters.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class XamlItemBindingOfItemsControlAttribute : Attribute
    {
        public XamlItemBindingOfItemsControlAttribute()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class XamlItemStyleOfItemsControlAttribute : Attribute
    {
        public XamlItemStyleOfItemsControlAttribute()
        {
        }
    }

    /// <summary>
    /// Xaml attribute. Indicates that the marked type is custom <c>ItemsControl</c> derivative.
    /// This annotation will enable the <c>DataContext</c> type resolving for XAML bindings
    /// for properties of child controls with <see cref="XamlItemsControlAttribute"/>
    /// or <see cref="XamlItemStyleOfItemsControlAttribute"/> attributes
    /// </summary>
    /// <example>
    /// Xaml attribute extends attributes set in the example above: <code>
    /// [<b>XamlItemsControl</b>]
    /// public class CustomItemsControl : ItemsControl { ... }
    /// </code></example>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class XamlItemsControlAttribute : Attribute
    {
        public XamlItemsControlAttribute()
        {
        }
    }

    /// <summary>
    /// Paired with the two-way variant below. Both apply to properties and fields and carry no
    /// data, and AttributeUsage does not stop both being placed on one member.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class XamlOneWayBindingModeByDefaultAttribute : Attribute
    {
        public XamlOneWayBindingModeByDefaultAttribute()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class XamlTwoWayBindingModeByDefaultAttribute : Attribute
    {
        public XamlTwoWayBindingModeByDefaultAttribute()
        {
        }
    }
}
