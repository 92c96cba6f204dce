/// <summary>
/// Event carrying the touched PartHandler; the parameterless constructor leaves it null.
/// </summary>
public class PartTouched : BelderaEvent<PartTouched>
{
    public PartHandler part;

    public PartTouched(PartHandler part)
    {
        this.part = part;    
    }

    public PartTouched()
    {
    }
}
