/*
 * Draws picture thumbnails on a time axis. Each image's left edge comes from (picture time − Time)
 * / Scale, centred on its width, and its top comes from VerticalPosition times the free height.
 * Render moves the images already shown at once, then queues a DisplayPictureFinder on
 * RenderingThreadPool. That finder's callback hands the found pictures to the UI dispatcher, which
 * reuses, creates or removes PhImages through Up2NowPictureDictionary. The class also drives a
 * ModalShadeCanvas viewer whose next and previous steps raise TimeScaleUpdateRequested with the
 * time jump. Dragging a thumbnail vertically changes its picture's VerticalPosition.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Threading;
using System.Linq;

namespace Phistory {
    class PictureCanvas : Canvas {

        protected PictureManager Manager { get;set; }
        /// <summary>
        /// Last list delivered by the finder. The update pass sorts it by priority, while
        /// navigation re-sorts it in place by time before each binary search.
        /// </summary>
        protected List<Picture> DisplayPictures = new List<Picture>();
        protected List<DisplayBlock> DisplayBlocks = new List<DisplayBlock>();
        /// <summary>
        /// Maps each picture currently on the canvas to its PhImage; the update pass replaces the
        /// whole map with a new one.
        /// </summary>
        protected Dictionary<Picture, PhImage> Up2NowPictureDictionary { get; set; }
        /// <summary>
        /// Three opacity tiers for unstarred pictures in crowded columns; starred images are always
        /// shown at the first tier.
        /// </summary>
        private const double FIRST_CLASS_OPACITY = 1.0;
        private const double SECOND_CLASS_OPACITY = 0.6;
        private const double THIRD_CLASS_OPACITY = 0.3;
        
        protected PhImage MouseDownImage;
        /// <summary>
        /// DateTime ticks of the last left press that began a possible drag, used for double-click
        /// detection.
        /// </summary>
        protected long ImageMouseDownTime;
        public delegate void TimeScaleUpdateRequestEventHandler(object sender, TimeScaleUpdateRequestArgs e);
        public event TimeScaleUpdateRequestEventHandler TimeScaleUpdateRequested;
        /// <summary>
        /// Time is the tick value at the canvas's left edge, and Scale is ticks per pixel, as
        /// Render's end = time + ActualWidth × scale shows.
        /// </summary>
        protected long Time;
        protected long Scale;
        protected ThumbnailSize ThumbSize;
        protected ModalShadeCanvas modalShadeCanvas;
        protected Point MouseDownPoint;
        /// <summary>
        /// VerticalPosition at the moment of the left press; drags are applied relative to it, not
        /// cumulatively.
        /// </summary>
        protected float MouseDownPictureVerticalPosition;
        public Label BusyLabel;

        /// <summary>
        /// Star or angle changes on the manager's pictures trigger a rebuild of that picture's
        /// image. Resource changes drop all images so they are recreated with fresh menu headers.
        /// </summary>
        public PictureCanvas(PictureManager manager, ModalShadeCanvas modalShadeCanvas) {
            Manager = manager;
            Manager.StarChanged += new EventHandler(this.OnPictureGraphicChanged);
            Manager.AngleChanged += new EventHandler(this.OnPictureGraphicChanged);
            Up2NowPictureDictionary = new Dictionary<Picture, PhImage>();

            CultureResources.ResourceProvider.DataChanged += new EventHandler(this.OnResourceProviderDataChanged);

            ThumbSize = ThumbnailSize.THUMB_SIZE_S;

            // Goes through the property setter so the modal handlers get attached; the field is
            // still null here, so nothing is detached first.
            ModalShadecanvas = modalShadeCanvas;
            // A high z-index keeps the modal shade above the thumbnails, whose indices start from
            // the number of displayed pictures.
            Panel.SetZIndex(this.modalShadeCanvas, 10002);
            Background = new SolidColorBrush(Util.GetBackgroundColor());

            BusyLabel = new Label();
            // Half-transparent white (alpha 127). It stays hidden until an image reports busy
            // processing.
            BusyLabel.Background = new SolidColorBrush(Color.FromArgb(127, Colors.White.R, Colors.White.G, Colors.White.B));
            BusyLabel.Content = "";
            BusyLabel.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Detaches every handler from the previous shade before switching. Removing with new
        /// delegate instances works because delegates compare equal on target and method, so no
        /// handler is attached twice.
        /// </summary>
        public ModalShadeCanvas ModalShadecanvas {
            set {
                if (this.modalShadeCanvas != null) {
                    modalShadeCanvas.KeyDown -= new KeyEventHandler(OnModalShadeKeyDown);
                    modalShadeCanvas.MouseDown -= new MouseButtonEventHandler(OnModalShadeMouseDown);
                    modalShadeCanvas.DisplayedNextPictureRequested -= new EventHandler(OnModalDisplayedNextPictureRequested);
                    modalShadeCanvas.DisplayedPrevPictureRequested -= new EventHandler(OnModalDisplayedPrevPictureRequested);
                    modalShadeCanvas.NextPictureRequested -= new EventHandler(OnModalNextPictureRequested);
                    modalShadeCanvas.PrevPictureRequested -= new EventHandler(OnModalPrevPictureRequested);
                }
                this.modalShadeCanvas = value;
                modalShadeCanvas.KeyDown += new KeyEventHandler(OnModalShadeKeyDown);
                modalShadeCanvas.MouseDown += new MouseButtonEventHandler(OnModalShadeMouseDown);
                modalShadeCanvas.DisplayedNextPictureRequested += new EventHandler(OnModalDisplayedNextPictureRequested);
                modalShadeCanvas.DisplayedPrevPictureRequested += new EventHandler(OnModalDisplayedPrevPictureRequested);
                modalShadeCanvas.NextPictureRequested += new EventHandler(OnModalNextPictureRequested);
                modalShadeCanvas.PrevPictureRequested += new EventHandler(OnModalPrevPictureRequested);
            }
        }

        /// <summary>
        /// Removes every image and empties the map without re-rendering. The next update pass then
        /// rebuilds all images, including their localized context menu headers.
        /// </summary>
        private void OnResourceProviderDataChanged(object sender, EventArgs args) {
            foreach (Picture key in Up2NowPictureDictionary.Keys) {
                PhImage img = Up2NowPictureDictionary[key];
                if (Children.Contains(img)) {
                    Children.Remove(img);
                }
            }
            Up2NowPictureDictionary.Clear();
            Background = new SolidColorBrush(Util.GetBackgroundColor());
        }


        /// <summary>
        /// Rounds ThumbSize.Value × 3 × Scale down to a power of two so columns start at multiples
        /// of it. For example, 100 × 3 × 10000 = 3,000,000, whose log2 ≈ 21.5 truncates to 21,
        /// giving 2,097,152.
        /// </summary>
        protected long GetColumnWidth() {
            return (long)Math.Pow(2, (int)Math.Log(ThumbSize.Value * 3 * Scale, 2));
        }

        /// <summary>
        /// Bounds are in ticks. Starred pictures in the range come first. Each column then
        /// contributes at most limitForThisRow pictures from the manager, with unstarred ones given
        /// an opacity tier.
        /// </summary>
        public virtual List<Picture> GetDisplayPictures(long begin, long end) {
            List<Picture> retPictures = new List<Picture>();
            foreach (Picture picture in Manager.GetStaredPictures(begin, end)) {
                retPictures.Add(picture);
            }

            long columnWidth = this.GetColumnWidth();
            // Widens the range to whole columns. With width 2,097,152 and begin = end = 5,000,000,
            // columnTimeBegin = 4,194,304 and columnTimeEnd = 6,291,455, so the loop covers just
            // one column.
            long columnTimeBegin = begin / columnWidth * columnWidth;
            long columnTimeEnd = (end / columnWidth + 1) * columnWidth - 1;
            // Number of thumbnails that fit vertically. For height 600 and size 100, the limit is
            // 6, firstClassNum = 4 and secondClassNum = (6 − 4 + 1) / 2 = 1, leaving one slot for
            // the third tier.
            int limitForThisRow = (int)(this.ActualHeight / ThumbSize.Value);
            int firstClassNum = limitForThisRow * 3 / 4;
            int secondClassNum = (limitForThisRow - firstClassNum + 1) / 2;
            for (long columnTime = columnTimeBegin; columnTime < columnTimeEnd; columnTime += columnWidth) {
                // Manager queries take milliseconds, while column bounds here are in ticks.
                int count = Manager.Count(columnTime / TimeSpan.TicksPerMillisecond, (columnTime + columnWidth) / TimeSpan.TicksPerMillisecond);
                List<Picture> list = Manager.Get(columnTime / TimeSpan.TicksPerMillisecond, (columnTime + columnWidth) / TimeSpan.TicksPerMillisecond, limitForThisRow);
                bool biggerThanLimit;
                // Tiers apply only when the column holds more pictures than fit; otherwise every
                // unstarred picture is fully opaque.
                if (count > limitForThisRow) {
                    biggerThanLimit = true;
                } else {
                    biggerThanLimit = false;
                }
                int itemDisplayOrder = 0;
                foreach (Picture picture in list) {
                    // Starred pictures were already added above, so they are skipped to keep the
                    // list free of repeats. They still use up a display-order slot.
                    if (!picture.IsStared) {
                        if (biggerThanLimit) {
                            if (itemDisplayOrder < firstClassNum) {
                                picture.DisplayOpacity = FIRST_CLASS_OPACITY;
                            } else if (itemDisplayOrder < firstClassNum + secondClassNum) {
                                picture.DisplayOpacity = SECOND_CLASS_OPACITY;
                            } else {
                                picture.DisplayOpacity = THIRD_CLASS_OPACITY;
                            }
                        } else {
                            picture.DisplayOpacity = FIRST_CLASS_OPACITY;
                        }
                        retPictures.Add(picture);
                    }
                    itemDisplayOrder++;
                }
            }
            return retPictures;
        }

        /// <summary>
        /// Repositions the images already shown right away so panning follows the new time and
        /// scale. The picture set itself is refreshed asynchronously by the finder.
        /// </summary>
        public virtual void Render(long time, long scale) {
            this.Time = time;
            this.Scale = scale;
            long begin = time;
            long end = time + (long)(ActualWidth * scale);
            // Pads the lookup range by half a thumbnail's width in ticks on each side, so pictures
            // centred just off-screen but partly visible are found. For size 100 and scale 10000,
            // the pad is 500,000 ticks per side.
            long backGroundBegin = begin - ThumbSize.Value * scale / 2;
            long backGroundEnd = end + ThumbSize.Value * scale / 2;
            foreach(PhImage image in Up2NowPictureDictionary.Values) {
                  // Starred images are always drawn at THUMB_SIZE_M, so their size, not ThumbSize,
                  // sets the vertical range and the centring offset.
                  if (image.SourcePicture.IsStared) {
                      Canvas.SetTop(image, (ActualHeight - image.SourcePicture.GetThumbnailSize(ThumbnailSize.THUMB_SIZE_M).Height) * image.SourcePicture.VerticalPosition);
                      Canvas.SetLeft(image, (int)((image.SourcePicture.Time - time) / Scale) - image.SourcePicture.GetThumbnailSize(ThumbnailSize.THUMB_SIZE_M).Width / 2);
                  } else {
                      Canvas.SetTop(image, (ActualHeight - image.SourcePicture.GetThumbnailSize(ThumbSize).Height) * image.SourcePicture.VerticalPosition);
                      Canvas.SetLeft(image, (int)((image.SourcePicture.Time - time) / Scale) - image.SourcePicture.GetThumbnailSize(ThumbSize).Width / 2);
                  }
            }

            // A new finder is made for each call. The handler must be attached before enqueueing
            // because Find raises its event unconditionally.
            DisplayPictureFinder finder = new DisplayPictureFinder(this, backGroundBegin, backGroundEnd);
            finder.DisplayPictureFinded += new DisplayPictureFinder.FindDisplayPictureEventHandler(OnDisplayPictureFinded);
            RenderingThreadPool.Enqueue(new ThreadStart(finder.Find));

        }
        public List<DisplayBlock> GetDisplayBlocks(long begin, long end) {
            return Manager.GetDisplayBlocks(begin, end);
        }

        /// <summary>
        /// Runs on the rendering pool thread. The fields are assigned there, and all canvas changes
        /// are posted to the UI dispatcher.
        /// </summary>
        protected void OnDisplayPictureFinded(object sender, FindDisplayPictureEventArgs e) {
            DisplayBlocks = e.DisplayBlocks;
            DisplayPictures = e.DisplayPictures;

            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                () => {
                    Dictionary<Picture, PhImage> updatedPictures = new Dictionary<Picture, PhImage>();
                    // indexBase counts down from the picture count as the priority-sorted list is
                    // walked, so earlier pictures get higher z. Starred images get Count +
                    // indexBase, which is above any unstarred value. With three pictures and a
                    // starred one first, the z values are 6, 2, 1.
                    int indexBase = DisplayPictures.Count;
                    DisplayPictures.Sort(Picture.PriorityComparison);
                    foreach (Picture picture in DisplayPictures) {
                        PhImage image = null;
                        // Images are built only for newly shown pictures. An existing image keeps
                        // its size and menus; star or angle changes are reflected by
                        // OnPictureGraphicChanged dropping the map entry.
                        if (!Up2NowPictureDictionary.ContainsKey(picture)) {
                            MenuItem addMenu = new MenuItem();
                            if (picture.IsStared) {
                                image = picture.GetPhImage(ThumbnailSize.THUMB_SIZE_M, this.OnImageProsseccingBusyEntered, this.OnImageProsseccingBusyExited);
                                addMenu.Header = Properties.Resources.MenuRemoveStar;
                            }else{
                                image = picture.GetPhImage(ThumbSize, this.OnImageProsseccingBusyEntered, this.OnImageProsseccingBusyExited);
                                addMenu.Header = Properties.Resources.MenuAddStar;
                            }
                            // Users who are not activated get greyed star and open-folder items
                            // that open license info instead. The rotate items below work for
                            // everyone.
                            if (Util.AuthorityProvider.IsActivatedUser()) {
                                // image is declared inside the loop body, so each closure captures
                                // the image of its own iteration.
                                addMenu.Click += delegate(object obj, RoutedEventArgs args) {
                                    image.SourcePicture.FlipStar();
                                };
                            } else {
                                addMenu.Click += new RoutedEventHandler(Window1.OpenPremiumLicenseInfo);
                                addMenu.Foreground = Brushes.Gray;
                            }
                            image.ContextMenu = new ContextMenu();
                            image.ContextMenu.Items.Add(addMenu);

                            MenuItem openFolderMenu = new MenuItem();
                            openFolderMenu.Header = Properties.Resources.MenuOpenFolder;
                            if (Util.AuthorityProvider.IsActivatedUser()) {
                                openFolderMenu.Click += delegate(object obj, RoutedEventArgs args) {
                                  image.SourcePicture.OpenFolder();
                                };
                            } else {
                                openFolderMenu.Click += new RoutedEventHandler(Window1.OpenPremiumLicenseInfo);
                                openFolderMenu.Foreground = Brushes.Gray;
                            }
                            image.ContextMenu.Items.Add(openFolderMenu);

                            MenuItem leftRotateMenu = new MenuItem();
                            leftRotateMenu.Header = Properties.Resources.MenuRotLeft;
                            leftRotateMenu.Click += delegate(object obj, RoutedEventArgs args) {
                                image.SourcePicture.RotateLeft();
                            };
                            image.ContextMenu.Items.Add(leftRotateMenu);

                            MenuItem rightRotateMenu = new MenuItem();
                            rightRotateMenu.Header = Properties.Resources.MenuRotRight;
                            rightRotateMenu.Click += delegate(object obj, RoutedEventArgs args) {
                                image.SourcePicture.RotateRight();
                            };
                            image.ContextMenu.Items.Add(rightRotateMenu);

                            image.MouseLeftButtonDown += new MouseButtonEventHandler(OnImageMouseLeftButtonDown);
                            image.MouseRightButtonUp += new MouseButtonEventHandler(OnImageMouseRightButtonUp);
                            // The image is added before it is positioned. Its position uses the
                            // Time and Scale stored by the latest Render.
                            Children.Add(image);

                            //画像の初期位置を適切に設定
                            if (picture.IsStared) {
                                Canvas.SetTop(image, (ActualHeight - picture.GetThumbnailSize(ThumbnailSize.THUMB_SIZE_M).Height) * picture.VerticalPosition);
                                Canvas.SetLeft(image, (int)((picture.Time - Time) / Scale) - picture.GetThumbnailSize(ThumbnailSize.THUMB_SIZE_M).Width / 2);

                            } else {
                                Canvas.SetTop(image, (ActualHeight - picture.GetThumbnailSize(ThumbSize).Height) * picture.VerticalPosition);
                                Canvas.SetLeft(image, (int)((picture.Time - Time) / Scale) - picture.GetThumbnailSize(ThumbSize).Width / 2);
                            }
                        } else {
                            image = Up2NowPictureDictionary[picture];
                        }

                        ////ZOrder更新
                        if (picture.IsStared) {
                            Panel.SetZIndex(image, DisplayPictures.Count + indexBase);
                            indexBase--;
                            image.Opacity = FIRST_CLASS_OPACITY;
                        } else {
                            Panel.SetZIndex(image, indexBase);
                            indexBase--;
                            // Writes opacity only when it differs, to avoid needless property
                            // changes on reused images.
                            if (image.Opacity != picture.DisplayOpacity) {
                                image.Opacity = picture.DisplayOpacity;
                            }
                        }

                        // Dictionary.Add throws on a repeated key, so each picture may appear only
                        // once in DisplayPictures.
                        updatedPictures.Add(picture, image);
                    }


                    //次に描画すべきリストに含まれていない画像を探して、それを消していく
                    List<Picture> removeKeys = new List<Picture>();
                    foreach (Picture key in Up2NowPictureDictionary.Keys) {
                        if (updatedPictures.ContainsKey(key)) continue;
                        removeKeys.Add(key);
                    }

                    foreach (Picture key in removeKeys) {
                        Children.Remove(Up2NowPictureDictionary[key]);
                    }

                    Up2NowPictureDictionary = updatedPictures;
                }));
        }

        /// <summary>
        /// Posting through the label's dispatcher lets these busy callbacks be invoked from any
        /// thread.
        /// </summary>
        protected void OnImageProsseccingBusyEntered() {
            BusyLabel.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                () => {
                    BusyLabel.Content = Properties.Resources.Loading;
                    BusyLabel.Visibility = Visibility.Visible;
                }));
        }
        protected void OnImageProsseccingBusyExited() {
            BusyLabel.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                () => {
                    BusyLabel.Content = "";
                    BusyLabel.Visibility = Visibility.Hidden;
                }));
        }


        /// <summary>
        /// Scans the shown pictures linearly. The strict &lt; keeps the first of equally near
        /// pictures. It throws PointUndefinableException when nothing is on the canvas.
        /// </summary>
        public long GetNearestImageTime(long keyTime) {
            long minDistance = long.MaxValue;
            Picture nearestPicture = null;
            foreach (Picture picture in Up2NowPictureDictionary.Keys) {
                if (Math.Abs(picture.Time - keyTime) < minDistance) {
                    minDistance = Math.Abs(picture.Time - keyTime);
                    nearestPicture = picture;
                }
            }
            if (nearestPicture == null) {
                throw new PointUndefinableException();
            }
            PhImage image = Up2NowPictureDictionary[nearestPicture]; 
            return image.SourcePicture.Time;
        }
        /// <summary>
        /// Counts pictures in the inclusive range begin..end. The list must be sorted by Picture's
        /// default comparison, and the probe pictures carry only a time. For times [10, 20, 30],
        /// begin 15 gives insertion point 1 and end 30 is found at 2 and bumped to 3, so the count
        /// is 2.
        /// </summary>
        public int Count(List<Picture> pictures, long begin, long end) {
            int indexBegin = pictures.BinarySearch(new Picture(begin, null, 0, 0, ThumbnailAngle.THUMB_ANGLE_0));
            if (indexBegin < 0) {
                // −x − 1 turns BinarySearch's complement result back into the insertion index.
                indexBegin = (-indexBegin) - 1;
            }
            int indexEnd = pictures.BinarySearch(new Picture(end, null, 0, 0, ThumbnailAngle.THUMB_ANGLE_0));
            if (indexEnd < 0) {
                indexEnd = (-indexEnd) - 1;
            } else {
                indexEnd++;
            }
            return indexEnd - indexBegin;
        }

        protected void CloseModalViewer() {
            modalShadeCanvas.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Escape, L and R work for every user. Rotation reloads a THUMB_SIZE_L image so the viewer
        /// shows the new angle. The navigation, folder and star keys require activation.
        /// </summary>
        protected void OnModalShadeKeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Escape) {
                CloseModalViewer();
            }
            if (e.Key == Key.L) {
                modalShadeCanvas.Image.SourcePicture.RotateLeft();
                modalShadeCanvas.Image = modalShadeCanvas.Image.SourcePicture.GetPhImage(ThumbnailSize.THUMB_SIZE_L, Util.DoNothing, Util.DoNothing);
            }
            if (e.Key == Key.R) {
                modalShadeCanvas.Image.SourcePicture.RotateRight();
                modalShadeCanvas.Image = modalShadeCanvas.Image.SourcePicture.GetPhImage(ThumbnailSize.THUMB_SIZE_L, Util.DoNothing, Util.DoNothing);
            }


            if (Util.AuthorityProvider.IsActivatedUser()) {
                if (e.Key == Key.Right) {
                    Picture oldPicture = modalShadeCanvas.Image.SourcePicture;
                    Picture newPicture = null;
                    // With Ctrl held, the viewer steps to the manager's next picture regardless of
                    // filtering; plain Right walks only the pictures currently displayed.
                    if ((e.KeyboardDevice.Modifiers & ModifierKeys.Control) > 0) {
                        newPicture = Manager.GetNextPicture(oldPicture.Time / TimeSpan.TicksPerMillisecond);
                    } else {
                        // Binary search needs time order, so this re-sorts the shared list in
                        // place.
                        DisplayPictures.Sort(Picture.TimeComparison);
                        int index = this.DisplayPictures.BinarySearch(oldPicture);
                        // Yields the first picture later than the current one. For [10, 20, 30],
                        // old 20 is found at 1 and becomes 2, and an absent 25 gives insertion
                        // point 2; both select 30.
                        if (index < 0) {
                            index = -index - 1;
                        } else {
                            index++;
                        }
                        if (index >= 0 && index < DisplayPictures.Count) {
                            newPicture = DisplayPictures[index];
                        } else {
                            // Past the last displayed picture, the search continues from just
                            // after the start of the next column. The next picture found there
                            // expands to its whole column through GetDisplayPictures, and the
                            // earliest displayed picture of that column is chosen.
                            long columnWidth = this.GetColumnWidth();
                            long columnEnd = (oldPicture.Time / columnWidth + 1) * columnWidth + 1;
                            Picture nextPicture = Manager.GetNextPicture(columnEnd / TimeSpan.TicksPerMillisecond);
                            if (nextPicture != null) {

                                List<Picture> neighbourPictures = GetDisplayPictures(nextPicture.Time, nextPicture.Time + 1);
                                neighbourPictures.Sort(Picture.TimeComparison);
                                newPicture = neighbourPictures.First();
                            }
                        }
                    }
                    if (newPicture != null) {
                        modalShadeCanvas.Image = newPicture.GetPhImage(ThumbnailSize.THUMB_SIZE_L, Util.DoNothing, Util.DoNothing);
                        // Passes the time difference between the new and old pictures; the second
                        // argument is 0.
                        TimeScaleUpdateRequested(this, new TimeScaleUpdateRequestArgs(newPicture.Time - oldPicture.Time, 0));
                    }
                }
                if (e.Key == Key.Left) {

                    Picture oldPicture = modalShadeCanvas.Image.SourcePicture;
                    Picture newPicture = null;
                    if ((e.KeyboardDevice.Modifiers & ModifierKeys.Control) > 0) {
                        newPicture = Manager.GetPrevPicture(oldPicture.Time / TimeSpan.TicksPerMillisecond);
                    } else {
                        DisplayPictures.Sort(Picture.TimeComparison);
                        int index = this.DisplayPictures.BinarySearch(oldPicture);
                        if (index < 0) {
                            // −index − 2 gives the last picture earlier than the current one. For
                            // [10, 20, 30], an absent 25 becomes 1 (picture 20), and a found 20
                            // becomes 0 (picture 10).
                            index = -index - 2;
                        } else {
                            index--;
                        }
                        if (index >= 0 && index < DisplayPictures.Count) {
                            newPicture = DisplayPictures[index];
                        } else {
                            long columnWidth = this.GetColumnWidth();
                            // One tick before the current column's start, so the lookup lands in
                            // an earlier column. The latest displayed picture of that column is
                            // taken.
                            long columnBegin = (oldPicture.Time / columnWidth) * columnWidth - 1;
                            Picture prevPicture = Manager.GetPrevPicture(columnBegin / TimeSpan.TicksPerMillisecond);
                            if (prevPicture != null) {

                                List<Picture> neighbourPictures = GetDisplayPictures(prevPicture.Time - 1, prevPicture.Time);
                                neighbourPictures.Sort(Picture.TimeComparison);
                                newPicture = neighbourPictures.Last();
                            }
                        }
                    }
                    if (newPicture != null) {
                        modalShadeCanvas.Image = newPicture.GetPhImage(ThumbnailSize.THUMB_SIZE_L, Util.DoNothing, Util.DoNothing);
                        TimeScaleUpdateRequested(this, new TimeScaleUpdateRequestArgs(newPicture.Time - oldPicture.Time, 0));
                    }
                }
                if (e.Key == Key.Escape) {
                    this.CloseModalViewer();
                }
                if (e.Key == Key.O) {
                    this.modalShadeCanvas.Image.SourcePicture.OpenFolder();
                }
                if (e.Key == Key.S) {
                    this.modalShadeCanvas.Image.SourcePicture.FlipStar();
                }
            }
        }
        /// <summary>
        /// The sender is the current Picture. Stepping follows the displayed set exactly as the
        /// plain Right key does.
        /// </summary>
        private void OnModalDisplayedNextPictureRequested(object sender, EventArgs args) {
            Picture oldPicture = (Picture)sender;
            Picture newPicture = null;
            DisplayPictures.Sort(Picture.TimeComparison);
            int index = this.DisplayPictures.BinarySearch(oldPicture);
            if (index < 0) {
                index = -index - 1;
            } else {
                index++;
            }
            if (index >= 0 && index < DisplayPictures.Count) {
                newPicture = DisplayPictures[index];
            } else {
                long columnWidth = this.GetColumnWidth();
                long columnEnd = (oldPicture.Time / columnWidth + 1) * columnWidth + 1;
                Picture nextPicture = Manager.GetNextPicture(columnEnd / TimeSpan.TicksPerMillisecond);
                if (nextPicture != null) {

                    List<Picture> neighbourPictures = GetDisplayPictures(nextPicture.Time, nextPicture.Time + 1);
                    neighbourPictures.Sort(Picture.TimeComparison);
                    newPicture = neighbourPictures.First();
                }
            }
            if (newPicture != null) {
                modalShadeCanvas.Image = newPicture.GetPhImage(ThumbnailSize.THUMB_SIZE_L, Util.DoNothing, Util.DoNothing);
                TimeScaleUpdateRequested(this, new TimeScaleUpdateRequestArgs(newPicture.Time - oldPicture.Time, 0));
            }
        }
        /// <summary>
        /// Mirror of the displayed-next handler, using the last earlier picture and the previous
        /// column.
        /// </summary>
        private void OnModalDisplayedPrevPictureRequested(object sender, EventArgs args) {
            Picture oldPicture = (Picture)sender;
            Picture newPicture = null;
            DisplayPictures.Sort(Picture.TimeComparison);
            int index = this.DisplayPictures.BinarySearch(oldPicture);
            if (index < 0) {
                index = -index - 2;
            } else {
                index--;
            }
            if (index >= 0 && index < DisplayPictures.Count) {
                newPicture = DisplayPictures[index];
            } else {
                long columnWidth = this.GetColumnWidth();
                long columnBegin = (oldPicture.Time / columnWidth) * columnWidth - 1;
                Picture prevPicture = Manager.GetPrevPicture(columnBegin / TimeSpan.TicksPerMillisecond);
                if (prevPicture != null) {
                    List<Picture> neighbourPictures = GetDisplayPictures(prevPicture.Time - 1, prevPicture.Time);
                    neighbourPictures.Sort(Picture.TimeComparison);
                    newPicture = neighbourPictures.Last();
                }
            }
            if (newPicture != null) {
                modalShadeCanvas.Image = newPicture.GetPhImage(ThumbnailSize.THUMB_SIZE_L, Util.DoNothing, Util.DoNothing);
                TimeScaleUpdateRequested(this, new TimeScaleUpdateRequestArgs(newPicture.Time - oldPicture.Time, 0));
            }
        }
        /// <summary>
        /// Steps across all pictures known to the manager, like Ctrl+Left; nothing changes when
        /// there is no previous picture.
        /// </summary>
        private void OnModalPrevPictureRequested(object sender, EventArgs args) {
            Picture oldPicture = (Picture)sender;
            Picture newPicture = Manager.GetPrevPicture(oldPicture.Time / TimeSpan.TicksPerMillisecond);
            if (newPicture != null) {
                modalShadeCanvas.Image = newPicture.GetPhImage(ThumbnailSize.THUMB_SIZE_L, Util.DoNothing, Util.DoNothing);
                TimeScaleUpdateRequested(this, new TimeScaleUpdateRequestArgs(newPicture.Time - oldPicture.Time, 0));
            }
        }
        /// <summary>
        /// Steps across all pictures known to the manager, like Ctrl+Right.
        /// </summary>
        private void OnModalNextPictureRequested(object sender, EventArgs args) {
            Picture oldPicture = (Picture)sender;
            Picture newPicture = Manager.GetNextPicture(oldPicture.Time / TimeSpan.TicksPerMillisecond);
            if (newPicture != null) {
                modalShadeCanvas.Image = newPicture.GetPhImage(ThumbnailSize.THUMB_SIZE_L, Util.DoNothing, Util.DoNothing);
                TimeScaleUpdateRequested(this, new TimeScaleUpdateRequestArgs(newPicture.Time - oldPicture.Time, 0));
            }
        }

        /// <summary>
        /// The sender is the changed Picture. Its image is removed from the canvas and the map, so
        /// the update pass that Render schedules builds a new image with the current size, rotation
        /// and menu.
        /// </summary>
        private void OnPictureGraphicChanged(object sender, EventArgs args) {
            ////画像参照を更新させる
            Picture picture = (Picture)sender;
            if (Up2NowPictureDictionary.ContainsKey(picture)) {
                Children.Remove(Up2NowPictureDictionary[picture]);
                Up2NowPictureDictionary.Remove(picture);
            }
            this.Render(Time, Scale);
        }
        protected void OnModalShadeMouseDown(object sender, MouseButtonEventArgs e) {
            CloseModalViewer();
        }
        /// <summary>
        /// Keyboard focus moves to the shade so its KeyDown reaches OnModalShadeKeyDown.
        /// </summary>
        protected void OpenModalViewer(PhImage image) {
            modalShadeCanvas.Image = image;
            modalShadeCanvas.SetProperties();

            modalShadeCanvas.Visibility = Visibility.Visible;
            Keyboard.Focus(modalShadeCanvas);
        }

        protected void OnImageMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            long now = DateTime.Now.Ticks;
            // 5,000,000 ticks is 0.5 s at 100 ns per tick. A second press within that time opens
            // the large image in the viewer; otherwise the press is recorded as a drag start.
            if ((now - ImageMouseDownTime) < 5000000L) {
                PhImage image = ((PhImage)sender).SourcePicture.GetPhImage(ThumbnailSize.THUMB_SIZE_L, Util.DoNothing, Util.DoNothing);
                OpenModalViewer(image);
            } else {
                ImageMouseDownTime = now;
                MouseDownPoint = e.GetPosition(this);
                MouseDownImage = (PhImage)sender;
                MouseDownPictureVerticalPosition = MouseDownImage.SourcePicture.VerticalPosition;
            }
        }

        /// <summary>
        /// Records where the right button went down, for comparison on release.
        /// </summary>
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e) {
            base.OnMouseRightButtonDown(e);
            MouseDownPoint = e.GetPosition(this);
        }

        protected void OnImageMouseRightButtonUp(object sender, MouseButtonEventArgs args) { 
            // Shows the context menu only if the pointer moved less than 3 px vertically; a larger
            // move counts as a drag and hides it.
            if (Math.Abs(args.GetPosition(this).Y - MouseDownPoint.Y) < 3.0) {
                ((PhImage)sender).ContextMenu.Visibility = Visibility.Visible;
            }else{
                ((PhImage)sender).ContextMenu.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Leaving the canvas or releasing the button ends any drag.
        /// </summary>
        public void OnMouseLeave(object sender, MouseEventArgs e) {
            MouseDownImage = null;
        }
        public void OnMouseUp(object sender, MouseEventArgs e) {
            MouseDownImage = null;
        }

        public void OnMouseMove(object sender, MouseEventArgs e) {
            if (e.LeftButton == MouseButtonState.Pressed && MouseDownImage != null) {
                // Converts the pixel drag into a position fraction relative to the press. With
                // height 600 and size 100, dragging 50 px down adds 0.1. The result is then
                // clamped to 0–1.
                MouseDownImage.SourcePicture.VerticalPosition = MouseDownPictureVerticalPosition + (float)((e.GetPosition(this).Y - MouseDownPoint.Y) / (ActualHeight - ThumbSize.Value));
                if (MouseDownImage.SourcePicture.VerticalPosition < 0.0F) {
                    MouseDownImage.SourcePicture.VerticalPosition = 0.0F;
                } else if (MouseDownImage.SourcePicture.VerticalPosition > 1.0F) {
                    MouseDownImage.SourcePicture.VerticalPosition = 1.0F;
                }


                if (MouseDownImage.SourcePicture.IsStared) {
                    Canvas.SetTop(MouseDownImage, (ActualHeight - MouseDownImage.SourcePicture.GetThumbnailSize(ThumbnailSize.THUMB_SIZE_M).Height) * MouseDownImage.SourcePicture.VerticalPosition);
                } else {
                    Canvas.SetTop(MouseDownImage, (ActualHeight - MouseDownImage.SourcePicture.GetThumbnailSize(ThumbSize).Height) * MouseDownImage.SourcePicture.VerticalPosition);
                }
            }
        }
    }
}
