using System;

namespace RangeLegend.Annotations {
    /// <summary>
    /// Indicates that the marked method builds string by format pattern and (optional) arguments.
    /// Parameter, which contains format string, should be given in constructor. The format string
    /// should be in <see cref="string.Format(IFormatProvider,string,object[])"/>-like form.
    /// </summary>
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Delegate)]
    public sealed class StringFormatMethodAttribute : Attribute {
        /// <summary>
        /// Stored as given. The [NotNull] mark is not checked at run time, so a null argument
        /// passes through unchanged.
        /// </summary>
        private readonly string formatParameterName;
        /// <summary>Specifies which parameter of an annotated method should be treated as format-string</summary>
        public StringFormatMethodAttribute([NotNull] string formatParameterName) {
            this.formatParameterName = formatParameterName;
        }

        /// <summary>
        /// Holds the name of the format parameter, not the format string itself.
        /// </summary>
        [NotNull] public string FormatParameterName {
            get { return formatParameterName; }
        }
    }

    /// <summary>
    /// For a parameter that is expected to be one of the limited set of values.
    /// Specify fields of which type should be used as values for this parameter.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = true)]
    public sealed class ValueProviderAttribute : Attribute {
        /// <summary>
        /// AllowMultiple lets one member carry several providers; each instance holds a single
        /// name.
        /// </summary>
        private readonly string name;
        public ValueProviderAttribute([NotNull] string name) {
            this.name = name;
        }

        [NotNull] public string Name {
            get { return name; }
        }
    }

    /// <summary>
    /// Indicates that the marked parameter is a regular expression pattern
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class RegexPatternAttribute : Attribute {}

    /// <summary>
    /// XAML attribute. Indicates the type that has ItemsSource property and should be treated
    /// as ItemsControl-derived type, to enable inner items <see cref="DataTemplate"/>-s completion.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class XamlItemsControlAttribute : Attribute { }

    /// <summary>
    /// XAML attribute. Indicates the property of some <see cref="DependencyObject"/>-derived type that
    /// is used as ItemTemplate-s ItemsSource. Only property name with dot-separated path is allowed.
    /// </summary>
    /// <example><c>[XamlItemsControl]
    ///public class Foo: ItemsControl { public Bar[] Bars { set; get; } }
    ///
    ///[XamlItemBindingOfItemsControl("Bars")]
    ///public static readonly DependencyProperty ItemBindingProperty = DependencyProperty.RegisterAttached(...)
    ///
    ///// XAML completion will treat 'Bar' type as the type of inner ItemTemplate items
    ///&lt;local:Foo><local:Foo.ItemTemplate><DataTemplate><local:Ba/></DataTemplate></local:Foo.ItemTemplate></local:Foo>
    /// </c></example>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class XamlItemBindingOfItemsControlAttribute : Attribute { }

    /// <summary>
    /// XAML attribute. Indicates the property of some <see cref="DependencyObject"/>-derived type that
    /// is used as ItemContainerStyle-s TargetType. Only property name with dot-separated path is allowed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class XamlItemStyleOfItemsControlAttribute : Attribute { }

    /// <summary>
    /// Razor attribute. Indicates that a parameter or a method is a Razor section.
    /// Use this attribute for custom wrappers similar to
    /// <c>System.Web.WebPages.WebPageBase.RenderSection(String)</c>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method)]
    public sealed class RazorSectionAttribute : Attribute { }

    /// <summary>
    /// Indicates that the marked method unconditionally terminates control flow execution.
    /// For example, it could unconditionally throw exception.
    /// </summary>
    [Obsolete("Use [ContractAnnotation('=> halt')] instead")]
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class TerminatesProgramAttribute : Attribute { }

    /// <summary>
    /// This attribute is intended to mark publicly available API which should not be removed and so is treated as used.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    [MeansImplicitUse(ImplicitUseTargetFlags.WithMembers)]
    public sealed class PublicAPIAttribute : Attribute
    {
        /// <summary>
        /// Stays null unless the string overload is used.
        /// </summary>
        private readonly string comment;

        /// <summary>
        /// Leaves comment null, which is why Comment is marked CanBeNull.
        /// </summary>
        public PublicAPIAttribute() { }
        public PublicAPIAttribute([NotNull] string comment) {
            this.comment = comment;
        }

        [CanBeNull] public string Comment {
            get { return comment; }
        }
    }

    /// <summary>
    /// Indicates that a method does not make any observable state changes.
    /// The same as System.Diagnostics.Contracts.PureAttribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class PureAttribute : Attribute { }

    /// <summary>
    /// Indicates that the return value of the method invocation must be used.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MustUseReturnValueAttribute : Attribute {
        /// <summary>
        /// Null when the parameterless constructor is used.
        /// </summary>
        private readonly string justification;
        public MustUseReturnValueAttribute() {
        }
        /// <summary>
        /// A justification only documents the requirement and changes nothing at run time.
        /// </summary>
        public MustUseReturnValueAttribute([NotNull] string justification) {
            this.justification = justification;
        }

        [CanBeNull] public string Justification {
            get { return justification; }
        }
    }

    /// <summary>
    /// Indicates that the marked parameter of an enumerable type is not enumerated by the method.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class NoEnumerationAttribute : Attribute { }

    /// <summary>
    /// Indicates that the method is used to notify that some property value changed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute {
        /// <summary>
        /// The parameterless form leaves ParameterName null.
        /// </summary>
        private readonly string parameterName;
        public NotifyPropertyChangedInvocatorAttribute() {
        }
        public NotifyPropertyChangedInvocatorAttribute([NotNull] string parameterName) {
            this.parameterName = parameterName;
        }

        [CanBeNull] public string ParameterName {
            get { return parameterName; }
        }
    }

    /// <summary>
    /// Indicates that a parameter is a path to a file or a folder within a web project.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class PathReferenceAttribute : Attribute {
        private readonly string basePath;
        public PathReferenceAttribute() {
        }
        /// <summary>
        /// The base path is itself marked as a path reference, so tooling can resolve it the same
        /// way.
        /// </summary>
        public PathReferenceAttribute([NotNull, PathReference] string basePath) {
            this.basePath = basePath;
        }

        [CanBeNull] public string BasePath {
            get { return basePath; }
        }
    }

    /// <summary>
    /// Razor attribute. Declares a Razor directive.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class RazorDirectiveAttribute : Attribute {
        /// <summary>
        /// AllowMultiple on the assembly target means one attribute instance per directive.
        /// </summary>
        private readonly string directive;
        public RazorDirectiveAttribute([NotNull] string directive) {
            this.directive = directive;
        }

        [NotNull] public string Directive {
            get { return directive; }
        }
    }

    /// <summary>
    /// Razor attribute. Marks a common Razor helper method.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RazorHelperCommonAttribute : Attribute { }

    /// <summary>
    /// Razor attribute. Declares a namespace imported into Razor pages.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class RazorImportNamespaceAttribute : Attribute {
        private readonly string name;
        public RazorImportNamespaceAttribute([NotNull] string name) {
            this.name = name;
        }

        [NotNull] public string Name {
            get { return name; }
        }
    }

    /// <summary>
    /// Razor attribute. Declares a field injected into Razor pages.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class RazorInjectionAttribute : Attribute {
        /// <summary>
        /// Both values are required; there is no parameterless constructor.
        /// </summary>
        private readonly string type;
        private readonly string fieldName;
        public RazorInjectionAttribute([NotNull] string type, [NotNull] string fieldName) {
            this.type = type;
            this.fieldName = fieldName;
        }

        [NotNull] public string Type {
            get { return type; }
        }

        [NotNull] public string FieldName {
            get { return fieldName; }
        }
    }

    /// <summary>
    /// Razor attribute. Marks the property that holds the layout of a page.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class RazorLayoutAttribute : Attribute { }

    /// <summary>
    /// Razor attribute. Declares the base type of Razor pages.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class RazorPageBaseTypeAttribute : Attribute {
        private readonly string baseType;
        private readonly string pageName;
        /// <summary>
        /// The single-argument form leaves pageName null.
        /// </summary>
        public RazorPageBaseTypeAttribute([NotNull] string baseType) {
            this.baseType = baseType;
        }
        /// <summary>
        /// pageName carries no NotNull mark here, so null is accepted and PageName is marked
        /// CanBeNull.
        /// </summary>
        public RazorPageBaseTypeAttribute([NotNull] string baseType, string pageName) {
            this.baseType = baseType;
            this.pageName = pageName;
        }

        [NotNull] public string BaseType {
            get { return baseType; }
        }

        [CanBeNull] public string PageName {
            get { return pageName; }
        }
    }

    /// <summary>
    /// Razor attribute. Marks a method that writes literal text.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RazorWriteLiteralMethodAttribute : Attribute { }

    /// <summary>
    /// Razor attribute. Marks a method that writes output.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RazorWriteMethodAttribute : Attribute { }

    /// <summary>
    /// Razor attribute. Marks the parameter of a write method that holds the written value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class RazorWriteMethodParameterAttribute : Attribute { }

    /// <summary>
    /// Marks an extension method as a source template.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class SourceTemplateAttribute : Attribute { }

    /// <summary>
    /// Indicates the range of values that the marked element can take.
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field |
        AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = true)]
    public sealed class ValueRangeAttribute : Attribute {
        /// <summary>
        /// Boxed as object so one pair of properties can carry either long or ulong bounds. Check
        /// the runtime type before unboxing.
        /// </summary>
        private readonly object from;
        private readonly object to;
        /// <summary>
        /// Signed bounds, for example ValueRange(-1, 10) for values from -1 through 10.
        /// </summary>
        public ValueRangeAttribute(long from, long to) {
            this.from = from;
            this.to = to;
        }
        /// <summary>
        /// Unsigned overload for bounds that exceed long.MaxValue.
        /// </summary>
        public ValueRangeAttribute(ulong from, ulong to) {
            this.from = from;
            this.to = to;
        }
        /// <summary>
        /// A single value sets both bounds, for example ValueRange(0) allows only 0.
        /// </summary>
        public ValueRangeAttribute(long value) {
            from = to = value;
        }
        public ValueRangeAttribute(ulong value) {
            from = to = value;
        }

        /// <summary>
        /// Returns the boxed long or ulong exactly as passed, with no conversion between the two.
        /// </summary>
        public object From {
            get { return from; }
        }

        public object To {
            get { return to; }
        }
    }
}
