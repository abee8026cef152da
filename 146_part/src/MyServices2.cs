using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.ApplicationServices;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic.MyServices.Internal;

[StandardModule]
[HideModuleName]
[GeneratedCode("MyTemplate", "11.0.0.0")]
internal sealed class MyServices2
{
    private static readonly MyServices2.ContextValueHolder<MyComputer> computerHolder = new MyServices2.ContextValueHolder<MyComputer>();

    private static readonly MyServices2.ContextValueHolder<MyApplication> applicationHolder = new MyServices2.ContextValueHolder<MyApplication>();

    private static readonly MyServices2.ContextValueHolder<User> userHolder = new MyServices2.ContextValueHolder<User>();

    private static readonly MyServices2.ContextValueHolder<MyServices2.WebServicesGroup> webServicesHolder = new MyServices2.ContextValueHolder<MyServices2.WebServicesGroup>();

    [HelpKeyword("My.Computer")]
    internal static MyComputer Computer
    {
        [DebuggerHidden] get => MyServices2.computerHolder.GetInstance();
    }

    [HelpKeyword("My.Application")]
    internal static MyApplication Application
    {
        [DebuggerHidden] get => MyServices2.applicationHolder.GetInstance();
    }

    [HelpKeyword("My.User")]
    internal static User User
    {
        [DebuggerHidden] get => MyServices2.userHolder.GetInstance();
    }

    [HelpKeyword("My.WebServices")]
    internal static MyServices2.WebServicesGroup WebServices
    {
        [DebuggerHidden] get => MyServices2.webServicesHolder.GetInstance();
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    [MyGroupCollection("System.Web.Services.Protocols.SoapHttpClientProtocol", "Create__Instance__",
        "Dispose__Instance__", "")]
    internal sealed class WebServicesGroup
    {
        [DebuggerHidden]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public WebServicesGroup()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerHidden]
        public override bool Equals(object other)
        {
            return base.Equals(RuntimeHelpers.GetObjectValue(other));
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerHidden]
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerHidden]
        public override string ToString()
        {
            return base.ToString();
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(false)]
    internal sealed class ContextValueHolder<T0> where T0 : new()
    {
        private readonly ContextValue<T0> contextValue;

        [DebuggerHidden]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ContextValueHolder()
        {
            this.contextValue = new ContextValue<T0>();
        }

        [DebuggerHidden]
        internal T0 GetInstance()
        {
            T0 val = this.contextValue.Value;
            if ((object)val == null)
            {
                val = Activator.CreateInstance<T0>();
                this.contextValue.Value = val;
            }

            return val;
        }
    }
}
