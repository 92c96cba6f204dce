/*
 * Level singleton holding tower geometry, generation tuning and references to the player, terrain,
 * camera and gesture root. Awake derives the radius and angle step from circleSteps and
 * blockHeight, and links the player's MotionControl and the gesture root to each other. Losing
 * focus or being paused during play presses the pause button.
 */
using UnityEngine;
using Gesturator;

public class Level : Singleton<Level, DestroyOnLoad>
{
    public GlobalSettings settings;
    public string levelName = "Default Level name";
    public int levelNumber = 1;
    public int circleSteps = 30;
    public float blockHeight = 1;
    public float blockTickness = 1;
    public float blockDrag = 5;
    public float startBlockSpeed = 8;
    public float spawnSpeed = 2;
    public int flatFrequency = 2;
    public int maxComplexity = 3;
    public float radius = 4.7f;
    public UnityEngine.UI.Button pauseButton;

    public GameObject cube;
    public GameObject cubeParticlePrefab;
    public GesturatorRoot gesturator;

    public GameObject player;

    MotionControl mc;

    [HideInInspector]
    public MotionControl Mc
    {
        // Lazily finds the player's MotionControl and wires its gesture root on first use.
        get
        {
            if(mc == null && player != null)
            {
                mc = player.GetComponent<MotionControl>();
                mc.gesture = gesturator;
            }
            return mc;
        }
        set
        {
            mc = value;
        }
    }

    public Transform playerTr;

    public TerrainGenerator terrain;
    public GameObject cam;

    public LayerMask stayCubes;
    public float angleStep;
    public void Awake()
    {
        if(settings == null)
        {
            PridaVia.CLogger.LogError<Level>("Missing global settings!");
            // Debug.Break pauses play in the editor when settings are missing.
            Debug.Break();
        }
        ContinueController.DisableWaitingAd();
        // Overwrites the inspector radius so the circumference equals circleSteps blocks. For
        // example, 30 steps of height 1 give a radius of about 4.77 and a 12 degree step.
        radius = circleSteps * blockHeight / (2 * Mathf.PI);
        angleStep = 360f / circleSteps;
        stayCubes = LayerMask.GetMask("staycubes");
        playerTr = player.transform;
        if(player != null)
        {
            Mc = player.GetComponent<MotionControl>();
            Mc.gesture = gesturator;
        }
        if(gesturator != null)
        {
            gesturator.mc = Mc;
        }
        Application.targetFrameRate = 60;
    }
    public void Start()
    {

    }
    public void OnDestroy()
    {
        base.OnDestroy();
    }
    public void OnApplicationFocus( bool hasFocus )
    {
        if (!hasFocus && !Application.isEditor && LevelStats.Instance.gamePhase == GamePhases.Playing)
        {
            // Invoking the button's onClick runs the same pause handlers as a tap; this does not
            // happen in the editor.
            pauseButton.onClick.Invoke();
        }
    }
    public void OnApplicationPause( bool pauseStatus )
    {
        if ( pauseStatus && !Application.isEditor && LevelStats.Instance.gamePhase == GamePhases.Playing )
        {
            pauseButton.onClick.Invoke();
        }
    }
}
