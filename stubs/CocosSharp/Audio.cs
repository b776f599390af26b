// Stand-in for CocosDenshion's audio engine: this phone plays no sound.
namespace CocosDenshion
{
    public class CCSimpleAudioEngine
    {
        public static CCSimpleAudioEngine SharedEngine { get; } = new CCSimpleAudioEngine();

        public void StopBackgroundMusic(bool releaseData = false)
        {
        }
    }
}
