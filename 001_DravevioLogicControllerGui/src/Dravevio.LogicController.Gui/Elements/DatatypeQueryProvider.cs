/*
 * Resolves the effective data type of a connection point by walking the circuit until it finds a
 * type other than Any. The public GetFor starts each query with a fresh VisitedPointCollector. The
 * private GetFor returns the manager's current type if it is concrete, stops on a revisited point,
 * and otherwise hands off to GetForIn or GetForOut. Those first try the linked points and then the
 * counterpart point that the owning element's AdaptDataTypeFor names. The repository and type
 * manager come from the supplied factories on first use and stay cached until Reset.
 */
namespace Dravevio.LogicController.Gui.Elements
{
  using System;

  using Dravevio.LogicController.Circuitry;
  using Dravevio.LogicController.Extensions;

  public class DatatypeQueryProvider : IDatatypeQueryProvider
  {
    private readonly Func<IObjectRepository> _getRepository;
    private readonly Func<DatapointTypeManager> _getManager;

    /// <summary>
    /// Cached results of the factories; null means the next property access calls the factory
    /// again.
    /// </summary>
    private IObjectRepository _repository;
    private DatapointTypeManager _manager;

    public DatatypeQueryProvider(Func<IObjectRepository> getRepository, Func<DatapointTypeManager> getManager)
    {
      _getRepository = getRepository;
      _getManager = getManager;
    }

    /// <summary>
    /// Drops both cached values so the next Repository or Manager access fetches them again from
    /// the factories.
    /// </summary>
    public void Reset()
    {
      _repository = null;
      _manager = null;
    }

    public DataTypeInfo GetFor(IVisualConnectionPoint point)
    {
      return GetFor(point, new VisitedPointCollector());
    }

    public IObjectRepository Repository
    {
      get
      {
        if (_repository == null)
        {
          _repository = _getRepository();
        }

        return _repository;
      }
    }

    public DatapointTypeManager Manager
    {
      get
      {
        if (_manager == null)
        {
          _manager = _getManager();
        }

        return _manager;
      }
    }

    private DataTypeInfo GetFor(IVisualConnectionPoint point, VisitedPointCollector visited)
    {
      if (point == null)
      {
        // A null point, such as an element's AdaptDataTypeFor having no counterpart, ends that
        // branch with an info that has no subtype.
        return DataTypeInfo.For((IDatapointSubtype)null);
      }

      var info = Manager.GetCurrentFor(point.Runtime);
      if (info.Type.AsDataType() != Datatype.Any)
      {
        return info;
      }

      // When Visit reports true the walk ends with the Any result. This is what bounds the
      // recursion when links and element adaptations lead back to an earlier point.
      if (visited.Visit(point))
      {
        return info;
      }

      if (point is IVisualInPoint)
      {
        return GetForIn((IVisualInPoint)point, visited);
      }

      if (point is IVisualOutPoint)
      {
        return GetForOut((IVisualOutPoint)point, visited);
      }

      throw new NotSupportedException(string.Format("Unknown connection point '{0}'", point.GetType().Name));
    }


    private DataTypeInfo GetForOut(IVisualOutPoint point, VisitedPointCollector visited)
    {
      if (point.IsLinked)
      {
        // An out point can feed several links; the first linked in point, in LinkIds order, that
        // yields a concrete type decides the result.
        foreach (var link in point.LinkIds)
        {
          var info = GetFor(Repository.Lookup<IVisualLink>(link).InPoint, visited);
          if (info.Type.AsDataType() != Datatype.Any)
          {
            return info;
          }
        }
      }

      // If no link gives a concrete type, the owning element maps this out point to one of its in
      // points and the walk continues there.
      return GetFor(Repository.Lookup<IVisualRuntimeElement>(point.ElementId).AdaptDataTypeFor(point), visited);
    }

    private DataTypeInfo GetForIn(IVisualInPoint point, VisitedPointCollector visited)
    {
      if (point.IsLinked)
      {
        var info = GetFor(Repository.Lookup<IVisualLink>(point.LinkId).OutPoint, visited);
        if (info.Type.AsDataType() != Datatype.Any)
        {
          return info;
        }
      }

      // An in point has at most one link; if that side stays Any, the walk moves through the
      // element to the out point it adapts to.
      return GetFor(Repository.Lookup<IVisualRuntimeElement>(point.ElementId).AdaptDataTypeFor(point), visited);     
    }
  }
}
