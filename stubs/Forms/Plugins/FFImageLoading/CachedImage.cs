// Stands in for FFImageLoading.Forms' CachedImage (an image view with a source, aspect and a list of transformations);
// like the loader, it reads a stream source once when it is set, and disposes of the stream.
using System.Collections.Generic;
using System.Threading;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public partial class CachedImage : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(CachedImage),
            propertyChanged: (b, o, n) => Load(n as StreamImageSource));
        public static readonly BindableProperty AspectProperty = BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(CachedImage), Aspect.AspectFit);

        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
        public List<ITransformation> Transformations { get; set; } = new List<ITransformation>();

        static void Load(StreamImageSource source)
        {
            using (source?.Stream?.Invoke(CancellationToken.None).Result) { }
        }
    }
}
