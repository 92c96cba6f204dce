using System;
using Confirmator;
using Levels;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ValueAnimator;

namespace Player
{
    /// <summary>What the tower scene's builder hands to the builders of other areas' parts of the scene.</summary>
    public class TowerParts
    {
        public Level level;
        public GameObject levelObject;
        public GameObject player;
        public MotionControl mc;
        public Transform hud;
        public CircleCamera camera;
        public TerrainGenerator terrain;
        public TutorialManager tutorial;
    }

    public static partial class Scenes
    {
        static partial void BuildTowerF(TowerParts t);

        /// <summary>
        /// The tower scene: the level with its settings, the runner, the terrain, the camera and the HUD (score, floor,
        /// time, message, pause menu, trick labels, hints). Everything is set up inactive and woken in the order the
        /// game's Awake code needs: the level, the runner, the camera, the HUD.
        /// </summary>
        public static TowerParts BuildTowerScene()
        {
            if (Resources.Load<GameObject>("Parts") == null)
                Engine.CreatePrefab("Parts", go => go.AddComponent<Parts>());
            var t = new TowerParts();

            t.levelObject = MakeInactive("Level", null);
            var level = t.level = t.levelObject.AddComponent<Level>();
            level.settings = Resources.Load<GlobalSettings>("globalSettings");
            level.levelName = "Tety";
            t.levelObject.AddComponent<LevelStats>();
            t.levelObject.AddComponent<LevelOperations>();
            t.levelObject.AddComponent<TimeScaler>();
            var helper = t.levelObject.AddComponent<LevelOperationsHelper>();
            t.levelObject.AddComponent<CollisionResolver>();
            t.levelObject.AddComponent<NearMiss>();
            t.levelObject.AddComponent<AnimatorStateSniffer>();
            t.levelObject.AddComponent<PartToLineConvertor>();
            t.levelObject.AddComponent<LineAdder>();
            var ground = Make("Ground", t.levelObject.transform, typeof(GroundMover));
            Make("Particles", t.levelObject.transform, typeof(ParticleSystem), typeof(CubeToParticles)).GetComponent<CubeToParticles>().randomSeeds = new CubeToParticles.RandomSeed[0];

            var background = Make("Background", t.levelObject.transform, typeof(MeshRenderer));
            var backgroundRenderer = background.GetComponent<MeshRenderer>();
            backgroundRenderer.sharedMaterial = new Material(Shader.Find("Background"));
            var animator2 = background.AddComponent<BackgroundAnimator2>();
            animator2.renderer = backgroundRenderer;
            animator2.animationShader = Shader.Find("BackgroundAnimated");
            animator2.simpleShader = Shader.Find("BackgroundSimple");

            var sceneSet = t.levelObject.AddComponent<SceneSet>();
            JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("sceneSet").text, sceneSet);
            sceneSet.defMaterial = new[] { new Material(Shader.Find("Cubes")) };
            sceneSet.transparentMaterial = new Material(Shader.Find("CubesTransparent"));

            t.terrain = level.terrain = Make("Terrain", t.levelObject.transform, typeof(TerrainGenerator)).GetComponent<TerrainGenerator>();
            // A block holds its collider on a child, so the piece root is two parents above a hit collider; the block's
            // kinematic body makes the block the hit transform, one below the piece root.
            level.cube = Engine.CreatePrefab("Block", go =>
            {
                go.AddComponent<Rigidbody>().isKinematic = true;
                Make("collider", go.transform, typeof(BoxCollider));
            });

            t.player = BuildRunner(level);
            t.mc = t.player.GetComponent<MotionControl>();

            var cameraObject = MakeInactive("Main Camera", null);
            cameraObject.tag = "MainCamera";
            cameraObject.AddComponent<Camera>();
            cameraObject.AddComponent<CameraShake>();
            var shaker = cameraObject.AddComponent<Shaker>();
            shaker.curve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
            shaker.duration = 0.3f;
            shaker.enabled = false;
            var circle = t.camera = cameraObject.AddComponent<CircleCamera>();
            var near = new CameraSetup { distance = 16, height = 5, horizontal = 1, angle = -1, cameraOfsset = 3, focalLength = 30 };
            var far = new CameraSetup { distance = 22, height = 8, horizontal = 0, angle = -2, cameraOfsset = 0, focalLength = 24 };
            circle.setup = new CameraSetupBlender { camera = new[] { near, far }, initHeight = 0, blendDuration = 1, offsetAmount = 1 };
            circle.zeroChanger = ground.transform;
            circle.smoothSpeed = 4;
            level.cam = cameraObject;

