// Plain stand-in for the app's audio player: the app plays no background music, so there is nothing to stop.
namespace WeldeRex.Shared.Service
{
    public class AudioManager
    {
        /// <summary>
        /// One instance shared by all callers.
        /// </summary>
        public static AudioManager Manager { get; } = new AudioManager();

        /// <summary>
        /// Calling it at any time has no effect.
        /// </summary>
        public void StopBackgroundMusic()
        {
        }
    }
}
