using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Phistory {
    /// <summary>
    /// The window's view: joins the thumbnails, the date labels, the tool box and the modal viewer
    /// on one time axis. Time is the time at the left edge in ticks and Scale the ticks per pixel.
    /// </summary>
    class TimeScaleCanvas : Canvas {
        /// <summary>
        /// Height of the date strip: a 20 point label above the 24-pixel ticks.
        /// </summary>
        private const double INDEX_HEIGHT = 60;
        /// <summary>
        /// One wheel notch zooms in or out by this factor.
        /// </summary>
        private const double ZOOM_FACTOR = 1.25;
        /// <summary>
        /// The range IndexCanvas has label steps for: at 0.01 s a pixel its 5-second labels stand
        /// 500 pixels apart, at 14.6 days a pixel its 5-year labels 125 pixels apart.
        /// </summary>
        private const long MIN_SCALE = 100000L;
        private const long MAX_SCALE = 12614400000000L;

        public long Time { get; private set; }
        public long Scale { get; private set; }

        protected PictureCanvas PictureCanvas;
        protected IndexCanvas IndexCanvas;
        protected ToolBox ToolBox;
        protected ModalShadeCanvas ModalShadeCanvas;
        protected bool IsDragging;
        protected Point MouseDownPoint;
        protected long MouseDownTime;

        public TimeScaleCanvas(PictureManager manager, long time, long scale) {
            Time = time;
            Scale = scale;
            Background = new SolidColorBrush(Util.GetBackgroundColor());

            ModalShadeCanvas = new ModalShadeCanvas();
            ModalShadeCanvas.Visibility = Visibility.Hidden;
            PictureCanvas = new PictureCanvas(manager, ModalShadeCanvas);
            PictureCanvas.TimeScaleUpdateRequested += new PictureCanvas.TimeScaleUpdateRequestEventHandler(OnTimeScaleUpdateRequested);
            IndexCanvas = new IndexCanvas();
            ToolBox = new ToolBox();

            Children.Add(PictureCanvas);
            Children.Add(IndexCanvas);
            Children.Add(ToolBox);
            Children.Add(PictureCanvas.BusyLabel);
            Children.Add(ModalShadeCanvas);
            Canvas.SetRight(ToolBox, 0);

            // Dragging a thumbnail moves it up or down while the view's own drag scrolls the time.
            MouseMove += new MouseEventHandler(PictureCanvas.OnMouseMove);
            MouseUp += new MouseButtonEventHandler(PictureCanvas.OnMouseUp);
            MouseLeave += new MouseEventHandler(PictureCanvas.OnMouseLeave);

            // Subscribed after the child canvases, so they have dropped their elements before this
            // renders them again.
            CultureResources.ResourceProvider.DataChanged += new EventHandler(OnResourceProviderDataChanged);
            Util.AuthorityProvider.UserActivated += new EventHandler(OnUserActivated);

            manager.SynchronizeStatusNotified += new PictureManager.SynchronizeStatusEventHandler(OnSynchronizeStatusNotified);
            manager.SynchronizeCompleted += new EventHandler(OnSynchronizeCompleted);
            // A loaded index picks up what changed in its folder since the last run.
            if (manager.DirPath != null) {
                Thread thread = new Thread(new ThreadStart(manager.Synchronize));
                thread.Start();
            }
        }

        public void Render() {
            PictureCanvas.Render(Time, Scale);
            IndexCanvas.Render(Time, Scale);
            ToolBox.timeLabel.Content = new DateTime(Time + (long)(ActualWidth / 2 * Scale)).ToString(Util.GetYearMonthDateString());
        }

        protected bool IsModalViewerOpen {
            get { return ModalShadeCanvas.Visibility == Visibility.Visible; }
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo) {
            base.OnRenderSizeChanged(sizeInfo);
            double width = sizeInfo.NewSize.Width;
            double height = sizeInfo.NewSize.Height;

            PictureCanvas.Width = width;
            PictureCanvas.Height = Math.Max(0, height - INDEX_HEIGHT);
            IndexCanvas.Width = width;
            IndexCanvas.Height = INDEX_HEIGHT;
            Canvas.SetTop(IndexCanvas, Math.Max(0, height - INDEX_HEIGHT));
            ModalShadeCanvas.Width = width;
            ModalShadeCanvas.Height = height;

            // The children take their new size in the next layout pass, and rendering reads it.
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(Render));
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
            base.OnMouseLeftButtonDown(e);
            if (IsModalViewerOpen) {
                return;
            }
            IsDragging = true;
            MouseDownPoint = e.GetPosition(this);
            MouseDownTime = Time;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e) {
            base.OnMouseLeftButtonUp(e);
            IsDragging = false;
        }

        protected override void OnMouseLeave(MouseEventArgs e) {
            base.OnMouseLeave(e);
            IsDragging = false;
        }

        protected override void OnMouseMove(MouseEventArgs e) {
            base.OnMouseMove(e);
            if (IsDragging && e.LeftButton == MouseButtonState.Pressed && !IsModalViewerOpen) {
                // The time under the pointer stays under it.
                Time = MouseDownTime - (long)((e.GetPosition(this).X - MouseDownPoint.X) * Scale);
                Render();
            }
        }

        /// <summary>
        /// Zooms around the picture shown nearest to the pointer, or the pointer itself when none
        /// is shown; that time keeps its place on the screen.
        /// </summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e) {
            base.OnMouseWheel(e);
            if (IsModalViewerOpen) {
                return;
            }
            long keyTime = Time + (long)(e.GetPosition(this).X * Scale);
            try {
                keyTime = PictureCanvas.GetNearestImageTime(keyTime);
            } catch (PointUndefinableException) {
            }
            double keyX = (double)(keyTime - Time) / Scale;

            double newScale = (e.Delta > 0) ? Scale / ZOOM_FACTOR : Scale * ZOOM_FACTOR;
            Scale = (long)Math.Min(MAX_SCALE, Math.Max(MIN_SCALE, newScale));
            Time = keyTime - (long)(keyX * Scale);
            Render();
        }

        private void OnTimeScaleUpdateRequested(object sender, TimeScaleUpdateRequestArgs e) {
            Time += e.TimeDelta;
            Scale += e.ScaleDelta;
            Render();
        }

        private void OnSynchronizeStatusNotified(object sender, SynchronizeStatusEventArgs e) {
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(
                () => {
                    if (e.IsBuildingClusters) {
                        PictureCanvas.BusyLabel.Content = Properties.Resources.GeneratingIndex;
                    } else {
                        PictureCanvas.BusyLabel.Content = Properties.Resources.Synchronizing + e.CompletedFileCount + Properties.Resources.FilesCompleted;
                    }
                    PictureCanvas.BusyLabel.Visibility = Visibility.Visible;
                }));
        }

        private void OnSynchronizeCompleted(object sender, EventArgs e) {
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(
                () => {
                    PictureCanvas.BusyLabel.Content = "";
                    PictureCanvas.BusyLabel.Visibility = Visibility.Hidden;
                    Render();
                }));
        }

        private void OnResourceProviderDataChanged(object sender, EventArgs e) {
            Background = new SolidColorBrush(Util.GetBackgroundColor());
            Render();
        }

        /// <summary>
        /// The viewer's buttons and the thumbnails' menus take the licence when they are built, so
        /// both are built again.
        /// </summary>
        private void OnUserActivated(object sender, EventArgs e) {
            ModalShadeCanvas newShadeCanvas = new ModalShadeCanvas();
            newShadeCanvas.Visibility = Visibility.Hidden;
            newShadeCanvas.Width = ActualWidth;
            newShadeCanvas.Height = ActualHeight;
            Panel.SetZIndex(newShadeCanvas, Panel.GetZIndex(ModalShadeCanvas));
            Children.Remove(ModalShadeCanvas);
            Children.Add(newShadeCanvas);
            ModalShadeCanvas = newShadeCanvas;
            PictureCanvas.ModalShadecanvas = newShadeCanvas;

            // PictureCanvas drops its thumbnails on DataChanged, and OnResourceProviderDataChanged
            // renders.
            CultureResources.ResourceProvider.Refresh();
        }
    }
}
