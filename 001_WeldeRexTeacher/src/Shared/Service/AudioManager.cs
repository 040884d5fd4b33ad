namespace WeldeRex.Shared.Service
{
    // The app plays no background music yet, so there is nothing to stop.
    public class AudioManager
    {
        public static AudioManager Manager { get; } = new AudioManager();

        public void StopBackgroundMusic()
        {
        }
    }
}
