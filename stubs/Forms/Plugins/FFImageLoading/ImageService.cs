// Stands in for FFImageLoading's ImageService and Config.Configuration (the app only initializes them).
using FFImageLoading.Config;

namespace FFImageLoading
{
    public partial class ImageService
    {
        public static ImageService Instance { get; } = new ImageService();
        public Configuration Config { get; private set; } = new Configuration();
        /// <summary>
        /// Here Initialize only stores the configuration, while FFImageLoading's Initialize also
        /// sets up its caches and loaders from it.
        /// </summary>
        public void Initialize(Configuration configuration) => Config = configuration;
    }
}

namespace FFImageLoading.Config
{
    public partial class Configuration
    {
        public bool VerboseLogging { get; set; }
        public bool VerbosePerformanceLogging { get; set; }
        public bool VerboseMemoryCacheLogging { get; set; }
        public bool VerboseLoadingCancelledLogging { get; set; }
    }
}