            t.hud = BuildHud(level, helper, t.player);

            var tutorial = t.tutorial = t.levelObject.AddComponent<TutorialManager>();
            tutorial.trickManager = t.player.GetComponent<TrickManager>();
            tutorial.intro.introCubes = Resources.Load<PrescriptedStrategy>("introCubes");
            tutorial.cubesInTutorial = Resources.Load<PrescriptedStrategy>("tutorialCubes");
            tutorial.intro.initIntroCamera = new CameraSetup { distance = 30, height = 2, angle = 4, focalLength = 20 };
            tutorial.intro.introCamera = new CameraSetup { distance = 18, height = 6, angle = -1, cameraOfsset = 2, focalLength = 28 };

            BuildTowerF(t);
            BuildLeaderboardMarks(t);
            BuildTrickLabels(t);
            BuildHints(t);

            t.levelObject.SetActive(true);
            t.player.SetActive(true);
            cameraObject.SetActive(true);
            t.hud.gameObject.SetActive(true);
            return t;
        }

        /// <summary>The runner: its body points (feet, hands, hips, head) as the animator's bones.</summary>
        static GameObject BuildRunner(Level level)
        {
            var player = MakeInactive("Player", null);
            level.player = player;
            var animator = player.AddComponent<Animator>();
            var mc = player.AddComponent<MotionControl>();
            mc.animator = animator;
            var pcc = player.AddComponent<PointCollisionController>();
            player.AddComponent<PredictionCircleTerrainScanner>();
            var body = Make("Body", player.transform);
            Func<string, HumanBodyBones, Vector3, Transform> bone = (name, id, at) =>
            {
                var b = Make(name, body.transform).transform;
                b.localPosition = at;
                animator.SetBoneTransform(id, b);
                return b;
            };
            var leftFoot = bone("LeftFoot", HumanBodyBones.LeftFoot, new Vector3(0, 0.02f, 0.12f));
            var rightFoot = bone("RightFoot", HumanBodyBones.RightFoot, new Vector3(0, 0.02f, -0.12f));
            var leftHand = bone("LeftHand", HumanBodyBones.LeftHand, new Vector3(0, 1.2f, 0.15f));
            var rightHand = bone("RightHand", HumanBodyBones.RightHand, new Vector3(0, 1.2f, -0.15f));
            var hips = bone("Hips", HumanBodyBones.Hips, new Vector3(0, 1f, 0));
            var head = bone("Head", HumanBodyBones.Head, new Vector3(0, 1.7f, 0));
            mc.reference = leftFoot.parent;
            mc.head = head;
            pcc.centerOfBody = hips;
            pcc.parts = new[]
            {
                new PointCollisionController.Point { point = hips, root = true },
                new PointCollisionController.Point { point = head, basic = true },
                new PointCollisionController.Point { point = leftHand, hand = true, ik = PointCollisionController.IKGoal.LeftHand },
                new PointCollisionController.Point { point = rightHand, hand = true, ik = PointCollisionController.IKGoal.RightHand },
                new PointCollisionController.Point { point = leftFoot, foot = true, ik = PointCollisionController.IKGoal.LeftFoot },
                new PointCollisionController.Point { point = rightFoot, foot = true, ik = PointCollisionController.IKGoal.RightFoot },
            };
            var crash = player.AddComponent<CornerCrashChecker>();
            crash.leftFoot = leftFoot;
            crash.rightFoot = rightFoot;
            player.AddComponent<LifeControl>().layerToDetect = LayerMask.NameToLayer("Default");
            player.AddComponent<TrickManager>();
            player.AddComponent<IKControl>();
            var ragdoll = player.AddComponent<RagdollControl>();
            ragdoll.bones = new Rigidbody[0];
            ragdoll.root = body.transform;
            var shield = player.AddComponent<ShieldField>();
            shield.field = Make("Shield", player.transform);
            shield.field.SetActive(false);
            player.AddComponent<FlashMode>();
            foreach (var state in new[] { MotionControl.IdleState, MotionControl.RunState, MotionControl.FallState, MotionControl.DieState })
                animator.SetStateLength(state, 1f);
            player.transform.position = CollisionResolver.toWorldPos(CollisionResolver.getPositionAngle(0), 0, level.circleSteps * level.blockHeight / (2 * Mathf.PI));
            return player;
        }

