/*
 * Builds one Unity container on first use and exposes the application facade resolved from it. The
 * facade is a single shared instance, while each other service is mapped from its interface to a
 * Revit-specific class.
 */
using System;
using CreateFilledRegionFromSurface_2018.Entities;
using CreateFilledRegionFromSurface_2018.Entities.Geometry;
using CreateFilledRegionFromSurface_2018.Entities.Selection;
using CreateFilledRegionFromSurface_2018.Entities.Transactions;
using CreateFilledRegionFromSurface_2018.Services;
using CreateFilledRegionFromSurface_2018.Services.Implementation;
using Microsoft.Practices.Unity;

namespace CreateFilledRegionFromSurface_2018.IoC
{
   public class IoCContainer
   {
      private readonly IUnityContainer _unityContainer;

      /// <summary>
      /// Lazy waits to create the container until ApplicationFacade is first read. In its default
      /// mode it lets only one thread build it.
      /// </summary>
      private static readonly Lazy<IoCContainer> _instance = new Lazy<IoCContainer>(() => new IoCContainer());

      private IoCContainer()
      {
         _unityContainer = new UnityContainer();

         Initialize();
      }

      public static IApplicationFacade ApplicationFacade
      {
         // The facade is registered with a container-controlled lifetime, so every read returns
         // the same object, together with the dependencies injected when it was first built.
         get { return _instance.Value.Resolve<IApplicationFacade>(); }
      }

      private TS Resolve<TS>()
      {
         return _unityContainer.Resolve<TS>();
      }

      private void Initialize()
      {
         _unityContainer
            .RegisterType<IApplicationFacade, RevitApplicationFacade>(new ContainerControlledLifetimeManager())

            .RegisterType<IDocumentSelectorPrototype, RevitDocumentSelector>()
            .RegisterType<ISelectionFiltersFactory, RevitSelectionFiltersFactory>()
            .RegisterType<IFloorsFactory, FloorsFactory>()
            .RegisterType<IFilledRegionGenerator, RevitFilledRegionGenerator>()
            .RegisterType<ITransactionFactory, RevitTransactionFactory>()
            .RegisterType<IElementGeometryFactory, RevitElementGeometryFactory>();
      }
   }
}
