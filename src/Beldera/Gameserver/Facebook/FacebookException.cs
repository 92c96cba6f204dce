/*
 * A GameServerException subtype for Facebook that carries only a message.
 */
namespace Beldera.Gameserver.Facebook
{
    public class FacebookException : GameServerException
    {
        public FacebookException(string message) : base(message)
        {
        }
    }
}
