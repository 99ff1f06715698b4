using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace AnyTrans_for_Cloud.VirutalPanel
{
    /// <summary>
    /// Wrap panel of square tiles (ItemWidth wide and high) that creates only the rows in view; scrolls by itself
    /// </summary>
    public class VirtualWrapPanel : VirtualizingPanel, IScrollInfo, IChildInfo
    {
        /// <summary>
        /// AffectsMeasure makes a new width recount the tiles per row and the rows.
        /// </summary>
        public static readonly DependencyProperty ItemWidthProperty = DependencyProperty.Register(
            "ItemWidth", typeof(double), typeof(VirtualWrapPanel), new FrameworkPropertyMetadata(180.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        private const double LineSize = 16;
        private Size _extent = new Size(0, 0);
        private Size _viewport = new Size(0, 0);
        private Point _offset;

        /// <summary>
        /// Width and height of one tile
        /// </summary>
        public double ItemWidth
        {
            get { return (double)GetValue(ItemWidthProperty); }
            set { SetValue(ItemWidthProperty, value); }
        }

        private int ItemCount
        {
            get
            {
                ItemsControl owner = ItemsControl.GetItemsOwner(this);
                return owner == null ? 0 : owner.Items.Count;
            }
        }

        private int ItemsPerRow
        {
            get
            {
                // With unbounded width, such as inside a horizontal scroller, all items go in one
                // row.
                if (double.IsInfinity(_viewport.Width))
                    return Math.Max(1, ItemCount);
                // At least one tile per row, e.g. width 500 / 180 gives 2.
                return Math.Max(1, (int)(_viewport.Width / ItemWidth));
            }
        }

        /// <summary>
        /// Place of the tile of an item, in the panel's visible area
        /// </summary>
        public Rect GetChildRect(int itemIndex)
        {
            int perRow = ItemsPerRow;
            // e.g. 2 per row, index 5 is column 1, row 2: (180 - X, 360 - Y).
            return new Rect((itemIndex % perRow) * ItemWidth - _offset.X, (itemIndex / perRow) * ItemWidth - _offset.Y, ItemWidth, ItemWidth);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            UpdateScrollInfo(availableSize);
            UIElementCollection children = InternalChildren;
            IItemContainerGenerator generator = ItemContainerGenerator;
            int perRow = ItemsPerRow;
            int count = ItemCount;
            // The first item of the first visible row, e.g. offset 400 / 180 is row 2, which gives
            // item 4 at 2 per row.
            int first = Math.Min(count, (int)(_offset.Y / ItemWidth) * perRow);
            // The last item of the last row touched by the viewport, e.g. (400 + 300) / 180 rounds
            // up to 4 rows, giving 8 - 1 = 7, capped at count - 1.
            int last = Math.Min(count, (int)Math.Ceiling((_offset.Y + _viewport.Height) / ItemWidth) * perRow) - 1;

            if (first <= last)
            {
                GeneratorPosition start = generator.GeneratorPositionFromIndex(first);
                // Offset 0 means the index names an existing container. Otherwise the new one goes
                // after child Index.
                int childIndex = start.Offset == 0 ? start.Index : start.Index + 1;
                using (generator.StartAt(start, GeneratorDirection.Forward, true))
                {
                    for (int i = first; i <= last; i++, childIndex++)
                    {
                        bool isNew;
                        UIElement child = generator.GenerateNext(out isNew) as UIElement;
                        if (isNew)
                        {
                            if (childIndex >= children.Count)
                                AddInternalChild(child);
                            else
                                InsertInternalChild(childIndex, child);
                            generator.PrepareItemContainer(child);
                        }
                        child.Measure(new Size(ItemWidth, ItemWidth));
                    }
                }
            }

            // The loop walks backward so removals do not shift the children still to be visited.
            // Containers outside first..last are given back to the generator.
            for (int i = children.Count - 1; i >= 0; i--)
            {
                GeneratorPosition position = new GeneratorPosition(i, 0);
                int itemIndex = generator.IndexFromGeneratorPosition(position);
                if (itemIndex < first || itemIndex > last)
                {
                    generator.Remove(position, 1);
                    RemoveInternalChildRange(i, 1);
                }
            }

            // An unbounded side reports the extent instead.
            return new Size(double.IsInfinity(availableSize.Width) ? _extent.Width : availableSize.Width,
                double.IsInfinity(availableSize.Height) ? _extent.Height : availableSize.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            UpdateScrollInfo(finalSize);
            for (int i = 0; i < InternalChildren.Count; i++)
            {
                int itemIndex = ItemContainerGenerator.IndexFromGeneratorPosition(new GeneratorPosition(i, 0));
                InternalChildren[i].Arrange(GetChildRect(itemIndex));
            }
            return finalSize;
        }

        /// <summary>
        /// The containers of removed, replaced or moved items are dropped so no stale child stays.
        /// Adds and resets are left to the next measure.
        /// </summary>
        protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    RemoveInternalChildRange(args.Position.Index, args.ItemUICount);
                    break;
            }
        }

        private void UpdateScrollInfo(Size availableSize)
        {
            _viewport = availableSize;
            int perRow = ItemsPerRow;
            // Rows are rounded up, e.g. 5 items at 2 per row give 3 rows, so the height is 540.
            int rows = (ItemCount + perRow - 1) / perRow;
            _extent = new Size(perRow * ItemWidth, rows * ItemWidth);
            // The offset is clamped again, since the extent may have shrunk, e.g. after items were
            // removed.
            SetVerticalOffset(_offset.Y);
            ScrollOwner?.InvalidateScrollInfo();
        }

        #region IScrollInfo

        public bool CanHorizontallyScroll { get; set; }
        public bool CanVerticallyScroll { get; set; }
        public double ExtentWidth { get { return _extent.Width; } }
        public double ExtentHeight { get { return _extent.Height; } }
        public double ViewportWidth { get { return _viewport.Width; } }
        public double ViewportHeight { get { return _viewport.Height; } }
        public double HorizontalOffset { get { return _offset.X; } }
        public double VerticalOffset { get { return _offset.Y; } }
        public ScrollViewer ScrollOwner { get; set; }

        /// <summary>
        /// One line is 16 pixels; the wheel moves WheelScrollLines lines.
        /// </summary>
        public void LineUp() { SetVerticalOffset(VerticalOffset - LineSize); }
        public void LineDown() { SetVerticalOffset(VerticalOffset + LineSize); }
        public void LineLeft() { SetHorizontalOffset(HorizontalOffset - LineSize); }
        public void LineRight() { SetHorizontalOffset(HorizontalOffset + LineSize); }
        public void PageUp() { SetVerticalOffset(VerticalOffset - ViewportHeight); }
        public void PageDown() { SetVerticalOffset(VerticalOffset + ViewportHeight); }
        public void PageLeft() { SetHorizontalOffset(HorizontalOffset - ViewportWidth); }
        public void PageRight() { SetHorizontalOffset(HorizontalOffset + ViewportWidth); }
        public void MouseWheelUp() { SetVerticalOffset(VerticalOffset - SystemParameters.WheelScrollLines * LineSize); }
        public void MouseWheelDown() { SetVerticalOffset(VerticalOffset + SystemParameters.WheelScrollLines * LineSize); }
        public void MouseWheelLeft() { LineLeft(); }
        public void MouseWheelRight() { LineRight(); }

        public void SetHorizontalOffset(double offset)
        {
            // Max comes last, so an extent smaller than the viewport gives 0.
            offset = Math.Max(0, Math.Min(offset, ExtentWidth - ViewportWidth));
            if (offset != _offset.X)
            {
                _offset.X = offset;
                ScrollOwner?.InvalidateScrollInfo();
                InvalidateMeasure();
            }
        }

        public void SetVerticalOffset(double offset)
        {
            offset = Math.Max(0, Math.Min(offset, ExtentHeight - ViewportHeight));
            if (offset != _offset.Y)
            {
                _offset.Y = offset;
                ScrollOwner?.InvalidateScrollInfo();
                InvalidateMeasure();
            }
        }

        /// <summary>
        /// Scrolls only vertically, just enough to show the whole tile. It returns the rectangle
        /// unchanged, or Rect.Empty when the visual is not a child.
        /// </summary>
        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            int childIndex = InternalChildren.IndexOf(visual as UIElement);
            if (childIndex < 0)
                return Rect.Empty;
            Rect tile = GetChildRect(ItemContainerGenerator.IndexFromGeneratorPosition(new GeneratorPosition(childIndex, 0)));
            if (tile.Top < 0)
                SetVerticalOffset(VerticalOffset + tile.Top);
            else if (tile.Bottom > ViewportHeight)
                SetVerticalOffset(VerticalOffset + tile.Bottom - ViewportHeight);
            return rectangle;
        }

        #endregion
    }
}
