using System;

namespace RangeLegend.Annotations {
    /// <summary>
    /// Applied to an attribute: the elements marked with that attribute count as used, as the
    /// target flags say.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.GenericParameter)]
    public sealed class MeansImplicitUseAttribute : Attribute {
        public MeansImplicitUseAttribute(ImplicitUseTargetFlags targetFlags) {
            TargetFlags = targetFlags;
        }

        public ImplicitUseTargetFlags TargetFlags { get; private set; }
    }
}
