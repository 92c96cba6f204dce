namespace Beldera.Gameserver.GameService
{
    // The player's Google Play Games account.
    public class AndroidData : PlatformData
    {
        public AndroidData()
        {
            platform = Platform.GameService;
        }
    }
}
