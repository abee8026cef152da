/*
 * Lazily creates one private Unity container on first read of FaceAnalyser and resolves the
 * analyser from it on every read, so with Unity's default transient registration each read returns
 * a new FaceAnalyser.
 */
using System;
using Microsoft.Practices.Unity;
using NordeZa.GeometryTools.FaceAnalyserNS;

namespace NordeZa.GeometryTools
{
  /// <summary>
  /// Размещение общих алгоритмов анализа фейсов геометрии Revit
  /// </summary>
  public class FaceTools
  {
    private FaceTools()
    {
      _container = new UnityContainer();
      SetupContainer();
    }

    public static IFaceAnalyser FaceAnalyser => InstanceObj.Value.Resolve<IFaceAnalyser>();

    private readonly IUnityContainer _container;

    private T Resolve<T>()
    {
      return _container.Resolve<T>();
    }

    private void SetupContainer()
    {
      _container.RegisterType<IFaceAnalyser, FaceAnalyser>();
    }

    /// <summary>
    /// Lazy&lt;T&gt; in its default thread-safe mode runs the private constructor at most once,
    /// even if several threads read FaceAnalyser at the same time.
    /// </summary>
    private static readonly Lazy<FaceTools> InstanceObj = new Lazy<FaceTools>(() => new FaceTools());
  }
}
