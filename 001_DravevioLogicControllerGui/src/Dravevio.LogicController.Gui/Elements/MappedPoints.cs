/*
 * Keeps the datatypes of a set of inputs and an optional output in step. Points reports the whole
 * group for any member. UpdateFor re-evaluates the group behind a reentrancy guard, because
 * updating a point's type can call back into it. With nothing linked every point is reset to its
 * own datatype; otherwise types flow from the inputs or from the output, depending on which side
 * changed.
 */
namespace Dravevio.LogicController.Gui.Elements
{
	using System.Collections.Generic;
	using System.Linq;

	using Dravevio.LogicController.Extensions;

	public class MappedPoints
	{
		#region Private Fields

		private readonly DatapointTypeManager _manager;
		private readonly IVisualInPoint[] _ins;
		private readonly IVisualOutPoint _out;

		/// <summary>
		/// True while an update runs, so nested UpdateFor calls return at once.
		/// </summary>
		private bool _updating;

		#endregion Private Fields

		#region Public Constructors

		/// <summary>Initializes a new instance of the <see cref="MappedPoints"/> class.</summary>
		/// <param name="manager">The manager.</param>
		/// <param name="out">The output connection point.</param>
		/// <param name="ins">The input connection points.</param>
		public MappedPoints(DatapointTypeManager manager, IVisualOutPoint @out, params IVisualInPoint[] ins)
		{
			_manager = manager;
			_ins = ins;
			_out = @out;
		}

		#endregion Public Constructors

		#region Public Methods

		public IEnumerable<IVisualConnectionPoint> Points(IVisualConnectionPoint p)
		{
			// AllPoints is rebuilt on every access, so this makes two new lists per call.
			if (AllPoints.Contains(p))
			{
				return AllPoints;
			}

			return Enumerable.Empty<IVisualConnectionPoint>();
		}

		private List<IVisualConnectionPoint> AllPoints
		{
			get
			{
				var ps = new List<IVisualConnectionPoint>(_ins);

				if (_out != null)
				{
					ps.Add(_out);
				}

				return ps;
			}
		}

		public void UpdateFor(IVisualConnectionPoint point)
		{
			// Points outside the group are ignored.
			if (_ins.Contains(point) || point == _out)
			{
				Guard(( ) => Update(point));
			}
		}

		#endregion Public Methods

		#region Private Methods

		private void Update(IVisualConnectionPoint point)
		{
			// Default all points if there is no connection to any in-point and no outgoing connection:
			//   ex: new element
			if (_ins.All(inPoint => !inPoint.IsLinked) && (_out == null || !_out.IsLinked))
			{
				_ins.Foreach(Default);
				Default(_out);
			}
			else
			{
				// Any change to an input, not only to the output, pushes types from the inputs.
				if (point != _out)
				{
					FromLeftSide();
				}
				else
				{
					FromRightSide();
				}
			}
		}

		private void Guard(System.Action guardedAction)
		{
			if (_updating)
			{
				return;
			}

			try
			{
				_updating = true;

				guardedAction();
			}
			finally
			{
				_updating = false;
			}
		}

		/// <summary>
		/// A subtyped type wins over any plain one. For inputs of Any and FourByteFloat with no
		/// subtype, info is FourByteFloat; the output gets the full info and the Any input gets
		/// FourByteFloat.
		/// </summary>
		private void FromLeftSide()
		{
			var inTypes = _ins.Select(point => _manager.GetCurrentFor(point.Runtime)).ToList();
			// Null when every input type is Any and none is subtyped; nothing changes then.
			var info = inTypes.FirstOrDefault(ti => ti.IsSubtyped) ?? inTypes.FirstOrDefault(ti => ti.Type.AsDataType() != Datatype.Any);

			if (info != null)
			{
				If.NotNull(_out, ( ) => _out.UpdateCurrentDataType(info));

				_ins.Where(point => point.CurrentDataType == Datatype.Any).Foreach(point => point.UpdateCurrentDataType(info.Type));
			}
		}

		/// <summary>
		/// Only inputs still at Any take the output's type; inputs that already have a type keep
		/// it.
		/// </summary>
		private void FromRightSide()
		{
			if (_out != null)
			{
				var outInfo = _manager.GetCurrentFor(_out.Runtime);

				// Update all in-points with unknown datatypes to outInfo.
				_ins.Where(point => point.CurrentDataType == Datatype.Any).Foreach(point => point.UpdateCurrentDataType(outInfo.Type));
			}
		}

		private void Default(IVisualConnectionPoint point)
		{
			if (point != null)
			{
				// Resets the point to the manager's type for its declared DataType.
				point.UpdateCurrentDataType(DataTypeInfo.For(_manager.GetFor(point.DataType)));
			}
		}

		#endregion Private Methods
	}
}
