/*
 * Copies the stream produced by the saver factory into target and disposes both; a null target
 * skips the factory entirely.
 */
namespace Dravevio.LogicController.Gui.Persistence
{
	using System;
	using System.IO;

	using Dravevio.LogicController.Extensions;
	using Dravevio.LogicController.Gui.Elements;

	public static class Saver
	{
		public static void Save(Layout layout, Stream target, Func<ISaver> saver)
		{
			if (target != null)
			{
				using (var stream = saver().Save(layout))
				using (target)
					stream.CopyTo(target);
			}
		}
	}
}
