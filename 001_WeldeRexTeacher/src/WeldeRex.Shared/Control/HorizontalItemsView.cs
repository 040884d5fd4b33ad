/*
 * Shows a horizontally scrolling row of views, one per item, each built from ItemTemplate and
 * bound to its item, and tracks per-item selection. Setting ItemsSource or ItemTemplate calls
 * SetItemTemplate, which adds each item through AddItem and DoAdd. DoAdd records each item as an
 * HItem in _items and appends its view to the inner StackLayout. An INotifyCollectionChanged
 * source keeps the row in sync through OnItemsChanged. A tap on an item view toggles its selection
 * and raises ItemSelected or ItemUnSelected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

using Xamarin.Forms;

namespace WeldeRex.Shared.Control {
    public class HorizontalItemsView : ContentView {

		#region ItemsSource

		/// <summary>
		/// Its change callback rebuilds the row from the new sequence.
		/// </summary>
		public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create (
			"ItemsSource",
			typeof(IEnumerable),
			typeof(HorizontalItemsView),
			default(IEnumerable),
			BindingMode.OneWay,
			propertyChanged: ItemsSourcePropertyChanged
		);

		public IEnumerable ItemsSource {
			get { return (IEnumerable)GetValue (ItemsSourceProperty); }
			set {
				if (object.Equals (ItemsSource, value))
					return;
				
				SetValue (ItemsSourceProperty, value);
				OnPropertyChanged ("ItemsSource");
			}
		}

		/// <summary>
		/// The old source is unhooked and every view and entry is dropped before the new source is
		/// hooked and enumerated. A source that does not implement INotifyCollectionChanged makes
		/// the cast throw; the exception is only logged, so its items are still shown once but
		/// later changes to it are not tracked.
		/// </summary>
		static void ItemsSourcePropertyChanged (BindableObject bindable, object oldValue, object newValue) {
			var view = (HorizontalItemsView)bindable;

			if (oldValue != null) {
				try {
					((INotifyCollectionChanged)oldValue).CollectionChanged -= view.OnItemsChanged;
				} catch (Exception ex) {
					MakeExceptionMessage (ex);
				}
				// The clearing happens only when there was an old source, so the first assignment
				// fills an empty row.
				view._stackLayout.Children.Clear ();
				view._items.Clear ();
			}

			if (newValue != null) {
				try {
					((INotifyCollectionChanged)newValue).CollectionChanged += view.OnItemsChanged;
				} catch (Exception ex) {
					MakeExceptionMessage (ex);
				}
			}

			view.SetItemTemplate ();

		}

		#endregion

		#region ItemTemplate

		public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create (
			"ItemTemplate",
			typeof(DataTemplate),
			typeof(HorizontalItemsView),
			default(DataTemplate),
			BindingMode.TwoWay,
			propertyChanged: ItemTemplatePropertyChanged
		);

		public DataTemplate ItemTemplate {
			get { return (DataTemplate)GetValue (ItemTemplateProperty); }
			set {
				if (object.Equals (ItemTemplate, value))
					return;
				
				SetValue (ItemTemplateProperty, value);
				OnPropertyChanged ("ItemTemplate");
			}
		}

		/// <summary>
		/// Items already present are skipped by AddItem, so a new template is used only for items
		/// not yet shown, while their existing views stay as they were built.
		/// </summary>
		static void ItemTemplatePropertyChanged (BindableObject bindable, object oldValue, object newValue) {
			var view = (HorizontalItemsView)bindable;
			view.SetItemTemplate ();
		}
		#endregion

		#region MultiSelection

		public bool MultiSelection {
			get { return _multiSelection; }
			set {
				if (_multiSelection == value)
					return;
				
				_multiSelection = value; OnPropertyChanged ("MultiSelection"); 
			}
		}
		#endregion

		#region Events

		public event HItemsViewItemTEventHandler ItemSelected;
		public event HItemsViewItemTEventHandler ItemUnSelected;
		#endregion

		#region Properties
		/// <summary>
		/// Filters the stored entries by their selection flag; with nothing selected the result is
		/// an empty array.
		/// </summary>
		public object[] SelectedItems {
			get { return _items.Values.Where (x => x.IsSelected).Select (x => x.Data).ToArray (); }
		}
		public View[] SelectedViews {
			get { return _items.Values.Where (x => x.IsSelected).Select (x => x.View).ToArray (); }
		}

		public Color SelectionBackgroundColor {
			get { return _selectionBackgroundColor; }
			set {
				if (_selectionBackgroundColor == value)
					return;
				
				_selectionBackgroundColor = value; OnPropertyChanged ("SelectionBackgroundColor"); 
			}
		}
		#endregion

		#region Fields
		/// <summary>
		/// Supplies the dictionary keys and is never reset, not even when the row is cleared, so
		/// keys stay unique. For example, three adds give keys 0, 1 and 2; removing key 1 and
		/// adding again gives key 3.
		/// </summary>
		int _itemIndex;
		Dictionary<int, HItem> _items = new Dictionary<int, HItem> ();
		ScrollView _scrollView;
		StackLayout _stackLayout;
		bool _multiSelection;
		Color _selectionBackgroundColor;
		#endregion

		#region Constructor
		public HorizontalItemsView () {
			InitView ();
		}
		#endregion

		#region Item Actions 
		/// <summary>
		/// Returns false when an equal item (by Equals) is already shown. A null item is never
		/// found by IsExists, so each null passed in is added again.
		/// </summary>
		public bool AddItem (object data) {
			bool res = false;
			if (!IsExists (data)) {
				DoAdd (data);
				res = true;
			}

			return res;
		}

		public bool ItemIsSelected (object item) {
			var itm = _items.Values.FirstOrDefault (x => Equals (x.Data, item));
			return itm != null && itm.IsSelected;
		}

		public bool ItemIsSelected (View item) {
			var itm = GetItemFromView (item);
			return itm != null && itm.IsSelected;
		}

		/// <summary>
		/// Removes the first entry whose data equals the argument, taking its view out of the stack
		/// and its key out of the dictionary.
		/// </summary>
		public bool RemoveItem (object data) {
			bool res = false;
			if (!IsExists (data))
				return res;
			
			var item = _items.Values.First (x => Equals (x.Data, data));

			_stackLayout.Children.Remove (item.View);
			_items.Remove (item.Index);

			return true;
		}

		public void SelectItem (object item) {
			var itm = _items.Values.FirstOrDefault (x => Equals (x.Data, item));
			if (itm != null)
				SelectItem (itm.View);
		}

		/// <summary>
		/// In single-selection mode every selected item is cleared before the lookup, so a view
		/// that is not an item still clears the current selection.
		/// </summary>
		public void SelectItem (View view) {
			if (!MultiSelection) {
				UnselectAll ();
			}

			HItem holder = GetItemFromView (view);
			if (holder != null) {
				holder.IsSelected = true;
				holder.View.BackgroundColor = SelectionBackgroundColor;
			}
		}

		public void UnselectItem (object item) {
			var itm = _items.Values.FirstOrDefault (x => Equals (x.Data, item));
			if (itm != null)
				UnselectItem (itm.View);
		}

		/// <summary>
		/// The background goes to Transparent regardless of the color it had before selection.
		/// </summary>
		public void UnselectItem (View view) {
			HItem holder = GetItemFromView (view);
			if (holder != null) {
				holder.IsSelected = false;
				holder.View.BackgroundColor = Color.Transparent;
			}
		}

		#endregion

		#region Internal Methodes

		HItem GetItemFromView (View view) {
			return _items.Values.FirstOrDefault (x => x.View == view);
		}

		bool IsExists (object data) {
			return data != null && _items.Values.Any (x => Equals (x.Data, data));
		}

		/// <summary>
		/// Needs a non-null ItemTemplate whose content is a View. The tap recognizer sits on the
		/// template root, so that root arrives as sender in RaiseItemSelectedChanged and is the key
		/// GetItemFromView searches for.
		/// </summary>
		void DoAdd (object data) {
			var template = (View)ItemTemplate.CreateContent ();
			template.SetValue (BindingContextProperty, data);
			TapGestureRecognizer tap = new TapGestureRecognizer ();
			tap.Tapped += RaiseItemSelectedChanged;
			template.GestureRecognizers.Add (tap);
			var item = new HItem { 
				Index = _itemIndex++,
				Data = data,
				View = template,
			};
			_items.Add (item.Index, item);
			_stackLayout.Children.Add (template);
		}

		void InitView () {
			_stackLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
			_scrollView = new ScrollView {
				HorizontalOptions = LayoutOptions.Fill,
				Orientation = ScrollOrientation.Horizontal,
				Content = _stackLayout };

			Content = _scrollView;
		}

		void UnselectAll () {
			foreach (var itm in _items.Values) {
				if (itm.IsSelected)
					UnselectItem (itm.View);
			}
		}

		/// <summary>
		/// Does nothing until both a template and a source are set.
		/// </summary>
		void SetItemTemplate () {
			if (ItemTemplate == null || ItemsSource == null)
				return;

			foreach (object item in ItemsSource) {
				AddItem (item);
			}
		}
		#endregion

		#region Notification Raisers

		/// <summary>
		/// Removals run before additions. For Replace and Move the new items are appended at the
		/// end of the row, so their old position is not kept. Reset carries no item lists, so the
		/// row is cleared and rebuilt from ItemsSource.
		/// </summary>
		void OnItemsChanged (object sender, NotifyCollectionChangedEventArgs e) {
			if (e.OldItems != null) {
				foreach (object item in e.OldItems) {
					RemoveItem (item);
				}
			}

			if (e.NewItems != null) {
				foreach (object item in e.NewItems) {
					AddItem (item);
				}
			}

			if (e.Action == NotifyCollectionChangedAction.Reset) {
				_stackLayout.Children.Clear ();
				_items.Clear ();
				SetItemTemplate ();
			}
		}

		/// <summary>
		/// Toggles the tapped item: a selected one is unselected and ItemUnSelected fires;
		/// otherwise it is selected and ItemSelected fires.
		/// </summary>
		void RaiseItemSelectedChanged (object sender, EventArgs e) {
			View view = (View)sender;
			HItem holder = GetItemFromView (view);

			HItemsViewEventArgs args = new HItemsViewEventArgs {
				Template = holder.View,
				Data = holder.Data
			};
			if (ItemIsSelected (args.Template)) {
				UnselectItem (args.Template);
				if (ItemUnSelected != null)
					ItemUnSelected (this, args);

			} else {
				SelectItem (args.Template);
				if (ItemSelected != null)
					ItemSelected (this, args);
			}
		}


		/// <summary>
		/// Writes the failure text and the exception message to the console; nothing is rethrown.
		/// </summary>
		static void MakeExceptionMessage (Exception ex) {
			string exceptionMessage = "An EXCEPTION occured while converting ItemsSource.";
			string exceptionSolution = "Are you sure your collection is implementing the INotifyCollectionChanged interface ?";
			string exceptionMessageText = "Message is:";
			Console.WriteLine (string.Format ("{0}{1}{2}{3}{4}{5}", exceptionMessage, Environment.NewLine, exceptionSolution, Environment.NewLine, exceptionMessageText, ex.Message));
		}
		#endregion

	}
}
