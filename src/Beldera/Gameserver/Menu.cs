/*
 * Declares an empty Menu class that has no fields or methods.
 */
namespace Beldera.Gameserver
{
    public class Menu
    {
    }
}
