/*
 * HItem pairs a view with its data, an index and a selection flag; HItemsViewEventArgs hands a
 * data object and a template view to event handlers.
 */
using System;
using Xamarin.Forms;

namespace WeldeRex.Shared.Control
{
    internal class HItem
    {
        internal int Index { get; set; }
        public bool IsSelected { get; set; }
        public View View { get; set; }
        public object Data { get; set; }
    }

    public class HItemsViewEventArgs : EventArgs
    {
        public object Data { get; set; }

        public View Template { get; set; }
    }
}
