/*
 * Lets every ISearchable in the repository evaluate the query, then returns the ones that mark
 * themselves as results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Extensions;

namespace Dravevio.LogicController.Gui.Elements
{
  public class SearchProvider : ISearchProvider
  {
    private readonly Func<IObjectRepository> _getRepository;

    public SearchProvider(Func<IObjectRepository> getRepository)
    {
      _getRepository = getRepository;
    }

    public IEnumerable<ISearchable> Search(string query, bool withDescription)
    {
      // The repository is fetched again on each search. ToList makes each item evaluate once
      // before the filter reads IsSearchResult.
      var searchables = _getRepository().GetAll<ISearchable>(null).ToList();
      searchables.Foreach(searchable => searchable.EvaluateSearchMatch(query, withDescription));
      return searchables.Where(searchable => searchable.IsSearchResult);
    }
  }
}
