using UnityEngine;
using Beldera.Persist;

/// <summary>
/// The first run: until tutorialDoneKey is stored, the run starts with the intro (its cube script, camera and
/// the gesture to make), then the tutorial cubes. The tutorial is done when the runner, after the intro's
/// gesture, reaches floorsToFinish floors or the run ends: the key is stored, tricks score and the pieces come at
/// random.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    public const string tutorialDoneKey = "tutorialDoneKey";
    public static TutorialManager instance;

    public bool tutorialDone;
    public Behaviour trickManager;
    public PrescriptedStrategy cubesInTutorial;
    public IntroSetup intro = new IntroSetup();
    public int floorsToFinish = 2;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        tutorialDone = PersistData.Instance.Get<int>(tutorialDoneKey, 0) != 0;
        if (tutorialDone)
            return;
        intro.StartTutorial(this);
        LevelOperations.Instance.subscribe<MaxFloorIncreased>(floorReached);
        LevelOperations.Instance.subscribe<EndGame>(runEnded);
    }

    void floorReached(MaxFloorIncreased e)
    {
        if (!intro.introActive && e.floor >= floorsToFinish)
            finish();
    }

    void runEnded()
    {
        if (!intro.introActive)
            finish();
    }

    void finish()
    {
        if (tutorialDone)
            return;
        tutorialDone = true;
        PersistData.Instance.Set(tutorialDoneKey, 1);
        trickManager.enabled = true;
        Level.Instance.terrain.setStrategy(null);
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }
}
