namespace Beldera
{
    // Marker of the settings assets loaded by SingletonScriptable<T>.
    public interface ISingletonScriptable
    {
    }
}
