/*
 * Chooses the visual scene from player progress and crossfades between scenes. countActualState
 * compares LevelStats.maxfloor plus debugFloorOffset with the level start thresholds, sets
 * targetSc and advances lerpSc from 0 to 1. lerp writes the blend into actualScene, the default
 * materials, ambient particles and BackgroundAnimator2. Update runs the level's one-time work at
 * the start of a transition and restores the simple background shader after it ends.
 */
using UnityEngine;
using AdvancedInspector;



public class SceneSet : Singleton<SceneSet, DestroyOnLoad>
{
    [System.Serializable]
    public struct Scene {
        public string name;
        public Color mainColor;
        public Color[] cubeColors;

        private SceneSet _ss;

        public SceneSet ss {
            get {
                if (_ss == null) _ss = Singleton<SceneSet, DestroyOnLoad>.Instance;
                return _ss;
            }
        }

        public int backgroundId;
        public Color background;
        public Color fogColor;
        public int musicId;

        public AmbientParticle ambientParticles;
        public ScenePart[] sceneParts;

        /// <summary>
        /// Recolors the one shared transparentMaterial with this scene's first cube color, keeping
        /// its alpha, and returns that same material, so the last scene asked wins.
        /// </summary>
        public Material getTransparentMaterial() {
            float a = ss.transparentMaterial.color.a;

            Color newColor = cubeColors[0];
            newColor.a = a;
            ss.transparentMaterial.color = newColor;
            return ss.transparentMaterial;
        }

        public override string ToString() {
            return name;
        }
    }

    [System.Serializable]
    public struct SceneLevel {
        /// <summary>
        /// A level counts as reached once the floor value is strictly greater than start.
        /// </summary>
        public float start;
        public int sceneId;
        public string achievementKey;
        public float spawnSpeed;
        public float terrainSpeed;
        public int resurrectPrice;
    }

    public int debugFloorOffset;

    public Scene[] scenes;
    public SceneLevel[] levels;

    public int numOfColors = 5;
    public float lerpSpeed = 1;

    public Material[] defMaterial;
    public Material transparentMaterial;

    public Scene actualScene;
    private int actualSc;
    private int targetSc = 1;
    private float lerpSc;
    private float lastLerpSc;
    private int levelId;
    public float endGameSoundPitch = 0.9f;

    private Transform playerTr;

    BackgroundAnimator2 backgroundAnimator;

    public SceneLevel ActualLevel => levels[levelId];

    private void OnEnable() {

        if(!Application.isEditor) {
            debugFloorOffset = 0;
        }

        actualScene.cubeColors = (Color[])scenes[actualSc].cubeColors.Clone();
        playerTr = Level.Instance.player.transform;

        actualScene.cubeColors = new Color[numOfColors];
        // Cycles the scene's colors to fill numOfColors slots: three colors and five slots give
        // indices 0, 1, 2, 0, 1.
        for(int i = 0; i < numOfColors; ++i) {
            actualScene.cubeColors[i] = scenes[actualSc].cubeColors[i % scenes[actualSc].cubeColors.Length];
        }

		updateDefMaterialColors();

        backgroundAnimator = FindObjectOfType<BackgroundAnimator2>();

        if(Application.isPlaying) {
            Time.fixedDeltaTime = 0.04f;
            TimeScaler.setForceTime(1);
            Time.fixedDeltaTime = 0.04f;
        }
        // Both indices start at the first level's scene so no blend runs; countActualState then
        // moves to the level the floor calls for.
        actualSc = levels[0].sceneId;
        targetSc = levels[0].sceneId;

		countActualState();
        lerp();
    }

	void Start() {
		countActualState();
		lerp();
		backgroundAnimator.SetSimpleShader();

        var bmusic = BlendingMusic.Instance;
        if(bmusic != null) {
            bmusic.SetPitch(1);
        }
    }

    public void updateMaterialColors() {
    }

    /// <summary>
    /// The modulo wraps when fewer than four colors exist: with two, _Color3 and _Color4 repeat
    /// entries 0 and 1.
    /// </summary>
    public void updateDefMaterialColors() {
        for(int i = 0; i < defMaterial.Length; ++i) {
            defMaterial[i].SetColor("_Color", actualScene.cubeColors[0 % actualScene.cubeColors.Length]);
            defMaterial[i].SetColor("_Color2", actualScene.cubeColors[1 % actualScene.cubeColors.Length]);
            defMaterial[i].SetColor("_Color3", actualScene.cubeColors[2 % actualScene.cubeColors.Length]);
            defMaterial[i].SetColor("_Color4", actualScene.cubeColors[3 % actualScene.cubeColors.Length]);
        }
    }

    int lastStartedTarget = -1;

