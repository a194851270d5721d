/*
 * Builds orthogonal polyline routes from an in-point to an out-point, with in-points shifted left
 * and out-points shifted right by half a point width. GetRoute uses a straight line when both lie
 * in the same row and the out-point is not to the right. It uses one vertical jog when the
 * out-point lies left of the in element. Otherwise it makes a detour that steps one raster out
 * from each point and crosses between or below the two elements.
 */
using System.Collections.Generic;
using System.Windows;
using Dravevio.LogicController.Gui.Controls;

namespace Dravevio.LogicController.Gui.Elements
{
  public static class Router
  {
    /// <summary>
    /// Half of a point's width along X. It is subtracted from in-point positions and added to
    /// out-point positions.
    /// </summary>
    private static readonly Vector PointOffset = new Vector(ConnectionPointInfo.PointWidth / 2d, 0d);

    /// <summary>
    /// Added to the lower bottom edge when the detour runs beneath both elements. At 0, the
    /// clearance comes only from the 2-unit inflation and half a raster.
    /// </summary>
    private const int MinDistanceToLinkOrElement = 0;
    
    private static IEnumerable<Point> CreateZeroNodeLink(IVisualInPoint inPoint, IVisualOutPoint outPoint)
    {
      yield return GetInPoint(inPoint.Position);
      yield return GetOutPoint(outPoint.Position);
    }

    private static IEnumerable<Point> CreateTwoNodeLink(IVisualInPoint inPoint, IVisualOutPoint outPoint)
    {
      Point inPointLocal = GetInPoint(inPoint.Position);
      Point outPointLocal = GetOutPoint(outPoint.Position);

      // Midpoint in X, truncated to int. With in X 200 and out X 100, (100-200)/2+200 gives 150,
      // so the vertical segment runs at X 150.
      int edgeX = (int)(((outPointLocal.X - inPointLocal.X) / 2) + inPointLocal.X);

      yield return inPointLocal;
      yield return new Point(edgeX + 0, inPointLocal.Y);
      yield return new Point(edgeX + 0, outPointLocal.Y);
      yield return outPointLocal;
    }

    public static IEnumerable<Point> GetRoute(IVisualInPoint inPoint, IVisualOutPoint outPoint)
    {
      Point inPointPos = GetInPoint(inPoint.Position);
      Point outPointPos = GetOutPoint(outPoint.Position);

      // A Y difference under half a unit counts as the same row. A plain two-point line is used
      // only if the out-point is also at or left of the in-point.
      if((System.Math.Abs(inPointPos.Y - outPointPos.Y) < 0.5) && outPointPos.X <= inPointPos.X) 
      {
        return CreateZeroNodeLink(inPoint, outPoint);
      }

      var outElement = outPoint.Element;
      var inElement = inPoint.Element;
      var otherRect = new Rect(outPoint.Position, new Size(outElement.Width, outElement.Height));
      otherRect.Inflate(2, 2);
      var rect = new Rect(inElement.Position, new Size(outElement.Width, outElement.Height));
      rect.Inflate(2, 2);

      // Inflate moves both X values by 2, so this compares the out-point's X with the in element's
      // X. The sizes taken from the out element do not affect the result.
      if(otherRect.X < rect.X)
      {
        return CreateTwoNodeLink(inPoint, outPoint);
      }

      return CreateFourNodeLink(inPoint, outPoint);
    }

    private static IEnumerable<Point> CreateFourNodeLink(IVisualInPoint inPoint, IVisualOutPoint outPoint)
    {
      Point inPointLocal = GetInPoint(inPoint.Position);
      Point outPointLocal = GetOutPoint(outPoint.Position);

      yield return inPointLocal;
      var lpIn = new Point(inPointLocal.X - Raster.Size, inPointLocal.Y);
      var lpOut = new Point(outPointLocal.X + Raster.Size, outPointLocal.Y);
      yield return lpIn;

      var outElement = outPoint.Element;
      var inElement = inPoint.Element;
      var outElementRect = new Rect(outElement.Position, new Size(outElement.Width, outElement.Height));
      outElementRect.Inflate(2, 2);
      var inElementRect = new Rect(inElement.Position, new Size(inElement.Width, inElement.Height));
      inElementRect.Inflate(2, 2);

      if (inElementRect.Bottom < outElementRect.Top || inElementRect.Top > outElementRect.Bottom)
      {
        int middleY;
        if (inElementRect.Bottom < outElementRect.Top)
        {
          // Middle of the vertical gap. An in bottom of 50 and an out top of 80 give (80-50)/2+50
          // = 65.
          middleY = (int)(((outElementRect.Top - inElementRect.Bottom) / 2) + inElementRect.Bottom);
        }
        else
        {
          middleY = (int)(((inElementRect.Top - outElementRect.Bottom) / 2) + outElementRect.Bottom);
        }

        yield return new Point(lpIn.X, middleY);
        yield return new Point(lpOut.X, middleY);
      }
      else
      {
        int bottom;
        // The rectangles overlap vertically, so the horizontal run passes half a raster below the
        // lower of the two bottom edges.
        if (inElementRect.Bottom > outElementRect.Bottom)
        {
          bottom = (int)(inElementRect.Bottom + MinDistanceToLinkOrElement);
        }
        else
        {
          bottom = (int)(outElementRect.Bottom + MinDistanceToLinkOrElement);
        }

        yield return new Point(lpIn.X, bottom + (Raster.Size / 2));
        yield return new Point(lpOut.X, bottom + (Raster.Size / 2));
      }

      yield return lpOut;
      yield return outPointLocal;
    }

    private static Point GetOutPoint(Point outPoint)
    {
      return outPoint + PointOffset;
    }

    private static Point GetInPoint(Point inPoint)
    {
      return inPoint - PointOffset;
    }
  }
}
