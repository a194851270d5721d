/*
 * Prints or previews the editor's worksheets as a WPF FixedDocument. DoPrintJob shows the print
 * dialog, picks worksheets from its page range, and hosts each in a hidden window so its
 * DiagramPanel is laid out off screen. AppendWorksheet then cuts the zoomed used area of that
 * panel into page-sized tiles, each drawn by a VisualBrush over the live panel. The finished
 * document goes to a callback that either shows it in a viewer or prints it, and only afterwards
 * are the hidden windows closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Dravevio.LogicController.Gui.Controls;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.ViewModel;

namespace Dravevio.LogicController.Gui
{
    public class Printer : IPrinter
    {
        private void AppendWorksheet ( FixedDocument fixedDoc, DiagramPanel worksheetPanel, PrintCapabilities capabilities, Size pageSize )
        {
            // Zoom is a percentage, so 150 gives a factor of 1.5 and the used bounds are scaled to
            // the panel's rendered size.
            var factor = ( (WorksheetViewModel) worksheetPanel.DataContext ).EditorSettings.CurrentZoom / 100.0;
            var worksheetViewModel = (WorksheetViewModel) worksheetPanel.DataContext;
            var usedBounds = worksheetViewModel.UsedBounds.Scale ( factor );
            // Inflate adds one Raster.Size on every side, so the tiled area reaches one raster
            // step beyond the used bounds.
            usedBounds.Inflate ( new Size ( Raster.Size, Raster.Size ) );

            var printableArea = new Size ( capabilities.PageImageableArea.ExtentWidth, capabilities.PageImageableArea.ExtentHeight );

            // Tiles step by the imageable extent and start no lower than 0; a used width of 2000
            // with an imageable width of 700 gives columns at 0, 700 and 1400, so three pages per
            // row.
            for ( var y = Math.Max ( usedBounds.Top, 0 ); y < usedBounds.Bottom; y += printableArea.Height )
            {
                for ( var x = Math.Max ( usedBounds.Left, 0 ); x < usedBounds.Right; x += printableArea.Width )
                {
                    // With an absolute Viewbox, no stretching and top-left alignment, this brush
                    // shows exactly this rectangle of the panel at its rendered size.
                    var d = new VisualBrush ( worksheetPanel ).Clone();
                    d.Stretch = Stretch.None;
                    d.AlignmentX = AlignmentX.Left;
                    d.AlignmentY = AlignmentY.Top;
                    d.ViewboxUnits = BrushMappingMode.Absolute;
                    d.TileMode = TileMode.None;
                    d.Viewbox = new Rect ( x, y, printableArea.Width, printableArea.Height );

                    var page = AddPage ( fixedDoc, pageSize );
                    var canvas = new Canvas { Width = printableArea.Width, Height = printableArea.Height, Background = d };
                    // The canvas is placed at the imageable origin so the tile lands inside the
                    // printer's printable area.
                    FixedPage.SetLeft ( canvas, capabilities.PageImageableArea.OriginWidth );
                    FixedPage.SetTop ( canvas, capabilities.PageImageableArea.OriginHeight );

                    page.Children.Add ( canvas );
                }
            }
        }

        /// <summary>
        /// This size becomes the size of every FixedPage, while tiles use the capabilities'
        /// imageable extent.
        /// </summary>
        private static Size GetPrintablePageSize ( PrintDialog printDialog )
        {
            return new Size ( printDialog.PrintableAreaWidth, printDialog.PrintableAreaHeight );
        }
        
        private static FixedPage AddPage ( FixedDocument fixedDoc, Size pageSize )
        {
            var pageContent = new PageContent ();
            var page = new FixedPage ();
            ((System.Windows.Markup.IAddChild)pageContent).AddChild ( page );
            fixedDoc.Pages.Add ( pageContent );

            page.Width = pageSize.Width;
            page.Height = pageSize.Height;
            return page;
        }

        private void DoPrintJob ( LogicControllerEditorViewModel modelToPrint, bool onlyCurrentWorksheet, Action<PrintDialog, FixedDocument, string> printer )
        {
            var printDialog = new PrintDialog();
            // The page range box is offered only when all worksheets may be printed; its numbers
            // then select worksheets, not printed pages.
            printDialog.UserPageRangeEnabled = !onlyCurrentWorksheet;

            var dialogResult = printDialog.ShowDialog();
            // ShowDialog returns a nullable bool; cancelling or closing the dialog ends the job
            // with no output.
            if ( dialogResult == true )
            {
                var capabilities = printDialog.PrintQueue.GetPrintCapabilities ( printDialog.PrintTicket );
                var pageSize = GetPrintablePageSize ( printDialog );

                var document = new FixedDocument();
                var fakers = new List<Window> ();

                BuildDocumentFromSettings ( printDialog, modelToPrint, onlyCurrentWorksheet ).ForEach ( model =>
                {
                    // This zero-size, hidden, minimized window only hosts a WorkplaceControl with
                    // the printing styles applied.
                    var faker = new Window
                    {
                        Width = 0,
                        Height = 0,
                        WindowStyle = WindowStyle.None,
                        ShowInTaskbar = false,
                        ShowActivated = false,
                        WindowState = WindowState.Minimized,
                        Visibility = Visibility.Hidden
                    };
                    fakers.Add ( faker );

                    faker.Resources.MergedDictionaries.Add ( new ResourceDictionary { Source = new Uri ( @"/Dravevio.LogicController.Gui;component/Resources/PrintingStyles.xaml", UriKind.Relative ) } );

                    var parent = new WorkplaceControl ();
                    var vm = modelToPrint.CreatePrintingClone ( new List<WorksheetViewModel> {model} );
                    faker.Content = parent;
                    parent.DataContext = vm;
                    // Showing and hiding the window builds and lays out the control, which the
                    // VisualBrush needs before it can draw the panel.
                    faker.Show ();
                    faker.Hide ();

                    AppendWorksheet ( document, parent.DiagramPanel, capabilities, pageSize );
                });

                    // The brushes draw from the live panels, so the windows stay open until the
                    // callback returns; Preview's ShowDialog blocks until its viewer closes.
                    printer ( printDialog, document, modelToPrint.Layout.Description );

                    fakers.ForEach ( faker =>
                    {
                        (faker.Content as WorkplaceControl).DiagramPanel.Unregister ();
                        faker.Close();
                    } );
            }
        }

        private List<WorksheetViewModel> BuildDocumentFromSettings ( PrintDialog printDialog, LogicControllerEditorViewModel modelToPrint, bool onlyCurrentWorksheet )
        {
            if ( onlyCurrentWorksheet )
            {
                return new List<WorksheetViewModel> { modelToPrint.CurrentWorksheet };
            }
            switch ( printDialog.PageRangeSelection )
            {
                case PageRangeSelection.AllPages:
                    return modelToPrint.WorkSheetItems.ToList();

                case PageRangeSelection.UserPages:
                    // Page numbers are 1-based worksheet positions: From 2 and To 4 skip one and
                    // take three, giving worksheets 2 to 4; a range past the end yields fewer.
                    return modelToPrint.WorkSheetItems.Skip(printDialog.PageRange.PageFrom - 1).Take((printDialog.PageRange.PageTo - printDialog.PageRange.PageFrom) + 1).ToList();

                // Any other selection, such as current page or selected pages, throws.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public void Preview ( LogicControllerEditorViewModel modelToPrint, bool onlyCurrentWorksheet )
        {
            DoPrintJob ( modelToPrint, onlyCurrentWorksheet, (_, document, title) =>
            {
                var window = new Window ();
                window.Title = title;
                var viewer = new DocumentViewer ();
                viewer.Document = document;
                window.Content = viewer;
                window.ShowDialog ();
            } );
        }

        public void Print ( LogicControllerEditorViewModel modelToPrint, bool onlyCurrentWorksheet )
        {
            DoPrintJob ( modelToPrint, onlyCurrentWorksheet, ( dialog, document, title ) =>
            {
                dialog.PrintDocument ( document.DocumentPaginator, title );
            } );
        }
    }
}
