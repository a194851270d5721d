/*
 * Keeps the results of one search across several providers, with a wrapping cursor over them.
 * Start sorts each provider's matches by Y and then X, while keeping the providers in their given
 * order. Start then moves to the first result. Each move raises a change notification for Current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Extensions;

namespace Dravevio.LogicController.Gui.Elements
{
  public class SearchContext : NotificationObject
  {
    private readonly List<ISearchable> _results = new List<ISearchable>();
    /// <summary>
    /// Index into _results, or -1 when there is no current result. UpdateCurrent keeps it in range.
    /// </summary>
    private int _current = -1;

    public void Start(string query, bool withDescription, IEnumerable<ISearchProvider> providers)
    {
      _results.Clear();
      providers.Foreach(prov => { _results.AddRange(prov.Search(query, withDescription).OrderBy(p => p.Position.Y).ThenBy(p => p.Position.X).ToList()); });
      UpdateCurrent(0);
    }

    private void UpdateCurrent(int newCurrent)
    {
      // Wraps around. With 3 results, moving next from index 2 gives 0, and moving back from 0
      // gives 2.
      if (_results.Count == 0) _current = -1;
      else if (newCurrent >= _results.Count) _current = 0;
      else if (newCurrent < 0) _current = _results.Count - 1;
      else _current = newCurrent;
      OnPropertyChanged(() => Current);
    }

    public void MoveNext()
    {
      UpdateCurrent(_current + 1);
    }

    public void MovePrevious()
    {
      UpdateCurrent(_current - 1);
    }

    public ISearchable Current
    {
      get
      {
        return  _current != -1 && _results.Count > _current ? _results[_current] : null;
      }
    }

    public void Cancel(IEnumerable<ISearchProvider> sheets)
    {
      Start(null, false, sheets);
    }
  }
}