        /// <summary>
        /// The HUD: an overlay canvas the size of the screen with the run's score, floor and time, the message text, the
        /// pause button (also the device's back key) and the pause menu (resume, restart, exit after a dialog), wired as
        /// the scene wires them.
        /// </summary>
        static Transform BuildHud(Level level, LevelOperationsHelper helper, GameObject player)
        {
            var hud = new GameObject("HUD", typeof(RectTransform));
            hud.SetActive(false);
            var rect = (RectTransform)hud.transform;
            rect.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            rect.sizeDelta = new Vector2(Screen.width, Screen.height);
            hud.AddComponent<ValAnimator>().id = "gui";
            var tricks = player.GetComponent<TrickManager>();
            tricks.scoreText = Label("Score", hud.transform);
            tricks.floorText = Label("Floor", hud.transform);
            tricks.timeText = Label("Time", hud.transform);
            Label("Message", hud.transform).gameObject.AddComponent<GuiUpdatableText>().id = "universal";

            var pauseMenu = new GameObject("PauseMenu", typeof(RectTransform));
            pauseMenu.transform.SetParent(hud.transform, false);
            pauseMenu.SetActive(false);
            level.pauseButton = UiButton("Pause", hud.transform, () =>
            {
                helper.pauseStart();
                TimeScaler.Instance.setTime(0);
                pauseMenu.SetActive(true);
            }, "Pause").GetComponent<Button>();
            // The device's back button presses the pause button.
            var back = level.pauseButton.gameObject.AddComponent<KeyAction>();
            back.key = KeyCode.Escape;
            back.action.AddPersistentListener(level.pauseButton.gameObject.AddComponent<ButtonExternalInvoker>().Invoke);
            UiButton("Resume", pauseMenu.transform, () =>
            {
                pauseMenu.SetActive(false);
                TimeScaler.resetToGameTime();
                helper.pauseEnd();
            }, "Resume").GetComponent<Button>();
            UiButton("Restart", pauseMenu.transform, () =>
            {
                TimeScaler.resetToGameTime();
                helper.restart();
                Singleton<LevelLoader, DontDestroyOnLoad>.Instance.loadLevel(SceneManager.GetActiveScene().name);
            }, "Restart").GetComponent<Button>();
            // Exit asks first: the dialog stands in for the pause menu, and cancelling brings the menu back.
            var exit = UiButton("Exit", pauseMenu.transform, null, "Exit").gameObject.AddComponent<Confirm>();
            exit.header = "Exit";
            exit.text = "Leave the run?";
            exit.cancelText = "Cancel";
            exit.confirmText = "Exit";
            exit.successCallback.AddPersistentListener(() =>
            {
                TimeScaler.resetToGameTime();
                helper.exit();
                Singleton<LevelLoader, DontDestroyOnLoad>.Instance.loadLevel(Menu);
            });
            exit.cancelCallback.AddPersistentListener(() => pauseMenu.SetActive(true));
            exit.GetComponent<Button>().onClick.AddPersistentListener(() => pauseMenu.SetActive(false));
            exit.GetComponent<Button>().onClick.AddPersistentListener(exit.Show);
            return hud.transform;
        }

        // A persistent call of GameObject.SetActive with its argument, as a scene file stores it: a copy of the object
        // calls its own copy.
        public class SetActiveCall : MonoBehaviour
        {
            public GameObject target;
            public bool value;

            public void Call()
            {
                target.SetActive(value);
            }
        }

        /// <summary>The scene's call on a key's release, as KeyAction calls on its press.</summary>
        public class KeyUpAction : MonoBehaviour
        {
            public KeyCode key;
            public UnityEvent action = new UnityEvent();

            void Update()
            {
                if (Input.GetKeyUp(key))
                    action.Invoke();
            }
        }

