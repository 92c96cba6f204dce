// Marker of the events that LevelOperations carries.
public interface IBelderaEvent
{
}
