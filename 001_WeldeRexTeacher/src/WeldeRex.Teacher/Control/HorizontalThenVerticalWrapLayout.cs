/*
 * Arranges its visible children left to right and starts a new row when the next child would pass
 * the available width or when it meets a CustomLabel whose text is "\n". Every child is measured
 * at its unconstrained natural size. Measuring and arranging are separate passes: OnSizeRequest
 * asks GetLayoutInfo for an estimated total size, while LayoutChildren places each child and
 * tracks the tallest child of the current row in the maxHeight field. Measurements are cached per
 * constraint size, and the cache is emptied whenever the layout is invalidated, including when
 * either spacing property changes.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using WeldeRex.Shared.Interface;
using WeldeRex.Shared.Control;

namespace WeldeRex.Teacher
{
    public class HorizontalThenVerticalWrapLayout : Layout<View>
    {
        /// <summary>
        /// Vertical gap added between rows; the default is 2. A change invalidates the layout,
        /// which also empties the measurement cache.
        /// </summary>
        public static readonly BindableProperty RowSpacingProperty =
            BindableProperty.Create("RowSpacing", typeof(double), typeof(HorizontalThenVerticalWrapLayout), defaultValue: 2.0,
                                    propertyChanged: (bindable, oldvalue, newvalue) =>
                                    {
                                        ((HorizontalThenVerticalWrapLayout)bindable).InvalidateLayout();
                                    });

        // Spacing between items.
        public double RowSpacing
        {
            get { return (double)GetValue(RowSpacingProperty); }
            set
            {
                // Assigning an equal value does nothing, so no PropertyChanged is raised.
                if (RowSpacing == value)
                    return;

                SetValue(RowSpacingProperty, value);
                OnPropertyChanged(nameof(RowSpacing));
            }
        }

        // Spacing between items.
        public static readonly BindableProperty ColumnSpacingProperty =
            BindableProperty.Create("ColumnSpacing", typeof(double), typeof(HorizontalThenVerticalWrapLayout), defaultValue: 0.0,
                                    propertyChanged: (bindable, oldvalue, newvalue) =>
                                    {
                                        ((HorizontalThenVerticalWrapLayout)bindable).InvalidateLayout();
                                    });


        public double ColumnSpacing
        {
            get { return (double)GetValue(ColumnSpacingProperty); }
            set
            {
                if (ColumnSpacing == value)
                    return;

                SetValue(ColumnSpacingProperty, value);
                OnPropertyChanged(nameof(ColumnSpacing));
            }
        }
        /// <summary>
        /// Tallest child seen so far on the row being arranged; reset to 0 at each row break and at
        /// the start of every arrange pass.
        /// </summary>
        double maxHeight;

        /// <summary>
        /// Keyed by the exact width and height constraints passed to GetLayoutInfo;
        /// InvalidateLayout empties it.
        /// </summary>
        Dictionary<Size, LayoutInfo> layoutInfoCache = new Dictionary<Size, LayoutInfo>();

        protected override SizeRequest OnSizeRequest(double widthConstraint, double heightConstraint)
        {
            // With unlimited width there is nothing to wrap against, so the layout requests zero
            // size.
            if (double.IsInfinity(widthConstraint))
            {
                return new SizeRequest();
            }
            // Get information about the layout
            var layoutInfo = GetLayoutInfo(widthConstraint, heightConstraint);

            // Return a SizeRequest with that information
            if (layoutInfo.VisibleChildCount == 0)
            {
                return new SizeRequest();
            }

            return new SizeRequest(new Size(layoutInfo.TotoalWidth, layoutInfo.TotoalHeight));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            ChangeLayoutChildren(x, y, width, height);
        }

        void ChangeLayoutChildren(double x, double y, double width, double height)
        {
            double xChild = x;
            double yChild = y;
            maxHeight = 0;

            foreach (View child in Children)
            {

                if (child.IsVisible)
                {
                    // Children are measured without limits, so each one keeps its natural width
                    // and is never shrunk to fit a row.
                    var request = child.GetSizeRequest(double.PositiveInfinity, double.PositiveInfinity);

                    // The child would run past the right edge, so it moves to the start of the
                    // next row, below the tallest child of the row just closed.
                    if ((xChild + request.Request.Width) > width)
                    {
                        xChild = x;
                        yChild += RowSpacing + maxHeight;
                        maxHeight = 0;
                    }

                    // A "\n" label forces a break of its own and is then placed at the start of
                    // the new row like any other child.
                    if (child is CustomLabel && (child as CustomLabel).Text == "\n")
                    {
                        xChild = x;
                        yChild += RowSpacing + maxHeight;
                        maxHeight = 0;
                    }

                    maxHeight = Math.Max(maxHeight, request.Request.Height);

                    LayoutChildIntoBoundingRegion(child, new Rectangle(new Point(xChild, yChild),
                                                        new Size(request.Request.Width, request.Request.Height)));

                    // ColumnSpacing is added after every placed child, so it only ever separates
                    // neighbours on the same row.
                    xChild += ColumnSpacing + request.Request.Width;
                }
            }
        }

        LayoutInfo GetLayoutInfo(double width, double height)
        {
            // Did we precalculate it?
            var layoutSize = new Size(width, height);

            if (layoutInfoCache.ContainsKey(layoutSize))
            {
                return layoutInfoCache[layoutSize];
            }

            int visibleChildCount = 0;
            Size totalSize = new Size();
            int rows = 1;

            var currentWidth = 0.0;

            var layoutInfo = new LayoutInfo();

            bool isNewLine = false;

            foreach (View child in Children)
            {
                if (child.IsVisible)
                {
                    visibleChildCount++;

                    var request = child.GetSizeRequest(double.PositiveInfinity, double.PositiveInfinity);

                    // Unlike the arrange pass, this width test adds ColumnSpacing before the child
                    // as well.
                    if ((currentWidth + ColumnSpacing + request.Request.Width) > width)
                    {
                        rows++;
                        currentWidth = ColumnSpacing + request.Request.Width;
                        totalSize.Width = width;
                    }
                    else
                    {
                        currentWidth += ColumnSpacing + request.Request.Width;
                    }

                    // Each "\n" label adds two to the row count and restarts the running width;
                    // the row count is lowered by one at the end if any such label was seen.
                    if (child is CustomLabel && (child as CustomLabel).Text == "\n")
                    {
                        isNewLine = true;
                        rows++;
                        rows++;
                        currentWidth = 0;
                        totalSize.Width = width;
                    }

                    totalSize.Height = Math.Max(totalSize.Height, request.Request.Height);

                }
            }
            if (visibleChildCount != 0)
            {
                if (isNewLine)
                {
                    rows--;
                }

                // The row height comes from measuring the text "L" at the Large named font size,
                // not from the children; the tallest-child value gathered in the loop is replaced
                // here.
                totalSize.Height = DependencyService.Get<ITextMeter>().MeasureLabelTextWidth("L", Device.GetNamedSize(NamedSize.Large, typeof(Label))).Height;

                // Once any row has wrapped, the width is the full constraint; otherwise it is the
                // summed width of the single row.
                layoutInfo.TotoalWidth = Math.Max(totalSize.Width, currentWidth);
                // For example, with rows = 2, a measured row height of 20 and RowSpacing 2, the
                // result is 20 × 3 + 2 × 2 = 64.
                layoutInfo.TotoalHeight = totalSize.Height * (rows + 1) + RowSpacing * rows;
                layoutInfo.VisibleChildCount = visibleChildCount;
            }

            return layoutInfo;
        }

        protected override void InvalidateLayout()
        {
            base.InvalidateLayout();
            // Clearing the cache here keeps later measurements from reusing results computed for
            // old children or old spacing.
            layoutInfoCache.Clear();
        }

        /// <summary>
        /// Result of one measurement pass, used by OnSizeRequest.
        /// </summary>
        struct LayoutInfo
        {
            public LayoutInfo(int visibleChildCount, double totoalWidth, double totoalHeight) : this()
            {
                VisibleChildCount = visibleChildCount;
                TotoalWidth = totoalWidth;
                TotoalHeight = totoalHeight;
            }

            public int VisibleChildCount { set; get; }
            public double TotoalWidth { set; get; }
            public double TotoalHeight { set; get; }
        }
    }



}
