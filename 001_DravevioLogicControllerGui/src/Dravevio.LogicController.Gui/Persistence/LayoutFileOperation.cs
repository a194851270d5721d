/*
 * Puts the file dialogs around layout persistence: Export asks for a target file and writes the
 * layout through Saver with an XmlSaver, and both imports ask for an existing file and hand its
 * stream to a loader.
 */
namespace Dravevio.LogicController.Gui.Persistence
{
	using System;
	using System.IO;

	using Microsoft.Win32;

	/// <summary>
	/// Exports a layout to a file and imports one from a file the user picks.
	/// </summary>
	public class LayoutFileOperation
	{
		private const string Filter = "Layout (*.xml)|*.xml";

		public void Export(Layout layout)
		{
			var dialog = new SaveFileDialog { Filter = Filter, FileName = layout.Name };
			if (dialog.ShowDialog().GetValueOrDefault())
			{
				Saver.Save(layout, new FileStream(dialog.FileName, FileMode.Create, FileAccess.Write), () => new XmlSaver());
			}
		}

		public Layout Import(ILoader loader)
		{
			return FromFile(loader.Load);
		}

		public Layout ImportInto(ILoader loader, Layout layout)
		{
			return FromFile(stream => loader.LoadInto(stream, layout));
		}

		private static Layout FromFile(Func<Stream, Layout> load)
		{
			var dialog = new OpenFileDialog { Filter = Filter, CheckFileExists = true };
			// A cancelled or closed dialog returns null, and no file is opened.
			if (!dialog.ShowDialog().GetValueOrDefault())
			{
				return null;
			}

			// The stream is closed as soon as load returns, so a loader must finish reading inside
			// that call.
			using (var stream = new FileStream(dialog.FileName, FileMode.Open, FileAccess.Read))
			{
				return load(stream);
			}
		}
	}
}
