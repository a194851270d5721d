/*
 * Draws a link from an out point to an in point, wrapping a runtime ILink that is created here
 * when none is given. Route holds points relative to Position. ReRoute takes the route from the
 * snap points when there are any, otherwise from Router; a Router route is shifted to (0,0) and
 * Position is set to its origin. Name or Position changes on either endpoint trigger ReRoute.
 * Unbinding clears the snap points, so the next rerouting uses Router again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Linq.Expressions;
using System.Windows.Media;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Commands;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Attributes;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.Properties;

namespace Dravevio.LogicController.Gui
{
    public class VisualLink : NotificationObject, IVisualLink, ISearchable
    {
        /// <summary>
        /// Manual bend points relative to Position; while this is empty the route comes from
        /// Router.
        /// </summary>
        private readonly ObservableCollection<Point> _snapPoints = new ObservableCollection<Point>();

        public VisualLink(IVisualInPoint inPoint, IVisualOutPoint outPoint, string name = null, ILink link = null)
        {
            _in = inPoint;
            _out = outPoint;
            _name = name;
            // The runtime link runs from the out point's runtime output to the in point's runtime
            // input.
            _link = link ?? new global::Dravevio.LogicController.Circuitry.Link(outPoint.RuntimeOut, inPoint.RuntimeIn, null);
            // Binding also computes the first route, so Route and Path are filled before the
            // constructor returns.
            BindToEvents();
        }

        private void PointChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes on the endpoints leave the route unchanged.
            if (e.PropertyName == "Name" || e.PropertyName == "Position")
            {
                ReRoute();
            }
        }

        #region Public Properties

        private string _name;
        private readonly IVisualInPoint _in;
        private readonly IVisualOutPoint _out;
        private readonly ILink _link;
        private Point _position;
        private ObservableCollection<Point> _route = new ObservableCollection<Point>();
        private bool _isCut;
        private bool _isSelected;
        private bool _isEditMode;
        private bool _isSearchResult;
        private string _remark;

        public Id Id
        {
            get { return _link.Id; }
            set { _link.Id = value; }
        }
        public virtual Point Position { get { return _position; } set 
        {
            // A value whose X or Y is within double.Epsilon of zero is ignored entirely, so (0, 5)
            // leaves Position unchanged.
            if(Math.Abs(value.X) < double.Epsilon || Math.Abs(value.Y) < double.Epsilon)
                return;
            // Negative coordinates are clamped to 0, so (-3, 4) is stored as (0, 4).
            value = new Point(Math.Max(0, value.X), Math.Max(0, value.Y));
            Set(_position, value, (point) => _position = point, null); } }
        public string Name { get { return _name; } set { Set(_name, value, (name) => _name = name, null); } }
        private PathGeometry _path;
        public PathGeometry Path { get { return _path; } set { Set(_path, value, (path) => _path = path, null); } }
        public IVisualInPoint InPoint { get { return _in; } }
        public IVisualOutPoint OutPoint { get { return _out; } }
        public ILink Runtime { get { return _link; } }
        public bool IsCut
        {
            get { return _isCut; }
            set { Set(_isCut, value, (isCut) => _isCut = isCut, null); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            // Selecting also re-signals ZIndex, which depends on IsSelected.
            set { Set(_isSelected, value, (isSelected) => _isSelected = isSelected, (b) => OnPropertyChanged(() => ZIndex)); }
        }

        public bool IsEditMode
        {
            get { return _isEditMode; }
            set { Set(_isEditMode, value, (isEditMode) => _isEditMode = isEditMode, null); }
        }

        public string Hint
        {
            // Built from the names of the out point, its element, the in point and its element;
            // the setter discards any value.
            get { return string.Format(LinkText.Hint, OutPoint.Name, OutPoint.Element.Name, InPoint.Name, InPoint.Element.Name); }
            set { }
        }

        public string Remark
        {
            get { return _remark; }
            set { Set(_remark, value, (remark) => _remark = remark, null); }
        }

        /// <summary>
        /// Shifts the snap points at the given indexes by the amount; indexes not below the count
        /// are skipped, and nothing happens when there are no snap points.
        /// </summary>
        public void MoveSnapPoints(double amountX, double amountY, params int[] indicies)
        {
            if (_snapPoints.Any())
            {
                var amount = new Vector(amountX, amountY);
                var temp = new List<Point>(_snapPoints);
                indicies.Foreach(i => { if (i < temp.Count) temp[i] = temp[i] + amount; });
                var origin = temp.Origin();
                // When the Origin of the moved points is not (0,0), that origin is added to
                // Position and the points are normalized, so Position takes up the offset.
                if (origin != default(Point))
                {
                    var position = new Point(Position.X + origin.X, Position.Y + origin.Y);
                    //There is not enough space if the link is moved over the left or the top corner of the worksheet so it is prevented
                    if ((position.X < 0) || (position.Y < 0))
                        return;
                    Position = position;
                    temp = temp.Normalize().ToList();
                }
                // Points are written back in place, so observers see item replacements rather than
                // a new collection.
                temp.For((i, point) => _snapPoints[i] = point);
            }
        }

        public ObservableCollection<Point> Route { get { return _route; } set { Set(_route, value, (points) => _route = points, null); } }

        #endregion

        /// <summary>
        /// Both branches assign a new Route collection, and Path is rebuilt from it afterwards.
        /// </summary>
        public void ReRoute()
        {
            if (_snapPoints.Any())
            {
                Route = new ObservableCollection<Point>(_snapPoints);
            }
            else
            {
                var route = Router.GetRoute(InPoint,OutPoint).ToList();
                var origin = route.Origin();
                Route = new ObservableCollection<Point>(route.MoveTo(new Point()));
                // Position goes through its setter, so an origin with a zero coordinate leaves the
                // old Position.
                Position = origin;
            }
            Path = BuildGeometry(Route);
        }

        public void UnbindFromEvents()
        {
            _in.PropertyChanged -= PointChanged;
            _out.PropertyChanged -= PointChanged;
            _snapPoints.Clear();
        }

        /// <summary>
        /// The route is computed before subscribing, so no endpoint notification runs during the
        /// initial routing.
        /// </summary>
        public void BindToEvents()
        {
            ReRoute();
            _in.PropertyChanged += PointChanged;
            _out.PropertyChanged += PointChanged;
        }

        /// <summary>
        /// Starts at the first route point and draws a stroked straight segment to each following
        /// point, as an open figure.
        /// </summary>
        private PathGeometry BuildGeometry(ObservableCollection<Point> route)
        {
            var lines = route.Skip(1).Select(point => new LineSegment(point, true));
            var myPathFigure = new PathFigure(route[0], lines, false);
            return new PathGeometry(new[] { myPathFigure });
        }

        /// <summary>
        /// Selected links get 100 and others 90, so a selected link draws above unselected ones.
        /// </summary>
        public int ZIndex
        {
            get { return IsSelected ? 100 : 90; }
        }

        /// <summary>
        /// Clearing the snap points makes the next ReRoute use Router; no reroute is started here.
        /// </summary>
        public void MakeManualRouting()
        {
            if (_snapPoints.Any())
            {
                _snapPoints.Clear();
            }
        }

        /// <summary>
        /// Copies the current Route into snap points only when there are none, so existing snap
        /// points are never overwritten.
        /// </summary>
        public void ToSnapPoints()
        {
            if(!_snapPoints.Any())
            {
                _snapPoints.InitWith(Route);
            }
        }

        /// <summary>
        /// Each route point plus Position: Position (10, 20) and route point (5, 0) give (15, 20).
        /// The result is an array copied at read time.
        /// </summary>
        public IEnumerable<Point> AbsoluteRoute
        {
            get
            {
                var offset = new Vector(Position.X, Position.Y);
                return Route.Select(point => point + offset).ToArray();
            }
        }

        public IEnumerable<Point> SnapPoints { get { return _snapPoints; } }

        public void OffsetSnapPoints(Vector offset)
        {
            _snapPoints.Offset(offset);
        }

        /// <summary>
        /// The last point becomes Position and the rest become snap points: [(0,0), (5,0), (30,40)]
        /// gives two snap points and Position (30, 40).
        /// </summary>
        public void InitSnapPoints(IEnumerable<Point> points)
        {
            var list = points.ToList();
            if (list.Any())
            {
                _snapPoints.InitWith(list.Take(list.Count - 1));
                Position = list.Last();
            }
            else
                _snapPoints.InitWith(list);
        }

        /// <summary>
        /// Unlike InitSnapPoints, every point becomes a snap point and Position is not changed.
        /// </summary>
        public void SetSnappies(IEnumerable<Point> points)
        {
            var list = points.ToList();
            _snapPoints.InitWith(list);
        }

        /// <summary>
        /// The snap points are cleared, SnapPoints is re-signalled, and the route is taken from
        /// Router again.
        /// </summary>
        public void ResetSnapPoints()
        {
            _snapPoints.Clear();
            OnPropertyChanged(() => SnapPoints);
            ReRoute();
        }

        /// <summary>
        /// Name is always checked; with includeRemark, a Remark match also counts.
        /// </summary>
        public void EvaluateSearchMatch(string query, bool includeRemark)
        {
            IsSearchResult = new Searcher(query).IsMatch(Name);
            if(includeRemark)
                IsSearchResult = IsSearchResult || new Searcher(query).IsMatch(Remark);
        }

        public bool IsSearchResult
        {
            get { return _isSearchResult; }
            private set { Set(_isSearchResult, value, (isSearchResult) => _isSearchResult = isSearchResult, null); }
        }
    }
}
