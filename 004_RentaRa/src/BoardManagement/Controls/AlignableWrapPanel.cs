/*
 * Lays WPF child elements out left to right, wraps them into rows, and then shifts each row left,
 * centre or right, or spreads it out, depending on HorizontalContentAlignment. MeasureOverride and
 * ArrangeOverride walk the children with the same wrapping test, so the measured size matches the
 * rows that get arranged. ArrangeOverride passes each finished row to ArrangeLine as a half-open
 * index range. A child wider than the available width gets a row of its own.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace RentaRa.BoardManagement.Controls
{
    public class AlignableWrapPanel : Panel
    {
        /// <summary>
        /// Defaults to Left, and because of AffectsArrange a change re-runs arrange without
        /// re-measuring.
        /// </summary>
        public static readonly DependencyProperty HorizontalContentAlignmentProperty =
            DependencyProperty.Register("HorizontalContentAlignment",
                typeof (HorizontalAlignment),
                typeof (AlignableWrapPanel),
                new FrameworkPropertyMetadata(HorizontalAlignment.Left,
                    FrameworkPropertyMetadataOptions.AffectsArrange));

        [System.ComponentModel.Bindable(true)]
        public HorizontalAlignment HorizontalContentAlignment
        {
            get { return (HorizontalAlignment) GetValue(HorizontalContentAlignmentProperty); }
            set { SetValue(HorizontalContentAlignmentProperty, value); }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            var curLineSize = new Size();
            var panelSize = new Size();
            UIElementCollection children = InternalChildren;

            for (var i = 0; i < children.Count; i++)
            {
                var child = children[i];

                // Each child is measured against the whole constraint rather than the width left
                // in the row.
                child.Measure(constraint);

                Size sz = child.DesiredSize;

                // A child that does not fit closes the current row: the row's width updates the
                // panel's widest row and its height is added. For example, with width 100, a row
                // of 70 and a child of 40, the total is 110, so the row closes and the child
                // starts a new row of 40.
                if (curLineSize.Width + sz.Width > constraint.Width)
                {
                    panelSize.Width = Math.Max(curLineSize.Width, panelSize.Width);
                    panelSize.Height += curLineSize.Height;
                    curLineSize = sz;

                    // An oversized child is counted at once as a full row, and the next child
                    // starts from an empty row.
                    if (sz.Width > constraint.Width)
                    {
                        panelSize.Width = Math.Max(sz.Width, panelSize.Width);
                        panelSize.Height += sz.Height;
                        curLineSize = new Size();
                    }
                }
                else
                {
                    curLineSize.Width += sz.Width;
                    curLineSize.Height = Math.Max(sz.Height, curLineSize.Height);
                }
            }

            // Closes the last open row, so with no children the result is 0 by 0.
            panelSize.Width = Math.Max(curLineSize.Width, panelSize.Width);
            panelSize.Height += curLineSize.Height;

            return panelSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            var firstInLine = 0;
            var curLineSize = new Size();
            double accumulatedHeight = 0;

            UIElementCollection children = InternalChildren;

            for (var i = 0; i < children.Count; i++)
            {
                Size sz = children[i].DesiredSize;

                if (curLineSize.Width + sz.Width > arrangeBounds.Width)
                {
                    // Arranges the closed row, which covers children from firstInLine up to but
                    // not including i.
                    ArrangeLine(accumulatedHeight, curLineSize, arrangeBounds.Width, firstInLine, i);
                    accumulatedHeight += curLineSize.Height;
                    curLineSize = sz;

                    if (sz.Width > arrangeBounds.Width)
                    {
                        ArrangeLine(accumulatedHeight, sz, arrangeBounds.Width, i, i + 1);
                        accumulatedHeight += sz.Height;
                        curLineSize = new Size();
                    }

                    // The next row starts at i, or just after i when i already took a row of its
                    // own.
                    firstInLine = sz.Width > arrangeBounds.Width ? i + 1 : i;
                }
                else
                {
                    curLineSize.Width += sz.Width;
                    curLineSize.Height = Math.Max(sz.Height, curLineSize.Height);
                }
            }

            // Skipped when the last child was placed alone on its own row.
            if (firstInLine < children.Count)
                ArrangeLine(accumulatedHeight, curLineSize, arrangeBounds.Width, firstInLine, children.Count);

            // Claims the full bounds it was given, not the measured size.
            return arrangeBounds;
        }

        /// <summary>
        /// Places children start through end-1 at row top y, each at its own desired width and the
        /// full row height, stepping x by that width plus a fixed gap.
        /// </summary>
        private void ArrangeLine(double y, Size lineSize, double boundsWidth, int start, int end)
        {
            UIElementCollection children = InternalChildren;
            double x = 0;
            var space = 0d;

            if (HorizontalContentAlignment == HorizontalAlignment.Center)
            {
                // For example, bounds 300 and a row of 200 give x = 50.
                x = (boundsWidth - lineSize.Width)/2;
            }
            else if (HorizontalContentAlignment == HorizontalAlignment.Right)
            {
                x = boundsWidth - lineSize.Width;
            }
            else if (HorizontalContentAlignment == HorizontalAlignment.Stretch && (int) children[start].DesiredSize.Width > 0)
            {
                // Stretch takes the first child's width as the width of every item, so it counts
                // how many fit across and spreads the leftover width between them while x stays 0.
                // For example, bounds 310 and width 100 give 3 items, 10 left over and a gap of 5.
                // The check that the width is above zero keeps the integer division from dividing
                // by zero.
                double childWidth = children[start].DesiredSize.Width;
                var itemsInLine = (int) boundsWidth/(int) childWidth;
                if (children.Count > itemsInLine)
                {
                    var itemsWidth = itemsInLine*childWidth;
                    space = itemsInLine > 1 ? (boundsWidth - itemsWidth)/(itemsInLine - 1) : 0;
                }
                else
                {
                    var itemsWidth = itemsInLine*childWidth;
                    space = itemsInLine > 1 ? (boundsWidth - itemsWidth)/(itemsInLine - 1) : 0;
                }
            }

            for (var i = start; i < end; i++)
            {
                UIElement child = children[i];

                child.Arrange(new Rect(x, y, child.DesiredSize.Width, lineSize.Height));
                x += child.DesiredSize.Width + space;
            }
        }
    }
}
