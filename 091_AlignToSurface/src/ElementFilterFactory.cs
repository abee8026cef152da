/*
 * Builds the selection filters and the element filter used to pick elements in Revit, both scatter
 * family instances and host surfaces. Init fills the list of host classes and adds Toposolid only
 * when the running version is newer than 2023. It must run before HostElementFilter is read,
 * because that getter enumerates the list. The host picker applies HostElementFilter both to
 * elements picked directly and to elements picked inside a linked model, tracking the last link
 * document it saw.
 */
using AlignToSurface.Entities.Filters;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Provides SelectionFilter, and ElementFilter which might be used for scanning of elements
/// </summary>
internal sealed partial class ElementFilterFactory : IFilterFactory
{
    private readonly IRevitVersionInfo _applicationVersion;
    /// <summary>
    /// Null until Init runs, so reading HostElementFilter earlier fails when Select is called on a
    /// null list.
    /// </summary>
    private List<Type> _hostClasses;
    /// <summary>
    /// Matched alongside the classes, so topography also passes by category, not only through
    /// TopographySurface.
    /// </summary>
    private List<BuiltInCategory> _hostCategories = new List<BuiltInCategory>()
    {
        BuiltInCategory.OST_Topography
    };

    public ElementFilterFactory(IRevitVersionInfo applicationVersion)
    {
        _applicationVersion = applicationVersion;
    }

    /// <inheritdoc/>
    public void Init()
    {
        _hostClasses = new List<Type>()
        {
            typeof(TopographySurface),
            typeof(Ceiling),
            typeof(RoofBase),
            typeof(Floor),
            typeof(Stairs),
        };

        // With no readable version number IsNewerThenRevit2023 returns false, so Toposolid is left
        // out of the class list.
        if (_applicationVersion.IsNewerThenRevit2023())
        {
            AddHostRevit2024Types();
        }
    }

    private void AddHostRevit2024Types()
    {
        _hostClasses.Add(typeof(Toposolid));
    }

    /// <summary>
    /// Provides selection filter, which allows to pick only scatter elements
    /// </summary>
    public ISelectionFilter ScatterElementFilter()
    {
        return new ScatterSelectionFilter();
    }

    /// <summary>
    /// Filter which allows pick host surface when create alignment for elements
    /// </summary>
    public ISelectionFilter HostFilter()
    {
        return new HostSelectionFilter(this);
    }

    /// <inheritdoc/>
    public ElementFilter HostElementFilter
    {
        get
        {
            // A new filter is built on every read. An element passes if its class matches any host
            // class or its category matches any host category.
            var filterByClass = new LogicalOrFilter(
                    _hostClasses.Select(x => new ElementClassFilter(x)).Cast<ElementFilter>().ToList());

            var filterByCategory = new LogicalOrFilter(
                    _hostCategories.Select(x => new ElementCategoryFilter(x)).Cast<ElementFilter>().ToList());

            return new LogicalOrFilter(filterByClass, filterByCategory);
        }
    }

    private sealed partial class ScatterSelectionFilter : ISelectionFilter
    {
        public ScatterSelectionFilter()
        {
        }

        public bool AllowElement(Element elem)
        {
            // Anything that is not a family instance, null included, is rejected before its symbol
            // is inspected.
            var familyInstance = elem as FamilyInstance;
            if (familyInstance == null)
            {
                return false;
            }

            return IsScatterSymbol(familyInstance.Symbol);
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }

    private sealed class HostSelectionFilter : ISelectionFilter
    {
        private readonly ElementFilterFactory _filterFactory;
        private Document _linkDocument;

        public HostSelectionFilter(ElementFilterFactory filterFactory)
        {
            _filterFactory = filterFactory;
        }

        public bool AllowElement(Element elem)
        {
            if (elem == null)
            {
                return false;
            }

            // Picking a link instance is allowed and stores its document, so AllowReference can
            // later resolve a linked element id against it.
            var linkInstance = elem as RevitLinkInstance;
            if (linkInstance != null)
            {
                _linkDocument = linkInstance.GetLinkDocument();
                return true;
            }

            return _filterFactory.HostElementFilter.PassesFilter(elem);
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            // References to elements of the host document itself are accepted here, so only linked
            // references are checked.
            if (reference.LinkedElementId.Equals(ElementId.InvalidElementId))
            {
                return true;
            }

            // Looks the element up in the last link document stored by AllowElement. Before any
            // link has been seen, the lookup yields null.
            var linkedElement = _linkDocument?.GetElement(reference.LinkedElementId);
            return _filterFactory.HostElementFilter.PassesFilter(linkedElement);
        }
    }
}
