namespace Dravevio.LogicController.Gui.Elements
{
	using System.Linq;

	using Dravevio.LogicController.Extensions;

	/// <summary>
	/// Aligns the current datatypes of a logic element's in points with one another.
	/// </summary>
	public class InPointDatatypeMapper
	{
		#region Private Fields

		private readonly DatapointTypeManager _manager;
		private readonly IVisualInPoint[] _ins;

		private bool _updating;

		#endregion Private Fields

		#region Public Constructors

		public InPointDatatypeMapper(DatapointTypeManager manager, params IVisualInPoint[] ins)
		{
			_manager = manager;
			_ins = ins;
		}

		#endregion Public Constructors

		#region Private Methods

		/// <summary>
		/// A call made while an update is running is skipped instead of recursing; the flag is
		/// always cleared, even when the action throws.
		/// </summary>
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

		#endregion Private Methods

		#region Public Methods

		/// <summary>Updates all ins of the logic element. In-points of unknown type are updated to the type of another in-point. First, type subtypes (e.g. percent DPT 5.xxx) are preferred. If none is specified, the first in-point's known type is used.</summary>
		/// <remarks>Default to the points own datatype if no inPoint is connected to another elements out-point.</remarks>
		public void UpdateIns()
		{
			Guard(
				( ) =>
				{
					if (_ins.All(inPoint => !inPoint.IsLinked))
					{
						// When nothing is linked, each in point goes back to its own declared
						// type.
						_ins.Foreach(p => p.UpdateCurrentDataType(DataTypeInfo.For(_manager.GetFor(p.DataType))));
					}
					else
					{
						var inTypes = _ins.Select(p => _manager.GetCurrentFor(p.Runtime)).ToList();
						var info = inTypes.FirstOrDefault(ti => ti.IsSubtyped) ?? inTypes.FirstOrDefault(ti => ti.Type.AsDataType() != Datatype.Any);

						if (info != null)
						{
							// Only points still at Any take the chosen type; points that already
							// have a type keep it.
							_ins.Where(p => p.CurrentDataType == Datatype.Any).Foreach(p => p.UpdateCurrentDataType(info.Type));
						}
					}
				});
		}

		#endregion Public Methods
	}
}
