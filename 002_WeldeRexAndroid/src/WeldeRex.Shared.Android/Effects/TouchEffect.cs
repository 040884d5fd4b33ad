/*
 * Lets shared code save an element's native container as a PNG file. On attach, the capture method
 * is assigned to the element's OnSnapshot delegate, but only if the element implements
 * ISnapshotable and carries the shared SnapshotableEffect. Detaching clears that delegate. A
 * capture draws the container into a full-size bitmap, scales it to 30%, writes the file and
 * returns whether compression succeeded.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace WeldeRex.Shared.Android.Effects
{
    public class SnapshotableEffect : PlatformEffect
    {
        /// <summary>
        /// Native container cached at attach time and used by every later capture.
        /// </summary>
        global::Android.Views.ViewGroup uiView;
        protected override void OnAttached()
        {
            uiView = Container;
            if (Element is Shared.Interface.ISnapshotable snapshotable)
            {
                var effect = Element.Effects.FirstOrDefault(e => e is WeldeRex.Shared.Effect.SnapshotableEffect) as WeldeRex.Shared.Effect.SnapshotableEffect;
                if (effect != null && uiView != null)
                {
                    snapshotable.OnSnapshot = SnapshotableEffect_Snapshot;
                }
            }
        }

        protected override void OnDetached()
        {
            var snapshotable = Element as Shared.Interface.ISnapshotable;
            if (snapshotable != null)
                snapshotable.OnSnapshot = null;
        }

        private bool SnapshotableEffect_Snapshot(string file)
        {

            if (uiView == null)
                return false;

            int height = uiView.Height;
            // A ScrollView's height covers only its visible part, so the children's heights are
            // summed to capture all of the content. Each child is also painted white, and that
            // background stays after the capture.
            if (uiView is global::Android.Widget.ScrollView)
            {
                int totalHeight = 0;
                var view = uiView as global::Android.Widget.ScrollView;
                for (int i = 0; i < view.ChildCount; i++)
                {
                    var child = view.GetChildAt(i);
                    totalHeight += child.Height;
                    child.SetBackgroundColor(global::Android.Graphics.Color.White);
                }
                height = totalHeight;
            }
            // Argb8888 uses four bytes per pixel, so a 1080 x 3000 view takes about 13 MB before
            // scaling.
            var bitmap = global::Android.Graphics.Bitmap.CreateBitmap(uiView.Width,
                                            height, global::Android.Graphics.Bitmap.Config.Argb8888);
            var canvas = new global::Android.Graphics.Canvas(bitmap);
            uiView.Draw(canvas);
            try
            {
                // An existing file is deleted first, and FileMode.Create then writes a fresh one.
                if (System.IO.File.Exists(file))
                    System.IO.File.Delete(file);
                bool success = false;
                using (var stream = new System.IO.FileStream(file, System.IO.FileMode.Create))
                {
                    var matrix = new global::Android.Graphics.Matrix();
                    // Scaling by 0.3 with filtering shrinks each side to 30%, e.g. 1080 x 3000
                    // becomes 324 x 900. PNG is lossless, so the quality argument of 100 has no
                    // effect.
                    matrix.PostScale(0.3f, 0.3f);
                    var newBitmap = global::Android.Graphics.Bitmap.CreateBitmap(bitmap, 0, 0, uiView.Width, height, matrix, true);
                    success = newBitmap.Compress(global::Android.Graphics.Bitmap.CompressFormat.Png, 100, stream);
                    newBitmap.Recycle();
                }
                return success;
            }
            catch (Exception)
            {

            }
            finally
            {
                // Runs on both success and failure, so the full-size bitmap's native memory is
                // always released. Exceptions while writing lead to the final false.
                canvas.Dispose();
                bitmap.Recycle();
            }

            return false;
        }
    }
}
