// Stand-in for the XAML behaviors library: names the trigger that a behavior takes by default on a kind of element.
using System;

namespace Microsoft.Xaml.Behaviors
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class DefaultTriggerAttribute : Attribute
    {
        private readonly object parameter;

        public DefaultTriggerAttribute(Type targetType, Type triggerType, object parameter)
        {
            TargetType = targetType;
            TriggerType = triggerType;
            this.parameter = parameter;
        }

        public Type TargetType { get; }

        public Type TriggerType { get; }
    }
}
