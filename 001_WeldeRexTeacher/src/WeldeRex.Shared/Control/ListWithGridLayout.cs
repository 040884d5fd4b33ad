/*
 * Lays out one templated view per item of a bindable collection in a grid with a fixed column
 * count, filling each row left to right. Replacing ItemsSource or changing ColumnCount rebuilds
 * all children, rows and columns through ReloadChildren. Changing RowHeight only resizes the rows
 * already present. Changing ItemTemplate triggers no rebuild, so it should be set before items
 * arrive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Xamarin.Forms;

namespace WeldeRex.Shared.Control
{
    public class ListWithGridLayout : Grid
    {
        /// <summary>
        /// Defaults to 10 columns and every change rebuilds the layout. ReloadChildren divides by
        /// this value, so it must be positive once the source has items.
        /// </summary>
        public static readonly BindableProperty ColumnCountProperty = BindableProperty.Create("ColumnCount",typeof(int), typeof(ListWithGridLayout), 10, BindingMode.TwoWay,null,(bindable,oldvalue,newvalue)=> ((ListWithGridLayout)bindable).ReloadChildren());
        public int ColumnCount
        {
            get => (int)GetValue(ColumnCountProperty);
            set
            {
                if (ColumnCount == value) return;
                SetValue(ColumnCountProperty, value);
                OnPropertyChanged();
            }
        }

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IEnumerable), typeof(ListWithGridLayout), null, BindingMode.TwoWay,null,
            (bindable,oldvalue,newvalue)=> 
            {
                // If the assigned source is itself an Element, it is parented to this layout
                // before the rebuild.
                if (newvalue is Element elem)
                {
                    elem.Parent = ((ListWithGridLayout)bindable);
                }
                ((ListWithGridLayout)bindable).ReloadChildren();
            });
        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set
            {
                if (Object.Equals(ItemsSource, value)) return;
                SetValue(ItemsSourceProperty, value);
                
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// This property has no change callback, so a new template shows only after the next
        /// ReloadChildren.
        /// </summary>
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create("ItemTemplate", typeof(DataTemplate), typeof(ListWithGridLayout), null, BindingMode.TwoWay);
        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set
            {
                if (Object.Equals(ItemTemplate, value)) return;
                SetValue(ItemTemplateProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Defaults to 40. The callback writes the new height onto existing rows without a rebuild,
        /// and only a rebuild applies the rule that a negative height means star rows.
        /// </summary>
        public static readonly BindableProperty RowHeightProperty = BindableProperty.Create("RowHeight", typeof(double), typeof(ListWithGridLayout), (double)40, BindingMode.TwoWay,null,
            (bindable,oldvalue,newvalue)=> {
                foreach (var row in (bindable as ListWithGridLayout).RowDefinitions)
                {
                    row.Height = (double)newvalue;
                }
            });
        public double RowHeight
        {
            get => (double)GetValue(RowHeightProperty);
            set
            {
                if (RowHeight == value) return;
                SetValue(RowHeightProperty, value);
                OnPropertyChanged();
            }
        }

        public ListWithGridLayout()
        {
            Padding = 0;
        }

        /// <summary>
        /// Old views are discarded, not reused, and a null source leaves the grid empty. Changes
        /// inside the same collection are not observed, so call this after mutating it.
        /// </summary>
        public void ReloadChildren()
        {
            Children.Clear();
            RowDefinitions.Clear();
            ColumnDefinitions.Clear();

            if (ItemsSource == null) return;

            for (int i  = 0; i < ColumnCount; i ++)
            {
                ColumnDefinitions.Add(new ColumnDefinition());
            }

            int col = 0;
            int row = -1;
            foreach (var item in ItemsSource)
            {
                // Row starts at -1, so the first item opens row 0. With 5 items and ColumnCount 2,
                // the cells are (0,0), (0,1), (1,0), (1,1) and (2,0), giving three row
                // definitions.
                if( col % ColumnCount == 0)
                {
                    row++;
                    col = 0;

                    // A negative RowHeight gives a default, star-sized row; any other value gives
                    // an absolute height.
                    if(RowHeight < 0)
                    {
                        RowDefinitions.Add(new RowDefinition());
                    } else {
                        RowDefinitions.Add(new RowDefinition { Height = RowHeight });
                    }
                }

                // A fresh view is created for each item. The template must produce a View, or the
                // next line throws.
                var view = ItemTemplate.CreateContent() as View;
                view.BindingContext = item;

                Grid.SetRow(view, row);
                Grid.SetColumn(view, col);

                Children.Add(view);

                col++;
            }
        }
    }
}
