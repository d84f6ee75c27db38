/*
 * Shows one picture over a half-transparent shade, with a centered row of nine buttons along the
 * bottom. Assigning Image adds the picture as a child, sizes it from its large thumbnail to fit
 * within 90% of the canvas, centers it and wires the drag handlers, which then move it by the
 * cursor's offset. The navigation buttons raise events with the shown picture as sender, while the
 * star, folder and rotate buttons act on the picture directly, and rotating rebuilds Image. When
 * the user is not activated, six of the buttons show a placeholder icon and open the license info
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Windows.Threading;

namespace Phistory
{
    /// <summary>
    /// Canvas placement lets the picture sit at any Left/Top, so the drag and resize code can move
    /// it freely while the button grid stays pinned to the bottom.
    /// </summary>
    class ModalShadeCanvas : Canvas
    {
        #region fields
        /// <summary>
        /// The picture currently shown, or null; it is also a child of this canvas, and only the
        /// Image setter changes it.
        /// </summary>
        private PhImage _image;
        #endregion
        #region methods
        /// <summary>
        /// Builds the shade and all buttons up front. Activation is checked once per button here,
        /// so each button's icon and click target are fixed for the life of the canvas.
        /// </summary>
        public ModalShadeCanvas() : base()
        {
            //  set back color
            Color foregroundColor = Util.GetForegroundColor();

            // Alpha 0x7f is 127 of 255, so the shade is about half opaque, tinted with the
            // foreground color rather than a fixed black.
            Background = new SolidColorBrush(Color.FromArgb(
                0x7f,
                foregroundColor.R,
                foregroundColor.G,
                foregroundColor.B));

            // The canvas itself takes keyboard focus while every button is made non-focusable, so
            // clicking a button does not pull focus away from the canvas; the null style hides the
            // dashed focus rectangle.
            Focusable = true;

            FocusVisualStyle = null;

            CultureResources.ResourceProvider.DataChanged += new EventHandler(this.OnResourceProviderDataChanged);

            //  button grid
            buttonGrid = new Grid();
            Children.Add(buttonGrid);
            // Z-index 1000 against the picture's 0 keeps the buttons drawn above the picture even
            // when it is dragged over them.
            Panel.SetZIndex(buttonGrid, 1000);
            SetBottom(buttonGrid, 5);
            // One column per button, nine in all; the Grid.SetColumn calls below put each button
            // in index 0 to 8, left to right.
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition());
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition());
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition());
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition());
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition());
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition());
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition());
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition());
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition());
            buttonGrid.RowDefinitions.Add(new RowDefinition());

            StarButton = new ImageButton();
            StarButton.Focusable = false;
            StarButton.Width = 35;
            StarButton.Height = 35;
            StarButton.Margin = new Thickness(3);
            // The activated star button gets no Source here; its icon is first set by the Image
            // setter, which picks the add or remove star icon.
            if (Util.AuthorityProvider.IsActivatedUser())
            {
                StarButton.Click += new RoutedEventHandler(OnStarClick);
                StarButton.ToolTip = Properties.Resources.TipStar;
            }
            else
            {
                StarButton.Source = new BitmapImage(new Uri("/images/unknown.png", UriKind.Relative));
                // For users who are not activated, the click opens the license info in place of
                // the feature, and the tooltip is prefixed with the premium text.
                StarButton.Click += new RoutedEventHandler(Window1.OpenPremiumLicenseInfo);
                StarButton.ToolTip = Properties.Resources.PremiumFunction + Properties.Resources.TipStar;
            }
            Grid.SetColumn(StarButton, 0);
            Grid.SetRow(StarButton, 0);
            buttonGrid.Children.Add(StarButton);

            DisplayedPrevButton = new ImageButton();
            DisplayedPrevButton.Focusable = false;
            DisplayedPrevButton.Width = 35;
            DisplayedPrevButton.Height = 35;
            DisplayedPrevButton.Margin = new Thickness(3);
            if (Util.AuthorityProvider.IsActivatedUser())
            {
                DisplayedPrevButton.Source = new BitmapImage(new Uri("/images/prev2.png", UriKind.Relative));
                DisplayedPrevButton.Click += new RoutedEventHandler(OnDisplayedPrevClick);
                DisplayedPrevButton.ToolTip = Properties.Resources.TipDispPrev;
            }
            else
            {
                DisplayedPrevButton.Source = new BitmapImage(new Uri("/images/unknown.png", UriKind.Relative));
                DisplayedPrevButton.Click += new RoutedEventHandler(Window1.OpenPremiumLicenseInfo);
                DisplayedPrevButton.ToolTip = Properties.Resources.PremiumFunction + Properties.Resources.TipDispPrev;
            }
            Grid.SetColumn(DisplayedPrevButton, 1);
            Grid.SetRow(DisplayedPrevButton, 0);
            buttonGrid.Children.Add(DisplayedPrevButton);

            PrevButton = new ImageButton();
            PrevButton.Focusable = false;
            PrevButton.Width = 35;
            PrevButton.Height = 35;
            PrevButton.Margin = new Thickness(3);
            if (Util.AuthorityProvider.IsActivatedUser())
            {
                PrevButton.Source = new BitmapImage(new Uri("/images/prev.png", UriKind.Relative));
                PrevButton.Click += new RoutedEventHandler(OnPrevClick);
                PrevButton.ToolTip = Properties.Resources.TipPrev;
            }
            else
            {
                PrevButton.Source = new BitmapImage(new Uri("/images/unknown.png", UriKind.Relative));
                PrevButton.Click += new RoutedEventHandler(Window1.OpenPremiumLicenseInfo);
                PrevButton.ToolTip = Properties.Resources.PremiumFunction + Properties.Resources.TipPrev;
            }
            Grid.SetColumn(PrevButton, 2);
            Grid.SetRow(PrevButton, 0);
            buttonGrid.Children.Add(PrevButton);

            NextButton = new ImageButton();
            NextButton.Focusable = false;
            NextButton.Width = 35;
            NextButton.Height = 35;
            NextButton.Margin = new Thickness(3);
            if (Util.AuthorityProvider.IsActivatedUser())
            {
                NextButton.Source = new BitmapImage(new Uri("/images/next.png", UriKind.Relative));
                NextButton.Click += new RoutedEventHandler(OnNextClick);
                NextButton.ToolTip = Properties.Resources.TipNext;
            }
            else
            {
                NextButton.Source = new BitmapImage(new Uri("/images/unknown.png", UriKind.Relative));
                NextButton.Click += new RoutedEventHandler(Window1.OpenPremiumLicenseInfo);
                NextButton.ToolTip = Properties.Resources.PremiumFunction + Properties.Resources.TipNext;
            }
            Grid.SetColumn(NextButton, 3);
            Grid.SetRow(NextButton, 0);
            buttonGrid.Children.Add(NextButton);

            DisplayedNextButton = new ImageButton();
            DisplayedNextButton.Focusable = false;
            DisplayedNextButton.Width = 35;
            DisplayedNextButton.Height = 35;
            DisplayedNextButton.Margin = new Thickness(3);
            if (Util.AuthorityProvider.IsActivatedUser())
            {
                DisplayedNextButton.Source = new BitmapImage(new Uri("/images/next2.png", UriKind.Relative));
                DisplayedNextButton.Click += new RoutedEventHandler(OnDisplayedNextClick);
                DisplayedNextButton.ToolTip = Properties.Resources.TipDispNext;
            }
            else
            {
                DisplayedNextButton.Source = new BitmapImage(new Uri("/images/unknown.png", UriKind.Relative));
                DisplayedNextButton.Click += new RoutedEventHandler(Window1.OpenPremiumLicenseInfo);
                DisplayedNextButton.ToolTip = Properties.Resources.PremiumFunction + Properties.Resources.TipDispNext;
            }
            Grid.SetColumn(DisplayedNextButton, 4);
            Grid.SetRow(DisplayedNextButton, 0);
            buttonGrid.Children.Add(DisplayedNextButton);

            OpenFolderButton = new ImageButton();
            OpenFolderButton.Focusable = false;
            OpenFolderButton.Width = 35;
            OpenFolderButton.Height = 35;
            OpenFolderButton.Margin = new Thickness(3);
            if (Util.AuthorityProvider.IsActivatedUser())
            {
                OpenFolderButton.Source = new BitmapImage(new Uri("/images/folder.png", UriKind.Relative));
                OpenFolderButton.Click += new RoutedEventHandler(OnOpenFolderClick);
                OpenFolderButton.ToolTip = Properties.Resources.TipOpenFolder;
            }
            else
            {
                OpenFolderButton.Source = new BitmapImage(new Uri("/images/unknown.png", UriKind.Relative));
                OpenFolderButton.Click += new RoutedEventHandler(Window1.OpenPremiumLicenseInfo);
                OpenFolderButton.ToolTip = Properties.Resources.PremiumFunction + Properties.Resources.TipOpenFolder;
            }
            Grid.SetColumn(OpenFolderButton, 5);
            Grid.SetRow(OpenFolderButton, 0);
            buttonGrid.Children.Add(OpenFolderButton);

            // The rotate and back buttons are not gated on activation, so they always have their
            // real icons and handlers.
            RotateLeftButton = new ImageButton();
            RotateLeftButton.Source = new BitmapImage(new Uri("/images/rotl.png", UriKind.Relative));
            RotateLeftButton.Focusable = false;
            RotateLeftButton.Width = 35;
            RotateLeftButton.Height = 35;
            RotateLeftButton.Margin = new Thickness(3);
            RotateLeftButton.Click += new RoutedEventHandler(OnRotateLeftClick);
            RotateLeftButton.ToolTip = Properties.Resources.TipRotLeft;
            Grid.SetColumn(RotateLeftButton, 6);
            Grid.SetRow(RotateLeftButton, 0);
            buttonGrid.Children.Add(RotateLeftButton);

            RotateRightButton = new ImageButton();
            RotateRightButton.Source = new BitmapImage(new Uri("/images/rotr.png", UriKind.Relative));
            RotateRightButton.Focusable = false;
            RotateRightButton.Width = 35;
            RotateRightButton.Height = 35;
            RotateRightButton.Margin = new Thickness(3);
            RotateRightButton.Click += new RoutedEventHandler(OnRotateRightClick);
            RotateRightButton.ToolTip = Properties.Resources.TipRotRight;
            Grid.SetColumn(RotateRightButton, 7);
            Grid.SetRow(RotateRightButton, 0);
            buttonGrid.Children.Add(RotateRightButton);

            BackButton = new ImageButton();
            BackButton.Source = new BitmapImage(new Uri("/images/back.png", UriKind.Relative));
            BackButton.Focusable = false;
            BackButton.Width = 35;
            BackButton.Height = 35;
            BackButton.Margin = new Thickness(3);
            BackButton.Click += new RoutedEventHandler(OnBackClick);
            BackButton.ToolTip = Properties.Resources.TipBack;
            Grid.SetColumn(BackButton, 8);
            Grid.SetRow(BackButton, 0);
            buttonGrid.Children.Add(BackButton);
        }

        /// <summary>
        /// Reapplies every tooltip from the current resource strings, for example after the
        /// language changes, re-checking activation for each gated button. It does not change icons
        /// or click handlers, so those keep what the constructor chose.
        /// </summary>
        public void SetProperties()
        {
            if (Util.AuthorityProvider.IsActivatedUser())
            {
                StarButton.ToolTip = Properties.Resources.TipStar;
            }
            else
            {
                StarButton.ToolTip = Properties.Resources.PremiumFunction + Properties.Resources.TipStar;
            }

            if (Util.AuthorityProvider.IsActivatedUser())
            {
                DisplayedPrevButton.ToolTip = Properties.Resources.TipDispPrev;
            }
            else
            {
                DisplayedPrevButton.ToolTip = Properties.Resources.PremiumFunction + Properties.Resources.TipDispPrev;
            }

            if (Util.AuthorityProvider.IsActivatedUser())
            {
                PrevButton.ToolTip = Properties.Resources.TipPrev;
            }
            else
            {
                PrevButton.ToolTip = Properties.Resources.PremiumFunction + Properties.Resources.TipPrev;
            }

            if (Util.AuthorityProvider.IsActivatedUser())
            {
                NextButton.ToolTip = Properties.Resources.TipNext;
            }
            else
            {
                NextButton.ToolTip = Properties.Resources.PremiumFunction + Properties.Resources.TipNext;
            }

            if (Util.AuthorityProvider.IsActivatedUser())
            {
                DisplayedNextButton.ToolTip = Properties.Resources.TipDispNext;
            }
            else
            {
                DisplayedNextButton.ToolTip = Properties.Resources.PremiumFunction + Properties.Resources.TipDispNext;
            }

            if (Util.AuthorityProvider.IsActivatedUser())
            {
                OpenFolderButton.ToolTip = Properties.Resources.TipOpenFolder;
            }
            else
            {
                OpenFolderButton.ToolTip = Properties.Resources.PremiumFunction + Properties.Resources.TipOpenFolder;
            }

            RotateLeftButton.ToolTip = Properties.Resources.TipRotLeft;
            RotateRightButton.ToolTip = Properties.Resources.TipRotRight;
            BackButton.ToolTip = Properties.Resources.TipBack;
        }

        /// <summary>
        /// Recenters the button grid on every arrange. With nine buttons of 35 plus a 3 margin on
        /// each side, the grid is about 9 × 41 = 369 wide, so on a 1000-wide canvas the left edge
        /// becomes (1000 − 369) / 2 = 315.5.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            // The base arrange runs first so the grid's ActualWidth reflects this pass before it
            // is used to center the grid.
            base.ArrangeOverride(arrangeSize);
            SetBottom(buttonGrid, 5);
            SetLeft(buttonGrid, (arrangeSize.Width - buttonGrid.ActualWidth) / 2);

            return arrangeSize;
        }

        /// <summary>
        /// Recomputes the shade exactly as the constructor does, so a change in the resource data
        /// that alters the foreground color is reflected without recreating the canvas.
        /// </summary>
        void OnResourceProviderDataChanged(Object sender, EventArgs args)
        {
            //  set back color
            Color foregroundColor = Util.GetForegroundColor();

            Background = new SolidColorBrush(Color.FromArgb(
                0x7f,
                foregroundColor.R,
                foregroundColor.G,
                foregroundColor.B)); 
        }

        /// <summary>
        /// Keeps the picture at the same relative place and size when the canvas resizes. Going
        /// from 800x600 to 1000x600 gives ratios of 1.25 and 1, so a picture at Left 100 and 400
        /// wide moves to Left 125 and becomes 500 wide, with the height unchanged.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        { 
            base.OnRenderSizeChanged(sizeInfo);
            if (null != _image)
            {
                double ratioWidth;
                double ratioHeight;
                ratioWidth = sizeInfo.NewSize.Width / sizeInfo.PreviousSize.Width;
                ratioHeight = sizeInfo.NewSize.Height / sizeInfo.PreviousSize.Height;

                SetTop(_image, GetTop(_image) * ratioHeight);
                SetLeft(_image, GetLeft(_image) * ratioWidth);
                _image.Width = _image.Width * ratioWidth;
                _image.Height = _image.Height * ratioHeight;
            }
        }

        #endregion
        #region controls
        /// <summary>
        /// Its icon toggles between adding and removing a star, so it is kept as a field for
        /// OnStarClick and the Image setter to update.
        /// </summary>
        private ImageButton StarButton;
        #endregion
        #region event handlers
        public event EventHandler DisplayedNextPictureRequested;

        /// <summary>
        /// The icon shows what a click will do next. If the picture is starred now, FlipStar below
        /// unstars it, so the add-star icon is shown; this matches the setter, which shows
        /// remove-star for a starred picture.
        /// </summary>
        private void OnStarClick(object sender, RoutedEventArgs args)
        {
            if (Image.SourcePicture.IsStared)
            {
                StarButton.Source = new BitmapImage(new Uri("/images/addstar.png", UriKind.Relative));
            }
            else
            {
                StarButton.Source = new BitmapImage(new Uri("/images/removestar.png", UriKind.Relative));
            }
            Image.SourcePicture.FlipStar();
        }

        public event EventHandler DisplayedPrevPictureRequested;

        public event EventHandler NextPictureRequested;

        public event EventHandler PrevPictureRequested;

        /// <summary>
        /// Drag state: the picture's Left/Top and the cursor position captured at mouse-down, plus
        /// a flag that mouse-up or leaving the picture clears.
        /// </summary>
        private Point MouseDownPicturePoint;
        private Point MouseDownCursorPoint;
        private bool IsPictureMoving;

        public PhImage Image
        {
            get { return _image; }
            // Setting a new value first detaches the handlers from the old picture and removes it
            // from the canvas, so the old element stops reacting to drags. Assigning null leaves
            // the canvas empty.
            set
            {
                if (null != _image)
                {
                    _image.MouseLeftButtonDown -= new MouseButtonEventHandler(OnPictureMouseLeftDown);
                    _image.MouseMove -= new MouseEventHandler(OnPictureMouseMove);
                    _image.MouseLeave -= new MouseEventHandler(OnPictureMouseLeave);
                    _image.MouseLeftButtonUp -= new MouseButtonEventHandler(OnPictureMouseLeftUp);
                    Children.Remove(_image);
                }

                _image = value;

                System.Drawing.Size size;

                if (null != _image)
                {
                    Children.Add(_image);
                    // Z-index 0 keeps the picture below the button grid at 1000.
                    SetZIndex(_image, 0);
                    _image.MouseLeftButtonDown += new MouseButtonEventHandler(OnPictureMouseLeftDown);
                    _image.MouseMove += new MouseEventHandler(OnPictureMouseMove);
                    _image.MouseLeave += new MouseEventHandler(OnPictureMouseLeave);
                    _image.MouseLeftButtonUp += new MouseButtonEventHandler(OnPictureMouseLeftUp);

                    // The starting size comes from the large thumbnail, and the checks below then
                    // shrink it. Nothing enlarges it, so a thumbnail smaller than 90% of the
                    // canvas keeps its own size.
                    size = _image.SourcePicture.GetThumbnailSize(ThumbnailSize.THUMB_SIZE_L);
                    _image.Width = size.Width;
                    _image.Height = size.Height;

                    // Fits the picture into 90% of the panel. The height check scales the size the
                    // width check left, so when both apply the result fits both; e.g. 2000x1000 in
                    // 1000x500 gives 0.9*1000/2000 = 0.45, so 900x450, which already fits the height.
                    if (size.Width > ActualWidth * 0.9)
                    {
                        double ratio = ActualWidth * 0.9 / size.Width;
                        _image.Width = size.Width * ratio;
                        _image.Height = size.Height * ratio;
                    }

                    if (_image.Height > ActualHeight * 0.9)
                    {
                        double ratio = ActualHeight * 0.9 / _image.Height;
                        _image.Width = _image.Width * ratio;
                        _image.Height = _image.Height * ratio; 
                    }

                    // Centers the picture. In a 1000x500 canvas a 900x450 picture gets Top (500 −
                    // 450) / 2 = 25 and Left (1000 − 900) / 2 = 50.
                    SetTop(_image, (ActualHeight - _image.Height) / 2);
                    SetLeft(_image, (ActualWidth - _image.Width) / 2);

                    // The star icon is refreshed for each new picture, so it reflects that
                    // picture's starred state rather than the previous one.
                    if (Util.AuthorityProvider.IsActivatedUser())
                    {
                        if (_image.SourcePicture.IsStared)
                        {
                            StarButton.Source = new BitmapImage(new Uri("/images/removestar.png", UriKind.Relative));
                        }
                        else
                        {
                            StarButton.Source = new BitmapImage(new Uri("/images/addstar.png", UriKind.Relative));
                        }
                    }
                    else
                    {
                        StarButton.Source = new BitmapImage(new Uri("/images/unknown.png", UriKind.Relative));
                    }
                }
            }
        }

        /// <summary>
        /// The shown picture is passed as the sender rather than this canvas, so subscribers
        /// receive the picture to navigate from.
        /// </summary>
        private void OnDisplayedNextClick(object sender, RoutedEventArgs args)
        {
            DisplayedNextPictureRequested(Image.SourcePicture, new EventArgs());
        }

        private void OnDisplayedPrevClick(object sender, RoutedEventArgs args)
        {
            DisplayedPrevPictureRequested(Image.SourcePicture, new EventArgs());
        }

        private void OnNextClick(object sender, RoutedEventArgs args)
        {
            NextPictureRequested(Image.SourcePicture, new EventArgs());
        }

        private void OnPrevClick(object sender, RoutedEventArgs args)
        {
            PrevPictureRequested(Image.SourcePicture, new EventArgs());
        }

        private void OnOpenFolderClick(object sender, RoutedEventArgs args)
        {
            // Acts on the picture directly and raises no event.
            Image.SourcePicture.OpenFolder();
        }

        private void OnRotateLeftClick(object sender, RoutedEventArgs args)
        {
            // After rotating the source, a fresh large image replaces Image. The setter then
            // resizes and recenters it, so any drag offset or size change is lost; the busy
            // callbacks are given Util.DoNothing, so nothing is signalled while the image loads.
            Image.SourcePicture.RotateLeft();
            Image = Image.SourcePicture.GetPhImage(ThumbnailSize.THUMB_SIZE_L,
                new Picture.BusyEnter(Util.DoNothing),
                new Picture.BusyExit(Util.DoNothing));
        }

        private void OnRotateRightClick(object sender, RoutedEventArgs args)
        {
            Image.SourcePicture.RotateRight();

            Image = Image.SourcePicture.GetPhImage(ThumbnailSize.THUMB_SIZE_L,
                new Picture.BusyEnter(Util.DoNothing),
                new Picture.BusyExit(Util.DoNothing));
        }

        /// <summary>
        /// Only hides the canvas; Image stays assigned and its handlers stay attached.
        /// </summary>
        private void OnBackClick(object sender, RoutedEventArgs args)
        {
            Visibility = Visibility.Hidden;
        }

        private void OnPictureMouseLeftDown(object sender, MouseButtonEventArgs args)
        {
            // Both points are taken in this canvas's coordinates, so the move handler can add the
            // cursor's displacement to the picture's original Left/Top.
            MouseDownCursorPoint = args.GetPosition(this);
            MouseDownPicturePoint = new Point(GetLeft(_image), GetTop(_image));
            IsPictureMoving = true;
            // Marking the event handled stops it from bubbling past the picture to this canvas and
            // its ancestors.
            args.Handled = true;
        }

        private void OnPictureMouseLeftUp(object sender, MouseButtonEventArgs args)
        {
            IsPictureMoving = false;
        }

        private void OnPictureMouseLeave(object sender, MouseEventArgs args)
        {
            // Leaving the picture ends the drag, so a move that carries the cursor outside the
            // picture stops moving it until the button is pressed again on the picture.
            IsPictureMoving = false;
        }

        /// <summary>
        /// The new position is the start position plus the cursor's travel. A picture at (100, 50)
        /// grabbed at (300, 200) and moved to (340, 190) goes to (140, 40).
        /// </summary>
        private void OnPictureMouseMove(object sender, MouseEventArgs args)
        {
            // Both conditions are needed: the flag alone could stay set if the button is released
            // elsewhere, and the pressed state alone would move the picture on a press that began
            // off the picture.
            if (MouseButtonState.Pressed == args.LeftButton && IsPictureMoving)
            {
                SetLeft(_image, MouseDownPicturePoint.X + args.GetPosition(this).X - MouseDownCursorPoint.X);
                SetTop(_image, MouseDownPicturePoint.Y + args.GetPosition(this).Y - MouseDownCursorPoint.Y);
            }
            args.Handled = true;
        }
        #endregion
        #region buttons
        /// <summary>
        /// Navigation and folder buttons are swapped for license-info buttons when the user is not
        /// activated; the rotate and back buttons below are not.
        /// </summary>
        private ImageButton DisplayedNextButton;
        private ImageButton DisplayedPrevButton;
        private ImageButton NextButton;
        private ImageButton PrevButton;
        private ImageButton OpenFolderButton;

        private ImageButton RotateLeftButton;
        private ImageButton RotateRightButton;
        private ImageButton BackButton;
        #endregion
        /// <summary>
        /// Holds all nine buttons in one row, so ArrangeOverride can position them together as a
        /// single element.
        /// </summary>
        private Grid buttonGrid;
    }
}
