using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic.MyServices.Internal;

[StandardModule]
[HideModuleName]
[GeneratedCode("MyTemplate", "11.0.0.0")]
internal sealed partial class MyServices2
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[ComVisible(false)]
	internal sealed class ServiceHolder<T0> where T0 : new()
	{
		private readonly ContextValue<T0> contextValue;

		[DebuggerHidden]
		internal T0 GetInstance()
		{
			T0 val = contextValue.Value;
			if (val == null)
			{
				val = Activator.CreateInstance<T0>();
				contextValue.Value = val;
			}
			return val;
		}

		[DebuggerHidden]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ServiceHolder()
		{
			contextValue = new ContextValue<T0>();
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	[MyGroupCollection("System.Web.Services.Protocols.SoapHttpClientProtocol", "Create__Instance__", "Dispose__Instance__", "")]
	internal sealed class WebServicesGroup
	{
		[DebuggerHidden]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public WebServicesGroup()
		{
		}

		[DebuggerHidden]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool Equals(object obj)
		{
			return base.Equals(RuntimeHelpers.GetObjectValue(obj));
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[DebuggerHidden]
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		[DebuggerHidden]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override string ToString()
		{
			return base.ToString();
		}
	}

	private static readonly ServiceHolder<MyComputer> computerHolder = new ServiceHolder<MyComputer>();

	private static readonly ServiceHolder<MyApplication> applicationHolder = new ServiceHolder<MyApplication>();

	private static readonly ServiceHolder<Microsoft.VisualBasic.ApplicationServices.User> userHolder = new ServiceHolder<Microsoft.VisualBasic.ApplicationServices.User>();

	private static readonly ServiceHolder<WebServicesGroup> webServicesHolder = new ServiceHolder<WebServicesGroup>();

	[HelpKeyword("My.Computer")]
	internal static MyComputer Computer
	{
		[DebuggerHidden]
		get
		{
			return computerHolder.GetInstance();
		}
	}

	[HelpKeyword("My.Application")]
	internal static MyApplication Application
	{
		[DebuggerHidden]
		get
		{
			return applicationHolder.GetInstance();
		}
	}

	[HelpKeyword("My.User")]
	internal static Microsoft.VisualBasic.ApplicationServices.User User
	{
		[DebuggerHidden]
		get
		{
			return userHolder.GetInstance();
		}
	}

	[HelpKeyword("My.WebServices")]
	internal static WebServicesGroup WebServices
	{
		[DebuggerHidden]
		get
		{
			return webServicesHolder.GetInstance();
		}
	}
}