    void Update() {
        countActualState();

        if(lastLerpSc != lerpSc) {
            // A change in lerpSc means a blend is under way; it counts as new when the previous
            // frame did not lerp or the target differs from the last one started. On the frame
            // lerpSc resets to 0 it still differs, so lerp runs once more with both indices equal
            // and settles on the target.
            if(lastLerpAtFrame + 1 != Time.frameCount || lastStartedTarget != targetSc) {

                backgroundAnimator.SetAnimationShader();

                Level.Instance.spawnSpeed = levels[levelId].spawnSpeed;
                TimeScaler.Instance.terrainTimeScale = levels[levelId].terrainSpeed;

                // Entering level n awards the achievement of level n minus 1.
                if(levelId > 0 && !string.IsNullOrEmpty(levels[levelId - 1].achievementKey)) {
                    LevelStats.Instance.AddAchievement(levels[levelId - 1].achievementKey);
                }

                for(int i = 0; i < scenes[targetSc].sceneParts.Length; ++i) {
                    scenes[targetSc].sceneParts[i].show();
                }

                for(int i = 0; i < scenes[actualSc].sceneParts.Length; ++i) {
                    scenes[actualSc].sceneParts[i].hide();
                }

                var bmusic = BlendingMusic.Instance;
                if(bmusic != null) {
                    bmusic.SwitchToId(scenes[targetSc].musicId);
                }

                lastStartedTarget = targetSc;
            }
            lerp();
        }
        else {
            // First frame after blending stopped: back to the simple shader, unless time is nearly
            // halted.
            if(lastLerpAtFrame + 1 == Time.frameCount && Time.timeScale > 0.1f) {
                backgroundAnimator.SetSimpleShader();
            }
        }

        lastLerpSc = lerpSc;
    }
    [Group("test")]
    public int sceneToSet;

    [Inspect]
    [Group("test")]
    public void setScene() {
        // Reruns setup, then jumps to sceneToSet with lerpSc 1, blending that scene with itself;
        // the next countActualState resets lerpSc to 0.
        backgroundAnimator.renderedMaterial = backgroundAnimator.renderer.material; ;
        OnEnable();
        Start();
        targetSc = sceneToSet;
        actualSc = sceneToSet;
        lerpSc = 1;
        lerp();
    }

    /// <summary>
    /// Rescans only when the floor value changed, from the last level down, and the first with
    /// state above start wins: starts 0, 10, 25 and state 12 pick level 1, while state 0 matches
    /// none and keeps the current target and levelId.
    /// </summary>
    private void countActualState() {
        if(state != (LevelStats.Instance.maxfloor + debugFloorOffset)) {
            state = LevelStats.Instance.maxfloor + debugFloorOffset;

            var sceneId = targetSc;
            for(int i = levels.Length - 1; i >= 0; --i) {


                if(state > levels[i].start) {
                    sceneId = levels[i].sceneId;
                    levelId = i;
                    break;
                }
            }
            // The old target becomes the starting scene, even when the previous blend was
            // unfinished.
            if(sceneId != targetSc) {
                actualSc = targetSc;
                targetSc = sceneId;
            }
        }

        // With lerpSpeed 1 a blend takes one unit of environment time; reaching 1 snaps actualSc
        // to targetSc and clears lerpSc.
        if(targetSc != actualSc)
            lerpSc += lerpSpeed * TimeScaler.enviromentDeltaTime;

        if(lerpSc >= 1) {
            actualSc = targetSc;
            lerpSc = 0;
        }
    }
	 /// <summary>
	 /// Blends actual toward target by lerpSc, hands background and fog endpoints to the animator,
	 /// and crossfades ambient particles (target lerpSc, actual 1 minus lerpSc, both 0 on low
	 /// quality); lastLerpAtFrame lets Update tell a running blend from a finished one.
	 /// </summary>
	 void lerp() {

        // Skips work once settled (no blend, and the counter unchanged since the last frame), but
        // always runs on the very first frame after load.
        if(actualSc == targetSc && lerpSc == lastLerpSc && Time.timeSinceLevelLoad > 0) return;

        actualScene.name = scenes[actualSc].name;

        for(int i = 0; i < numOfColors; ++i) {
            actualScene.cubeColors[i] = Color.Lerp(scenes[actualSc].cubeColors[i % scenes[actualSc].cubeColors.Length], scenes[targetSc].cubeColors[i % scenes[targetSc].cubeColors.Length], lerpSc);
        }
        actualScene.mainColor = Color.Lerp(scenes[actualSc].mainColor, scenes[targetSc].mainColor, lerpSc);

        backgroundAnimator.actualBg = scenes[actualSc].background;
        backgroundAnimator.targetBg = scenes[targetSc].background;
        backgroundAnimator.actualFog = scenes[actualSc].fogColor;
        backgroundAnimator.targetFog = scenes[targetSc].fogColor;

        if(Quality.QualityManager.Quality == Quality.QualityManager.Mode.LOW) {
            if(scenes[targetSc].ambientParticles != null) scenes[targetSc].ambientParticles.setAmount(0);
            if(scenes[actualSc].ambientParticles != null) scenes[actualSc].ambientParticles.setAmount(0);
        }
        else {
            if(scenes[targetSc].ambientParticles != null) scenes[targetSc].ambientParticles.setAmount(lerpSc);
            if(scenes[actualSc].ambientParticles != null) scenes[actualSc].ambientParticles.setAmount(1 - lerpSc);
        }

        backgroundAnimator.bgLerp = lerpSc;
        backgroundAnimator.animate();

         updateMaterialColors();
        updateDefMaterialColors();
        lastLerpAtFrame = Time.frameCount;
    }

    /// <summary>
    /// Last floor value seen; starting at -10 makes the first check rescan unless floor plus offset
    /// is exactly -10.
    /// </summary>
    private int state = -10;

    private int lastLerpAtFrame;
}
