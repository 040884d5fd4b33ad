/*
 * Turns long presses and confirmed single taps on a GestrueRecognizerGrid into calls to its
 * OnLongPress and OnSingleTap methods. The renderer feeds its Touch and GenericMotion events to
 * its own GestureDetector. Before each event it stores the sender, which is the renderer itself,
 * in the listener's CurrentObj so the listener can reach Element. The listener checks both types
 * before calling the element and always falls through to the base handler.
 */
using Android.Content;
using Android.Views;
using WeldeRex.Shared.Control;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace WeldeRex.Shared.Android.Renderers
{
    public class GestrueRecognizerGridRenderer : VisualElementRenderer<Grid>
    {
        /// <summary>
        /// Each renderer creates its own listener and detector in the constructor, so gesture state
        /// such as a pending tap is never shared between grids.
        /// </summary>
        private GestrueRecognizerGridListenter _listenter;

        private GestureDetector _detector;

        public GestrueRecognizerGridRenderer(Context context) : base(context)
        {
            _listenter = new GestrueRecognizerGridListenter();
            _detector = new GestureDetector(_listenter);
        }
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Grid> e)
        {
            base.OnElementChanged(e);

            base.OnElementChanged(e);
            // Handlers are removed when the element goes away and added when the first element
            // arrives. Swapping one element for another keeps the existing subscription, so it is
            // never doubled.
            if (e.NewElement == null)
            {
                GenericMotion -= GestrueRecognizerGridRenderer_GenericMotion;
                Touch -= GestrueRecognizerGridRenderer_Touch;
            }
            if (e.OldElement == null)
            {
                GenericMotion += GestrueRecognizerGridRenderer_GenericMotion;
                Touch += GestrueRecognizerGridRenderer_Touch;
            }
        }

        private void GestrueRecognizerGridRenderer_GenericMotion(object sender, GenericMotionEventArgs e)
        {
            // CurrentObj must be set before OnTouchEvent, because the listener reads it when the
            // detector calls back.
            _listenter.CurrentObj = sender;
            _detector.OnTouchEvent(e.Event);
        }

        private void GestrueRecognizerGridRenderer_Touch(object sender, TouchEventArgs e)
        {
            _listenter.CurrentObj = sender;
            _detector.OnTouchEvent(e.Event);
        }
    }

    public class GestrueRecognizerGridListenter : GestureDetector.SimpleOnGestureListener
    {
        public object CurrentObj { get; set; }

        public override void OnLongPress(MotionEvent e)
        {
            var renderer = CurrentObj as GestrueRecognizerGridRenderer;
            if (renderer == null)
            {
                base.OnLongPress(e);
                return;
            }

            var control = renderer.Element as GestrueRecognizerGrid;
            if (control == null)
            {
                base.OnLongPress(e);
                return;
            }

            control.OnLongPress();
            base.OnLongPress(e);
        }

        /// <summary>
        /// GestureDetector calls this only after the double-tap timeout passes with no second tap,
        /// so single taps are reported after a short delay.
        /// </summary>
        public override bool OnSingleTapConfirmed(MotionEvent e)
        {
            var renderer = CurrentObj as GestrueRecognizerGridRenderer;
            if (renderer == null)
            {
                return base.OnSingleTapConfirmed(e);
            }

            var control = renderer.Element as GestrueRecognizerGrid;
            if (control == null)
            {
                return base.OnSingleTapConfirmed(e);
            }

            control.OnSingleTap();
            return base.OnSingleTapConfirmed(e);
        }
    }
}
