/*
 * Prints or previews the given editor view model; the flag limits it to the current worksheet.
 */
namespace Dravevio.LogicController.Gui.ViewModel
{
    public interface IPrinter
    {
        void Print(LogicControllerEditorViewModel modelToPrint, bool onlyCurrentWorksheet);

        void Preview(LogicControllerEditorViewModel modelToPrint, bool onlyCurrentWorksheet);
    }
}
