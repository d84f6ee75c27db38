/*
 * Draws a time-axis scale. Render takes a start time in ticks and a scale in ticks per pixel, asks
 * GetIndices for mark times and texts, and places a thin bar and a label at each mark. Marks are
 * reused between calls through two dictionaries keyed by Index, so only new marks create elements
 * and only marks that left the view are removed from Children. A resource-change event empties
 * both dictionaries, so every mark is rebuilt on the next Render.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace Phistory
{
	class IndexCanvas : Canvas
	{
		private static readonly DateTimeFormatInfo dtfi = new DateTimeFormatInfo();
		/// <summary>
		/// Marks shown by the last Render; both dictionaries are filled, swapped and cleared
		/// together and so hold the same keys.
		/// </summary>
		private Dictionary<Index, Label> Up2NowIndexLabelDictionary { get; set; }
		private Dictionary<Index, Rectangle> Up2NowIndexRectangleDictionary { get; set; }
		private BitmapImage line = new BitmapImage(new Uri("images/line.bmp", UriKind.Relative));

		public IndexCanvas()
			: base()
		{
			this.Up2NowIndexLabelDictionary = new Dictionary<Index, Label>();
			this.Up2NowIndexRectangleDictionary = new Dictionary<Index, Rectangle>();
			CultureResources.ResourceProvider.DataChanged += new EventHandler(this.OnResourceProviderDataChanged);
		}

		public void Render(Int64 time, Int64 scale)
		{
			Int64 begin = time;
			// The window spans ActualWidth pixels; for example, 800 pixels at a scale of 1,000,000
			// gives end = time + 800,000,000.
			Int64 end = time + (Int64)(this.ActualWidth * scale);

			Dictionary<Index, Label> renderedIndexLabelDictionary = new Dictionary<Index, Label>();
			Dictionary<Index, Rectangle> renderedIndexRectangleDictionary = new Dictionary<Index, Rectangle>();

			List<Index> newList = new List<Index>();

			foreach (Index index in GetIndices(begin, end, scale))
			{
				if (!this.Up2NowIndexLabelDictionary.ContainsKey(index))
				{
					newList.Add(index);
					continue;
				}

				// The Int64 division runs before the conversion to Double, so positions land on
				// whole pixels.
				Double leftDistance = (index.Time - time) / scale;
				Canvas.SetLeft(this.Up2NowIndexRectangleDictionary[index], leftDistance);
				Canvas.SetLeft(this.Up2NowIndexLabelDictionary[index], leftDistance);

				renderedIndexRectangleDictionary.Add(index, this.Up2NowIndexRectangleDictionary[index]);
				renderedIndexLabelDictionary.Add(index, this.Up2NowIndexLabelDictionary[index]);
			}

			// Each new mark gets a bar 1 wide and 24 high on the bottom edge and a size-20 label
			// at the same left offset, both in the current foreground color.
			foreach (Index index in newList)
			{
				Double leftDistance = (index.Time - time) / scale;
				Rectangle rectangle = new Rectangle();
				rectangle.Width = 1;
				rectangle.Height = 24;
				SolidColorBrush brush = new SolidColorBrush(Util.GetForegroundColor());
				rectangle.Fill = brush;
				Canvas.SetLeft(rectangle, leftDistance);
				Canvas.SetBottom(rectangle, 0);
				this.Children.Add(rectangle);
				renderedIndexRectangleDictionary.Add(index, rectangle);

				Label label = new Label();
				label.Content = index.Text;
				label.FontSize = 20;
				label.Foreground = new SolidColorBrush(Util.GetForegroundColor());
				Canvas.SetLeft(label, leftDistance);
				this.Children.Add(label);
				renderedIndexLabelDictionary.Add(index, label);
			}

			List<Index> removeList = new List<Index>();
			// Marks from the previous render that GetIndices no longer returns are taken off the
			// canvas; the dictionaries are then replaced by the ones built in this pass.
			foreach (Index index in this.Up2NowIndexLabelDictionary.Keys)
			{
				if (!renderedIndexLabelDictionary.ContainsKey(index))
				{
					removeList.Add(index);
				}
			}

			foreach (Index index in removeList)
			{
				this.Children.Remove(this.Up2NowIndexLabelDictionary[index]);
				this.Children.Remove(this.Up2NowIndexRectangleDictionary[index]);
			}

			this.Up2NowIndexRectangleDictionary = renderedIndexRectangleDictionary;
			this.Up2NowIndexLabelDictionary = renderedIndexLabelDictionary;
		}

		/// <summary>
		/// After this runs, Render finds no existing marks and creates fresh bars and labels; an
		/// element is removed only if it is still in Children.
		/// </summary>
		private void OnResourceProviderDataChanged(Object sender, EventArgs args)
		{
			foreach (Index index in this.Up2NowIndexRectangleDictionary.Keys)
			{
				Rectangle rectangle = this.Up2NowIndexRectangleDictionary[index];
				if (this.Children.Contains(rectangle))
				{
					this.Children.Remove(rectangle);
				}
			}
			foreach (Index index in this.Up2NowIndexLabelDictionary.Keys)
			{
				Label label = this.Up2NowIndexLabelDictionary[index];
				if (this.Children.Contains(label))
				{
					this.Children.Remove(label);
				}
			}
			this.Up2NowIndexRectangleDictionary.Clear();
			this.Up2NowIndexLabelDictionary.Clear();
		}

		/// <summary>
		/// Picks a text format and a spacing by comparing scale against fixed thresholds, and
		/// returns marks from at or before begin to past end. For example, scale 1,000,000 is under
		/// 2,000,000 but not under 500,000, so it gives HH:mm:ss every 20 seconds, and an
		/// 800,000,000-tick window yields 800,000,000 / 200,000,000 + 2 = 6 marks, starting from
		/// begin rounded down to 20 seconds.
		/// </summary>
		private List<Index> GetIndices(Int64 begin, Int64 end, Int64 scale)
		{
			List<Index> indices = new List<Index>();
			String format;
			Int64 step = 0;
			if (scale < 25920000000L)
			{
				/* days / hours / mins / seconds */
				if (scale < 2000000L)
				{
					format = "HH:mm:ss";
					if (scale < 500000)
					{
						step = 5 * TimeSpan.TicksPerSecond;
					}
					else if (scale < 2000000)
					{
						step = 20 * TimeSpan.TicksPerSecond;
					}
				}
				else if (scale < 360000000L)
				{
					format = "HH:mm";
					if (scale < 6000000)
					{
						step = TimeSpan.TicksPerMinute;
					}
					else if (scale < 30000000)
					{
						step = 5 * TimeSpan.TicksPerMinute;
					}
					else if (scale < 120000000)
					{
						step = 20 * TimeSpan.TicksPerMinute;
					}
					else if (scale < 360000000)
					{
						step = TimeSpan.TicksPerHour;
					}
				}
				else if (scale < 2160000000L)
				{
					format = "dd HH:mm";
					step = 6 * TimeSpan.TicksPerHour;
				}
				else
				{
					format = Util.GetMonthDateString();
					if (scale < 8640000000L)
					{
						step = TimeSpan.TicksPerDay;
					}
					else
					{
						step = 3 * TimeSpan.TicksPerDay;
					}
				}

				// The two extra iterations cover the first mark being rounded down to before begin
				// and the partial step at the end.
				for (Int32 i = 0; i < (Int32)((end - begin) / step) + 2; ++i)
				{
					DateTime dt = new DateTime(begin - (begin % step) + (i * step));
					Index index = new Index(dt.Ticks, dt.ToString(format));
					indices.Add(index);
				}
			}
			else if (scale < 60480000000L)
			{
				/* weekday */
				format = Util.GetMonthDateString();
				step = TimeSpan.TicksPerDay;
				for (Int32 i = 0; i < (Int32)((end - begin) / step) + 2; ++i)
				{
					DateTime dt = new DateTime(begin - (begin % step) + (i * step));
					// In this range every day is stepped through, but only Sundays get a mark.
					if (dt.DayOfWeek == DayOfWeek.Sunday)
					{
						Index index = new Index(dt.Ticks, dt.ToString(format));
						indices.Add(index);
					}
				}
			}
			else if (scale < 725760000000L)
			{
				/* month */
				format = Util.GetYearMonthString();
				DateTime dt = new DateTime(begin);
				// Truncated to midnight on the first day of begin's month, so marks fall on month
				// starts.
				dt = dt.AddDays(1 - dt.Day);
				dt = dt.AddHours(-dt.Hour);
				dt = dt.AddMinutes(-dt.Minute);
				dt = dt.AddSeconds(-dt.Second);
				dt = dt.AddMilliseconds(-dt.Millisecond);
				while (dt.Ticks < end)
				{
					Index index = new Index(dt.Ticks, dt.ToString(format));
					// At the coarser month scales, only January, April, July and October are kept.
					if (scale < 241920000000L)
					{
						indices.Add(index);
					}
					else if (((dt.Month - 1) % 3) == 0)
					{
						indices.Add(index);
					}
					dt = dt.AddMonths(1);
				}
			}
			else
			{
				/* year */
				format = "yyyy";
				DateTime dt = new DateTime(begin);
				dt = dt.AddMonths(-dt.Month + 1);
				dt = dt.AddDays(1 - dt.Day);
				dt = dt.AddHours(-dt.Hour);
				dt = dt.AddMinutes(-dt.Minute);
				dt = dt.AddSeconds(-dt.Second);
				dt = dt.AddMilliseconds(-dt.Millisecond);
				while (dt.Ticks < end)
				{
					Index index = new Index(dt.Ticks, dt.ToString(format));
					// Past this scale, only years divisible by five are kept.
					if (scale < 3153600000000L)
					{
						indices.Add(index);
					}
					else if ((dt.Year % 5) == 0)
					{
						indices.Add(index);
					}
					dt = dt.AddYears(1);
				}
			}
			return indices;
		}
	}
}
