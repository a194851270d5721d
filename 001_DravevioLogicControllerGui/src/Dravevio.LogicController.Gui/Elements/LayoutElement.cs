/*
 * Abstract base for layout items that are not circuit logic. Each holds a text, a rotation angle
 * and a search-hit flag, and changes to them go through Set. Each instance gets a new Id on
 * construction. Position snaps to the raster only while the element is unrotated. Clone copies
 * text, rotation and remark onto the copy made by the base class.
 */
namespace Dravevio.LogicController.Gui.Elements
{
  using System;
  using System.Windows;

  using Dravevio.LogicController.Circuitry;

  public abstract class LayoutElement : VisualElement, IVisualLayoutElement, ISearchable
  {
    private Id _id;
    
    private double _rotationAngle;

    private string _text;

    private bool _isSearchResult;

    protected LayoutElement()
    {
      _id = Id.New();
    }

    public override Point Position
    {
      get
      {
        return base.Position;
      }
      set
      {
        // Snapping applies only when the angle is effectively zero. A rotation of 0 snaps the
        // position to the raster; 45 keeps the exact value.
        base.Position = Math.Abs(RotationAngle) < double.Epsilon ? Raster.Snap(value) : value;
      }
    }

    public string Text
    {
      get { return _text; }
      set
      {
        Set(_text, value, text =>
        {
          _text = text;
        }, null, "Text");
      }
    }

    public double RotationAngle
    {
      get { return _rotationAngle; }
      set
      {
        Set(_rotationAngle, value, angle =>
        {
          _rotationAngle = angle;
        }, null, "RotationAngle");
      }
    }

    public override string ToString()
    {
      return string.Format("{0}: {1}", GetType().Name, Text);
    }

    public void EvaluateSearchMatch(string query, bool includeRemark)
    {
      // Text is always checked. The remark is only checked when includeRemark is set, and its
      // result is OR'd in, so a text hit cannot be undone by the remark.
      IsSearchResult = new Searcher(query).IsMatch(Text);

      if (includeRemark)
      {
        IsSearchResult = IsSearchResult || new Searcher(query).IsMatch(Remark);
      }
    }

    public bool IsSearchResult
    {
      get { return _isSearchResult; }
      private set
      {
        Set(_isSearchResult, value, isSearchResult => _isSearchResult = isSearchResult, null, "IsSearchResult");
      }
    }

    public override Id Id
    {
      get { return _id; }
      set
      {
        _id = value;
      }
    }

    public override IVisualElement Clone(Func<string> nameProvider)
    {
      // The base clone is cast to LayoutElement, so the copy made by the subclass's Create must
      // derive from it.
      LayoutElement clone = (LayoutElement)base.Clone(nameProvider);
      clone.Text = Text;
      clone.RotationAngle = RotationAngle;
      clone.Remark = Remark;

      return clone;
    }
  }
}
