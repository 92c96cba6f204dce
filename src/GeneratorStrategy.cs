/*
 * Abstract asset base for terrain generation strategies, which implement newPart and
 * StrategyUpdate and reach the level's terrain and the player's MotionControl through protected
 * properties.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Generator strategy", menuName = "Beldera/Terrain strategy/generator")]
public abstract class GeneratorStrategy : ScriptableObject
{
    private MotionControl _player;

    protected TerrainGenerator terrain
    {
        get { return Level.Instance.terrain; }
    }
    protected MotionControl player
    {
        get
        {
            // The player's component is cached after the first lookup, while terrain is read each
            // time.
            if (_player == null)
                _player = Level.Instance.player.GetComponent<MotionControl>();
            return _player;
        }
    }

    public abstract void newPart();

    public abstract void StrategyUpdate();
}
