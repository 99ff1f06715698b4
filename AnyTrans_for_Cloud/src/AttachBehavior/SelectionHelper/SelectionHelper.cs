using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using AnyTrans_for_Cloud.VirutalPanel;

namespace AnyTrans_for_Cloud.AttachBehavior.SelectionHelper
{
    /// <summary>
    /// Rubber-band selection on a multi-select ListBox: dragging from its empty area selects the items the rectangle touches
    /// </summary>
    public static class SelectionHelper
    {
        /// <summary>
        /// True on a ListBox attaches a RubberBand; false detaches it. Targets that are not a
        /// ListBox are ignored.
        /// </summary>
        public static readonly DependencyProperty EnableSelectionProperty = DependencyProperty.RegisterAttached(
            "EnableSelection", typeof(bool), typeof(SelectionHelper), new PropertyMetadata(false, OnEnableSelectionChanged));

        /// <summary>
        /// Keeps the attached RubberBand so it can be detached when the property changes again.
        /// </summary>
        private static readonly DependencyProperty SelectorProperty = DependencyProperty.RegisterAttached(
            "Selector", typeof(RubberBand), typeof(SelectionHelper));

        public static bool GetEnableSelection(DependencyObject obj)
        {
            return (bool)obj.GetValue(EnableSelectionProperty);
        }

        public static void SetEnableSelection(DependencyObject obj, bool value)
        {
            obj.SetValue(EnableSelectionProperty, value);
        }

        private static void OnEnableSelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ListBox listBox = d as ListBox;
            if (listBox == null)
                return;
            // Any earlier band is detached first, so setting true twice never leaves two sets of
            // mouse handlers on the list.
            RubberBand band = listBox.GetValue(SelectorProperty) as RubberBand;
            if (band != null)
            {
                band.Detach();
                listBox.ClearValue(SelectorProperty);
            }
            if ((bool)e.NewValue)
                listBox.SetValue(SelectorProperty, new RubberBand(listBox));
        }

        /// <summary>
        /// Depth-first search for the first panel with IsItemsHost set. Returns null before the
        /// template is applied or if no such panel exists.
        /// </summary>
        private static Panel FindItemsHost(DependencyObject parent)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                Panel panel = child as Panel;
                if (panel != null && panel.IsItemsHost)
                    return panel;
                panel = FindItemsHost(child);
                if (panel != null)
                    return panel;
            }
            return null;
        }

        private class RubberBand
        {
            private readonly ListBox _listBox;
            private Panel _panel;
            private BandAdorner _adorner;
            private Point _start;

            public RubberBand(ListBox listBox)
            {
                _listBox = listBox;
                _listBox.PreviewMouseLeftButtonDown += OnMouseDown;
                _listBox.PreviewMouseMove += OnMouseMove;
                _listBox.PreviewMouseLeftButtonUp += OnMouseUp;
            }

            public void Detach()
            {
                End();
                _listBox.PreviewMouseLeftButtonDown -= OnMouseDown;
                _listBox.PreviewMouseMove -= OnMouseMove;
                _listBox.PreviewMouseLeftButtonUp -= OnMouseUp;
            }

            private void OnMouseDown(object sender, MouseButtonEventArgs e)
            {
                DependencyObject hit = e.OriginalSource as DependencyObject;
                // A drag starts only on empty area. Single-select lists, scroll bar presses and
                // presses on an item container keep the ListBox's own behaviour.
                if (_listBox.SelectionMode == SelectionMode.Single || hit is ScrollBar || ItemsControl.ContainerFromElement(_listBox, hit) != null)
                    return;
                _panel = FindItemsHost(_listBox);
                AdornerLayer layer = _panel == null ? null : AdornerLayer.GetAdornerLayer(_panel);
                // With no adorner layer the band cannot be drawn, so no drag begins and the press
                // passes on.
                if (layer == null)
                    return;
                // Points are taken relative to the items panel, the same space the item rectangles
                // are measured in.
                _start = e.GetPosition(_panel);
                _adorner = new BandAdorner(_panel);
                layer.Add(_adorner);
                // Each drag starts from an empty selection.
                if (_listBox is IVirtualListView)
                    ((IVirtualListView)_listBox).UnselectAll();
                else
                    _listBox.UnselectAll();
                // Capture keeps move and up events coming while the pointer is outside the list.
                // Handled keeps the ListBox from acting on the press.
                _listBox.CaptureMouse();
                e.Handled = true;
            }

            private void OnMouseMove(object sender, MouseEventArgs e)
            {
                if (_adorner == null)
                    return;
                // A Rect built from two points is normalized, so dragging up or left gives a
                // positive size.
                Rect band = new Rect(_start, e.GetPosition(_panel));
                _adorner.Band = band;
                // A panel implementing IChildInfo gives a rectangle by index, which also covers
                // items with no generated container. Otherwise only items whose container exists
                // can be hit.
                IChildInfo childInfo = _panel as IChildInfo;
                for (int i = 0; i < _listBox.Items.Count; i++)
                {
                    Rect tile = Rect.Empty;
                    if (childInfo != null)
                    {
                        tile = childInfo.GetChildRect(i);
                    }
                    else
                    {
                        FrameworkElement container = _listBox.ItemContainerGenerator.ContainerFromIndex(i) as FrameworkElement;
                        if (container != null)
                            tile = container.TransformToAncestor(_panel).TransformBounds(new Rect(container.RenderSize));
                    }
                    // An item with no rectangle is never in the band, so it is deselected.
                    bool inBand = !tile.IsEmpty && band.IntersectsWith(tile);
                    object item = _listBox.Items[i];
                    // Each item is added or removed only when its state changes.
                    if (inBand && !_listBox.SelectedItems.Contains(item))
                        _listBox.SelectedItems.Add(item);
                    else if (!inBand && _listBox.SelectedItems.Contains(item))
                        _listBox.SelectedItems.Remove(item);
                }
            }

            private void OnMouseUp(object sender, MouseButtonEventArgs e)
            {
                if (_adorner != null)
                    End();
            }

            /// <summary>
            /// Safe to call repeatedly: once _adorner is null it does nothing, so Detach and
            /// mouse-up may both call it.
            /// </summary>
            private void End()
            {
                if (_adorner != null)
                {
                    // The layer can be null if the panel has left the visual tree.
                    AdornerLayer.GetAdornerLayer(_panel)?.Remove(_adorner);
                    _adorner = null;
                    _listBox.ReleaseMouseCapture();
                }
            }
        }

        private class BandAdorner : Adorner
        {
            /// <summary>
            /// Alpha 0x33 is 51/255, about 20% opacity, in the same colour as the border.
            /// </summary>
            private static readonly Brush Fill = new SolidColorBrush(Color.FromArgb(0x33, 0x1C, 0x8C, 0xF0));
            private static readonly Pen Border = new Pen(new SolidColorBrush(Color.FromRgb(0x1C, 0x8C, 0xF0)), 1);
            private Rect _band;

            public BandAdorner(UIElement adornedElement) : base(adornedElement)
            {
                // Not hit-testable, so the band does not take mouse events from the list beneath
                // it.
                IsHitTestVisible = false;
            }

            /// <summary>
            /// Write-only. Every set redraws the band.
            /// </summary>
            public Rect Band
            {
                set
                {
                    _band = value;
                    InvalidateVisual();
                }
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                drawingContext.DrawRectangle(Fill, Border, _band);
            }
        }
    }
}
