/*
 * Lazily creates one private Unity container on first read of MeshToSolidCreator and resolves the
 * creator from it on every read. With Unity's default transient registration, each read returns a
 * new MeshToSolidCreator.
 */
using System;
using NordeZa.GeometryTools.MeshToSolidCreatorNS;
using Microsoft.Practices.Unity;

namespace NordeZa.GeometryTools
{
  /// <summary>
  /// Общие алгоритмы работы с объектами типа Mesh
  /// </summary>
  public class MeshTools
  {
    private MeshTools()
    {
      _container = new UnityContainer();
      SetupContainer();
    }

    public static IMeshToSolidCreator MeshToSolidCreator => InstanceObj.Value.Resolve<IMeshToSolidCreator>();

    private readonly IUnityContainer _container;

    private T Resolve<T>()
    {
      return _container.Resolve<T>();
    }

    private void SetupContainer()
    {
      _container.RegisterType<IMeshToSolidCreator, MeshToSolidCreator>();
    }

    /// <summary>
    /// Lazy&lt;T&gt; in its default thread-safe mode runs the private constructor at most once.
    /// </summary>
    private static readonly Lazy<MeshTools> InstanceObj = new Lazy<MeshTools>(() => new MeshTools());
  }
}
