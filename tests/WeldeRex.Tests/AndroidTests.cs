/*
 * Drives the app through AppSession command strings (tap, press, back, intent, show) and checks
 * the text dump the device returns, in which each view line carries its renderer or effect tags in
 * braces. Each test uses either a fresh session that stops at the first screen, or one logged in
 * through AppSession.LogIn. A few tests go beyond the dump: one pushes a page it builds itself
 * through Device.Run, one reads the App's private _lessonCode by reflection, and one posts a
 * throwing action to the UI thread and then reads the exception report stored by StubServer.
 */
using System;
using System.Linq;
using System.Reflection;
using WeldeRex.Shared.Control;
using WeldeRex.Teacher;
using Xamarin.Forms;
using Xunit;

namespace WeldeRex.Tests
{
    // Issue 12: the Android head's renderers and effects, back button, start from another app, crash report.
    [Collection("app")]
    public class AndroidTests
    {
        [Fact]
        public void LoginEntriesHaveNoBorderAndSettingSwitchesCarryTheirTrackColours()
        {
            using (var app = new AppSession())
            {
                var screen = app.Run("tap 同 意", "show");
                // Splitting into lines and counting makes this check for exactly two NoBorderEntry
                // lines with the renderer tag; a plain Contains would also pass with one.
                Assert.Equal(2, screen.Split('\n').Count(l => l.Contains("NoBorderEntry") && l.EndsWith("{NoBorderEntryRenderer: no border, ime NoExtractUi}")));
                // "(missing)" is how the dump marks an Image whose source cannot be found, as the
                // gesture test shows; the first screen must have none.
                Assert.DoesNotContain("(missing)", screen);
                Assert.Contains("AnimateGridButton {AnimatableButtonEffect: touch}", screen);
                // press holds the touch down, so the dump lists the view under "held:" at its
                // pressed scale of 0.95.
                Assert.Contains("held: AnimateGridButton scale=0.95 {AnimatableButtonEffect: touch}", app.Run("press zc1.png"));
            }
            using (var app = AppSession.LogIn("13800000002"))
            {
                // While the rename item of the radial menu is held, the button reports the colour
                // #FFFF9D25.
                Assert.Contains("held: ColorChangableButton [Rename] color=#FFFF9D25 {AnimatableButtonEffect: touch}", app.Run("tap 三年级一班", "tap _menu", "press 名"));
                // After back and reopening the menu, the same button reports #FF3D3BD2, so the
                // held colour does not outlast the touch.
                Assert.Contains("ColorChangableButton [Rename] color=#FF3D3BD2 {AnimatableButtonEffect: touch}", app.Run("back", "tap _menu", "show"));
                var screen = app.Run("tap 设", "show");
                // Assert.Single requires exactly one SettingPage popup line after the tap.
                Assert.Single(screen.Split('\n'), l => l.StartsWith("popup SettingPage"));
                // Every switch must carry the same track and thumb colours; the doubled braces in
                // the interpolated string are literal braces.
                foreach (var name in new[] { "_soundSwitch", "_pushSwitch", "_wifiSwitch" })
                    Assert.Contains($"Switch [{name}] on {{ChangeColorSwitchEffect: track on #45BEF3 off #D4D4D4, thumb Multiply #FFFFFF}}", screen);
                screen = app.Run("tap 联系我们", "show");
                Assert.Contains("CustomEntry placeholder=\"电话\" {CustomEntryRenderer: background card1, ime Go}", screen);
                Assert.Contains("{CustomEditorRenderer: transparent background}", screen);
            }
        }

