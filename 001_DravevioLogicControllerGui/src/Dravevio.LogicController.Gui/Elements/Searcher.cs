/*
 * Case-insensitive substring matcher. A null query never matches, and neither does null or empty
 * text; an empty query matches any other text.
 */
namespace Dravevio.LogicController.Gui.Elements
{
  public class Searcher
  {
    private readonly string _query;

    public Searcher(string query)
    {
      _query = query != null ? query.ToLower() : null;
    }

    public bool IsMatch(string text)
    {
      if (_query == null) return false;
      return !string.IsNullOrEmpty(text) && text.ToLower().Contains(_query);
    }
  }
}
