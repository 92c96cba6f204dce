namespace Beldera.Gameserver
{
    // The player's account on one platform, kept in User.platformData.
    public class PlatformData
    {
        public Platform platform;
        public string id;

        public virtual string accessToken
        {
            get { return null; }
        }
    }
}