        /// <summary>
        /// A label per trick (its name and points) from a pool on the HUD; while one shows, so does the combo. A label
        /// shows for 1.5 s of game time.
        /// </summary>
        static void BuildTrickLabels(TowerParts t)
        {
            var pool = Ui("TrickLabels", t.hud);
            var template = Ui("TrickLabel", pool);
            template.gameObject.SetActive(false);
            var label = template.gameObject.AddComponent<TrickLabel>();
            label.trick = Label("Trick", template);
            label.score = Label("Points", template);
            var shown = template.gameObject.AddComponent<Beldera.EnableDisableActions>();
            shown.onEnable.AddPersistentListener(label.show);
            shown.onDisable.AddPersistentListener(label.hide);
            var off = template.gameObject.AddComponent<SetActiveCall>();
            off.target = template.gameObject;
            var timer = template.gameObject.AddComponent<Beldera.EnableDisableActions>();
            timer.time = TimeType.GameTime;
            timer.delay = 1.5f;
            timer.onEnable.AddPersistentListener(off.Call);
            var labels = pool.gameObject.AddComponent<TrickLabelManager>();
            labels.prefab = template.gameObject;
            labels.count = 3;
            labels.disableAfterInit = true;
            t.player.GetComponent<TrickManager>().labels = labels;

            var combo = Ui("Combo", t.hud);
            Label("Label", combo, "Combo");
            combo.gameObject.SetActive(false);
            pool.gameObject.AddComponent<GuiComboHandler>().comboGui = combo.gameObject;
        }

        /// <summary>
        /// The hints: a tip of the hint table at the start, and a finger over a falling piece ahead that a touch would
        /// drop (time stops until it is touched). A touch on the screen tries the pieces under the finger; the gesture pad is
        /// on only while a press that hit no piece holds.
        /// </summary>
        static void BuildHints(TowerParts t)
        {
            AddHintBulb(t.hud);

            var hintObject = Ui("CubeTouchHint", t.hud).gameObject;
            hintObject.SetActive(false);
            var hint = hintObject.AddComponent<CubeTouchHint>();
            var finger = Ui("Finger", hintObject.transform, typeof(CanvasGroup), typeof(Image), typeof(GuiSceneObjectFollow));
            finger.gameObject.SetActive(false);
            hint.finger = finger.GetComponent<CanvasGroup>();
            hint.followedObject = finger.GetComponent<GuiSceneObjectFollow>().objectToFollow = Make("FingerPoint", t.levelObject.transform).transform;
            hint.text = Label("Hint", finger, "Tap the piece to drop it").gameObject;
            // A piece one to four blocks above where it lands, one to four columns ahead.
            hint.heightLimitsByDistance = new[] { Vector2.zero, new Vector2(1, 4), new Vector2(1, 4), new Vector2(1, 4), new Vector2(1, 4) };
            hintObject.SetActive(true);

            var touching = t.levelObject.AddComponent<EnviromentTouching>();
            touching.layer = t.level.settings.fallingCubeLayer;
            var press = t.levelObject.AddComponent<KeyAction>();
            press.key = KeyCode.Mouse0;
            press.action.AddPersistentListener(touching.touch);
            var enabler = t.levelObject.AddComponent<GesturatorEnabler>();
            press.action.AddPersistentListener(enabler.enable);
            var release = t.levelObject.AddComponent<KeyUpAction>();
            release.key = KeyCode.Mouse0;
            release.action.AddPersistentListener(enabler.disable);
            t.level.gesturator.gestEnabled = false;
        }

        /// <summary>
        /// Friends' best floors on this tower, as marks on the HUD that follow points up the tower's axis; passing one
        /// adds to the end screen's highlights.
        /// </summary>
        static void BuildLeaderboardMarks(TowerParts t)
        {
            var boardObject = new GameObject("InGameLeaderboard", typeof(RectTransform));
            boardObject.transform.SetParent(t.hud, false);
            var template = new GameObject("LeaderboardMark", typeof(RectTransform));
            template.SetActive(false);
            template.transform.SetParent(boardObject.transform, false);
            var mark = template.AddComponent<LeaderboardMark>();
            mark.alpha = template.AddComponent<CanvasGroup>();
            mark.nameLabel = Label("Name", template.transform);
            mark.image = new GameObject("Picture", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            mark.image.transform.SetParent(template.transform, false);
            var pool = boardObject.AddComponent<LeaderboardMarkManager>();
            pool.prefab = template;
            pool.count = 3;
            pool.disableAfterInit = true;
            var board = boardObject.AddComponent<InGameLeaderboard>();
            board.pool = pool;
            board.maxHeightToLoad = 4;
            board.fadeStart = Screen.height * 0.4f;
            board.fadeEnd = Screen.height * 0.5f;
            board.followedPointRoot = Make("LeaderboardPoints", t.levelObject.transform).transform;
            board.highlightIcon = ScriptableObject.CreateInstance<SVGImporter.SVGAsset>();
            var end = t.hud.GetComponentInChildren<EndGameController>(true);
            if (end != null)
                board.gameHighlights = end.gameHighlights;
        }
    }
}
