/*
 * Exposes the topography analysis services through static properties that share one lazily created
 * Unity container. The first read of any property builds the singleton, and its constructor
 * registers the simplifier, the borders analyser and the faces converter against their interfaces.
 * Each property then resolves its interface from that container. No lifetime manager is given, so
 * Unity's default transient lifetime applies and every read returns a new instance.
 */
using System;
using NordeZa.TopographyTools.TopoAnalyseToolsNS.TopoBordersDefinerNS;
using NordeZa.TopographyTools.TopoAnalyseToolsNS.TopoSimplifierNS;
using NordeZa.TopographyTools.TopoAnalyseToolsNS.TopoToFacesConverterNS;
using Microsoft.Practices.Unity;

namespace NordeZa.TopographyTools
{
    public class TopoAnalyseTools
    {
        /// <summary>
        /// Lazy&lt;T&gt; delays building the container until a property is first read, and by
        /// default builds it only once, even when threads read at the same time.
        /// </summary>
        private static readonly Lazy<TopoAnalyseTools> InstanceObj
            = new Lazy<TopoAnalyseTools>(() => new TopoAnalyseTools());

        private readonly IUnityContainer _container;

        private TopoAnalyseTools()
        {
            _container = new UnityContainer();
            SetupContainer();
        }

        public static ITopoToFacesConverter TopoToFacesConverter =>
            InstanceObj.Value.Resolve<ITopoToFacesConverter>();

        public static ITopoBordersAnalyser TopoBordersAnalyser =>
            InstanceObj.Value.Resolve<ITopoBordersAnalyser>();

        public static ITopoSimplifier TopoSimplifier =>
            InstanceObj.Value.Resolve<ITopoSimplifier>();

        private T Resolve<T>()
        {
            return _container.Resolve<T>();
        }

        private void SetupContainer()
        {
            _container.RegisterType<ITopoSimplifier, TopoSimplifier>()
                .RegisterType<ITopoBordersAnalyser, TopoBordersAnalyser>()
                .RegisterType<ITopoToFacesConverter, TopoToFacesConverter>();
        }
    }
}
