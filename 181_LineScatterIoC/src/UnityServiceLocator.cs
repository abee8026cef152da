using System;
using Microsoft.Practices.Unity;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal sealed partial class UnityServiceLocator
{
	private readonly IUnityContainer _container;
	/// <summary>
	/// The constructor is private; the single instance is created lazily and registers its types on
	/// first use.
	/// </summary>
	private UnityServiceLocator()
	{
		this._container = new UnityContainer();
		this.RegisterTypes();
	}
	/// <summary>
	/// Lazy creates the locator once and thread-safely on first access.
	/// </summary>
	private static readonly Lazy<UnityServiceLocator> _instance = new Lazy<UnityServiceLocator>(() => new UnityServiceLocator());
}