        [Fact]
        public void GestureGridReportsLongPressAndSingleTapAndMissingImagesAreMarked()
        {
            // A using declaration disposes the session when the method ends, after the page has
            // been popped.
            using var app = new AppSession();
            int longPresses = 0, taps = 0;
            // The grid is built here rather than by a page, so its two events can be counted
            // directly; its label gives press and tap a text target.
            var grid = new GestrueRecognizerGrid { StyleId = "_grid", Children = { new Label { Text = "按住" } } };
            grid.LongPressed += (s, e) => longPresses++;
            grid.SingleTapped += (s, e) => taps++;
            app.Run("tap 同 意");
            var slider = new TrackableSlider { ThumbColor = Color.Red, BarColor = Color.Orange };
            var shot = new SnapshotView { Effects = { new WeldeRex.Shared.Effect.SnapshotableEffect() } };
            // Device.Run runs the push on the device's UI thread; the page holds the grid, an
            // image whose file does not exist, the slider and the snapshot view.
            app.Device.Run(() => Application.Current.MainPage.Navigation.PushAsync(new ContentPage { Content = new StackLayout { Children = { grid, new Image { Source = "nosuch.png" }, slider, shot } } }));

            var screen = app.Run("show");
            Assert.Contains("TrackableSlider value=0 {TrackableSliderRenderer: thumb Multiply #FF0000, bar Multiply #FFA500}", screen); // colours set before the renderer
            Assert.Contains("GestrueRecognizerGrid [_grid] {GestrueRecognizerGridRenderer: touch}", screen);
            Assert.Contains("Image nosuch.png (missing)", screen);
            app.Run("press 按住");
            // A press counts only as a long press, never as a tap as well.
            Assert.Equal((1, 0), (longPresses, taps));
            app.Run("tap _grid");
            Assert.Equal((1, 1), (longPresses, taps));

            // The SnapshotableEffect attached to the view sets OnSnapshot while the page is shown.
            Assert.NotNull(shot.OnSnapshot);
            app.Device.Run(() => Application.Current.MainPage.Navigation.PopAsync());
            Assert.Null(shot.OnSnapshot); // the page is gone: no snapshot of its released view
        }

        /// <summary>
        /// Smallest ISnapshotable view: OnSnapshot is its only member, and the effect sets it and
        /// clears it.
        /// </summary>
        sealed class SnapshotView : ContentView, WeldeRex.Shared.Interface.ISnapshotable
        {
            public Func<string, bool> OnSnapshot { get; set; }
        }

        [Fact]
        public void BackClosesThePopupThenThePageAndSendsTheShelfToTheBack()
        {
            using (var app = AppSession.LogIn("13800000002"))
            {
                // Opens the SettingPage popup two levels deep, so that three backs can be traced.
                Assert.Contains("popup SettingPage", app.Run("tap 三年级一班", "tap _menu", "tap 设", "show"));
                var screen = app.Run("back", "show");
                Assert.DoesNotContain("popup", screen);
                Assert.StartsWith("page TheClassPage", screen);
                Assert.StartsWith("page ClassShowPage", app.Run("back", "show"));
                var output = app.Run("back", "show");
                // On the root page, back sends the app to the back instead of finishing it, and
                // the same page is still shown.
                Assert.StartsWith("app moved to the back\npage ClassShowPage", output);
            }
            using (var app = new AppSession())
            {
                app.Run("tap 不同意", "back");
                Assert.DoesNotContain("alert", app.Run("show")); // back cancels the open alert
                // Once the alert is gone and the first screen has been passed, back on the next
                // page finishes the activity.
                Assert.Contains("activity finished", app.Run("tap 同 意", "back"));
            }
        }

        [Fact]
        public void IntentWhileRunningStartsFromTheOtherApp()
        {
            using var app = new AppSession();
            // _lessonCode is private, so it is read by reflection from Application.Current.
            var lessonCode = typeof(App).GetField("_lessonCode", BindingFlags.NonPublic | BindingFlags.Instance);
            app.Run("intent");
            // An intent with no argument leaves the code as an empty string rather than null.
            Assert.Equal("", lessonCode.GetValue(Application.Current));
            app.Run("intent 12345");
            Assert.Equal("12345", lessonCode.GetValue(Application.Current));
        }

        [Fact]
        public void CrashOnTheUiThreadReachesTheCrashStore()
        {
            using var app = AppSession.LogIn("13800000002");
            // Post only queues the throwing action; the following Run with an empty command lets
            // it run, and it returns the error line.
            app.Device.Post(() => throw new InvalidOperationException("强制异常"));
            Assert.Contains("error: 强制异常", app.Run(""));
            // Single requires exactly one stored exception report.
            var report = app.Server.State.Exceptions.Single();
            // The report fields are checked as one tuple: platform, type, the logged-in user's id,
            // the device model and the version code.
            Assert.Equal(("A", "1", "1002", "Nexus 5", "23"), (report["platform"], report["type"], report["user_id"], report["device_model"], report["version_code"]));
            Assert.StartsWith("强制异常\n", report["data"]);
        }
    }
}
