/*
 * Code behind of the editor view. The constructor registers handlers on the message bus for the
 * statistics dialog, the about box and the drag image, and updates the drag image on each
 * GiveFeedback. Paste and reordering of worksheets are routed handlers that work on the view model
 * in DataContext. Dialogs open owned by the window and run inside RestoreFocus.Keep.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using Dravevio.LogicController.Gui.Adorners;
using Dravevio.LogicController.Gui.Controls;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.Messaging;
using Dravevio.LogicController.Gui.ViewModel;
using Microsoft.Win32;

namespace Dravevio.LogicController.Gui
{
    /// <summary>
    /// The editor's view; besides the bindings it shows the dialogs the view models ask for (statistics, about), the
    /// image of a toolbox element while it is dragged, pastes at the mouse and moves worksheets by dragging their tabs
    /// </summary>
    public partial class LogicControllerEditor
    {
        private readonly IMessageBus _messageBus;
        /// <summary>
        /// Detects a drag from a worksheet tab. It is started on mouse down with the tab's data
        /// context, which Worksheets_OnDrop reads back as a WorksheetViewModel.
        /// </summary>
        private readonly DragDetect _worksheetDrag;
        /// <summary>
        /// The adorner showing a dragged image; null when none is shown.
        /// </summary>
        private ImageDragAdorner _dragImage;

        public LogicControllerEditor()
        {
            InitializeComponent();
            _worksheetDrag = new DragDetect(this);
            // The bus is taken from ViewModelInjector, not from DataContext, so it is available
            // already in the constructor.
            _messageBus = ViewModelInjector.Current.MessageBus;
            _messageBus.Register<ShowLayoutStatisticDialogMessage>(ShowStatistics);
            _messageBus.Register<ShowAboutDialogMessage>(_ => ShowAbout());
            _messageBus.Register<DragImageMessage>(ShowDragImage);
            // GiveFeedback fires again and again while a drag runs, so the adorner is updated
            // throughout the drag.
            GiveFeedback += (sender, args) =>
                            {
                                if (_dragImage != null)
                                {
                                    _dragImage.Update();
                                }
                            };
        }

        private LogicControllerEditorViewModel Model
        {
            // Null until DataContext is set; a data context of another type makes the cast throw.
            get { return (LogicControllerEditorViewModel)DataContext; }
        }

        private void ShowStatistics(ShowLayoutStatisticDialogMessage message)
        {
            var view = new StatisticsView { DataContext = message.Collector, Owner = Window.GetWindow(this) };
            // An invalid collector only adds a warning line, and the dialog still opens.
            view.WarningMessage.Text = message.Collector.IsValid ? string.Empty : "The layout exceeds what the device holds.";
            RestoreFocus.Keep(this, () => view.ShowDialog());
        }

        private void ShowAbout()
        {
            var name = Assembly.GetExecutingAssembly().GetName();
            // The message box has an empty title; its text is the executing assembly's name and
            // version separated by a space.
            RestoreFocus.Keep(this, () => MessageBox.Show(Window.GetWindow(this), string.Format("{0} {1}", name.Name, name.Version), string.Empty, MessageBoxButton.OK, MessageBoxImage.Information));
        }

        private void ShowDragImage(DragImageMessage message)
        {
            var layer = AdornerLayer.GetAdornerLayer(this);
            // Any earlier adorner is removed first, so at most one drag image shows; a message
            // with a null image only clears it.
            if (_dragImage != null)
            {
                layer.Remove(_dragImage);
                _dragImage = null;
            }

            if (message.Image != null && layer != null)
            {
                _dragImage = new ImageDragAdorner(this, message.Image, ImageLocation.Centered);
                layer.Add(_dragImage);
            }
        }

        private void SaveDownloadImage_OnClick(object sender, RoutedEventArgs e)
        {
            var dialog = new SaveFileDialog();
            // ShowDialog returns a nullable bool, and both null and false count as cancel.
            if (dialog.ShowDialog(Window.GetWindow(this)).GetValueOrDefault())
            {
                _messageBus.Send(new SaveDownloadImageMessage(dialog.FileName));
            }
        }

        /// <summary>
        /// Pastes where the mouse is on the diagram, else at the upper left of the worksheet
        /// </summary>
        private void Paste_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The default position is Raster.Padding in from both edges of the worksheet.
            var position = new Point(Raster.Padding, Raster.Padding);
            var panel = this.FindVisualChild<DiagramPanel>();
            if (panel != null && panel.Canvas != null)
            {
                var mouse = panel.Canvas.PointFromScreen(Behaviors.Mouse.Position);
                // The mouse counts only inside the canvas's rendered size. Example: on an 800×600
                // canvas, a mouse at (-5, 40) falls back to the default position.
                if (new Rect(panel.Canvas.RenderSize).Contains(mouse))
                {
                    position = mouse;
                }
            }

            Model.CurrentWorksheet.Paste.Execute(position);
        }

        private void Paste_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // CanExecute is asked with null, while the executed handler passes a point.
            e.CanExecute = Model != null && Model.CurrentWorksheet != null && Model.CurrentWorksheet.Paste.CanExecute(null);
        }

        private void WorksheetHeader_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _worksheetDrag.Start(((FrameworkElement)sender).DataContext, DragDropEffects.Move);
        }

        private void Worksheets_OnDrop(object sender, DragEventArgs e)
        {
            var source = e.Data.GetData(typeof(WorksheetViewModel)) as WorksheetViewModel;
            // The target is the worksheet view model in the data context of the element hit.
            // Dropping anywhere else, or onto the dragged tab itself, does nothing.
            var target = e.OriginalSource is FrameworkElement ? ((FrameworkElement)e.OriginalSource).DataContext as WorksheetViewModel : null;
            if (source != null && target != null && source != target)
            {
                // The dragged sheet is asked to go to the target's current index. Example: the
                // fourth tab dropped on the second passes index 1.
                Model.MoveWorksheetToPosition(source, Model.WorkSheetItems.IndexOf(target));
            }
        }
    }
}
