using WeldeRex.Shared.Android.Effects;
using WeldeRex.Shared.Android.Renderers;
using WeldeRex.Shared.Control;
using Xamarin.Forms;

[assembly: ExportRenderer(typeof(CustomEntry), typeof(CustomEntryRenderer))]
[assembly: ExportRenderer(typeof(Editor), typeof(CustomEditorRenderer))]
[assembly: ExportRenderer(typeof(Frame), typeof(CustomFrameRenderer))]
[assembly: ExportRenderer(typeof(ProgressBar), typeof(CustomProgressBarRenderer))]
[assembly: ExportRenderer(typeof(GestrueRecognizerGrid), typeof(GestrueRecognizerGridRenderer))]
[assembly: ExportRenderer(typeof(TrackableSlider), typeof(TrackableSliderRenderer))]
[assembly: ResolutionGroupName("WeldeRex")]
[assembly: ExportEffect(typeof(AnimatableButtonEffect), nameof(AnimatableButtonEffect))]
[assembly: ExportEffect(typeof(ChangeColorSwitchEffect), nameof(ChangeColorSwitchEffect))]
[assembly: ExportEffect(typeof(LabelUnderlineEffectDroid), "LabelUnderlineEffect")]
[assembly: ExportEffect(typeof(SnapshotableEffect), nameof(SnapshotableEffect))]
