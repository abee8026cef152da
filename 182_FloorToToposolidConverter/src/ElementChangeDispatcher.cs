/*
 * Copies what belongs to an initial element onto its replacement by running a fixed sequence of
 * steps, each handed to an injected collaborator: comparison, view override copying, dimension
 * copying, general element copying, then join and cut resolution. The dispatcher keeps no state of
 * its own beyond these collaborators. The order of calls inside Copy is the only thing that ties
 * the steps together.
 */
using Autodesk.Revit.DB ;

internal sealed class ElementChangeDispatcher : ElementCopier
{
  private readonly ElementComparer     _comparer ;
  private readonly CacheService        _openingUpdater ;
  private readonly IOverrideCopier     _overrideCopier ;
  private readonly DimensionCopierBase _dimensionCopier ;
  private readonly CopierBase          _copier ;
  private readonly IDependencyResolver _dependencyResolver ;

  public ElementChangeDispatcher( ElementComparer comparer,
                                  CacheService openingUpdater,
                                  IOverrideCopier overrideCopier,
                                  DimensionCopierBase dimensionCopier,
                                  CopierBase copier,
                                  IDependencyResolver dependencyResolver )
  {
    _comparer           = comparer ;
    _openingUpdater     = openingUpdater ;
    _overrideCopier     = overrideCopier ;
    _dimensionCopier    = dimensionCopier ;
    _copier             = copier ;
    _dependencyResolver = dependencyResolver ;
  }

  public void Copy( Element initial, Element final )
  {
    // Join and cut resolution runs after all copying, so it works on the final element once
    // overrides, dimensions and other elements have been transferred.
    Compare( initial, final ) ;
    CopyViewOverrides( initial, final ) ;
    CopyDimensions( initial, final ) ;
    CopyElements( initial, final ) ;
    ResolveDependencies( initial, final ) ;
    // A single regeneration of the initial element's document at the end brings the geometry up to
    // date with the changes made by all five steps.
    initial.Document.Regenerate() ;
  }

  private void ResolveDependencies( Element initial, Element final ) { _dependencyResolver.JoinAndCut( initial, final ) ; }

  private void CopyElements( Element initial, Element final ) { _copier.Copy( initial, final ) ; }

  private void CopyDimensions( Element initial, Element final ) { _dimensionCopier.CopyDimensions( initial, final ) ; }

  private void CopyViewOverrides( Element initial, Element final ) { _overrideCopier.CopyViewOverrides( initial, final ) ; }

  private void Compare( Element initial, Element final ) { _comparer.Compare( initial, final ) ; }
}
