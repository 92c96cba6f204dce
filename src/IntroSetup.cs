/*
 * Runs the intro sequence. It swaps intro camera setups into the circle camera and installs a
 * strategy combinator that feeds the intro cubes. It then waits for the configured gesture before
 * adding the tutorial cubes. StartTutorial saves both camera slots and the blend duration, then
 * schedules three delayed calls. These show the hint, blend slot 0 back to its original setup, and
 * finally restore slot 1 and the original blend duration.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Intor squence executer
/// </summary>
[System.Serializable]
public class IntroSetup
{
    //Scenario prescription, camera
	public PrescriptedStrategy introCubes;

	public string runText = "Swipe to run";

	public int gesture = 3;

	public float showHintDelay = 0.5f;

	public float cameraBlendDuration1 = 5;
	public float cameraBlendDuration2 = 3;
	public float cameraBlendStart = 1;

	public CameraSetup introCamera;
	public CameraSetup initIntroCamera;

	private CameraSetup originalSetup;
	private CameraSetup originalSetup2;

	/// <summary>
	/// Saved blend duration, restored only by ResetCameraSetup.
	/// </summary>
	private float originalBlendSpeed;

	private CircleCamera camera;

	private GuiUpdatableText visualMessage;

	private TutorialManager tutorial;

    public bool introActive = false;


    private PrescriptedStrategyCombinator strategyCombinator = null;

    public PrescriptedStrategyCombinator combinator
    {
        get
        {
            return this.strategyCombinator;
        }
    }
    public void StartTutorial(TutorialManager tutorial)
	{
		this.introActive = true;
		this.tutorial = tutorial;
		this.camera = CircleCamera.Instance;
		// Both slots are saved before being overwritten, because BlendCameraBack and
		// ResetCameraSetup put them back later.
		this.originalSetup = camera.setup.camera[0];
		this.originalSetup2 = camera.setup.camera[1];
		this.camera.setup.camera[0] = this.initIntroCamera;
		this.camera.setup.camera[1] = this.introCamera;
		// Blend starts at slot 0 and moves toward slot 1 over cameraBlendDuration1.
		this.camera.setup.targetBlend = 1;
		this.camera.setup.blend = 0;
		Vector3 position = this.camera.transform.position;
		position.y = 0;
		this.camera.transform.position = position;
		this.camera.newtarget = 0;
		this.camera.currenttarget = 0;
		this.originalBlendSpeed = this.camera.setup.blendDuration; 
		this.camera.setup.blendDuration = this.cameraBlendDuration1;
		this.camera.setBytutorial = true;


		this.camera.angleLerping = false;
		this.visualMessage = GuiUpdatableText.getById("universal");
		Invoker.InvokeDelayed(InitGestureShow, this.showHintDelay);
		// With the defaults, the hint appears at 0.5 s and the blend back starts at 6 s. The reset
		// comes at 9 s, as the 3 s blend back ends; restoring slot 1 earlier would change the
		// camera mid-blend.
		Invoker.InvokeDelayed(BlendCameraBack, this.cameraBlendDuration1 + this.cameraBlendStart);
		Invoker.InvokeDelayed(ResetCameraSetup, this.cameraBlendDuration1 + 1 + this.cameraBlendDuration2);
    


        strategyCombinator = ScriptableObject.CreateInstance<PrescriptedStrategyCombinator>();
        strategyCombinator.AddStategy(this.introCubes);
        // The combinator becomes the terrain's strategy, so the cubes added later in CheckGesture
        // reach the terrain through it.
        Level.Instance.terrain.strategy = strategyCombinator;
        LevelOperations.Instance.subscribe<Newgesture>(this.CheckGesture);

        camera.ForceCameraUpdate();

		this.tutorial.trickManager.enabled = false;
	}

    private void CheckGesture(Newgesture data)
    {
        if (data.gesture == this.gesture)
        {
            this.introActive = false;
            // Only the matching gesture ends the intro; the handler unsubscribes so the tutorial
            // cubes are added once.
            this.strategyCombinator.AddStategy(this.tutorial.cubesInTutorial);
            this.camera.angleLerping = true;
			this.visualMessage.hideTextWithVisual();
            LevelOperations.Unsubscribe<Newgesture>(this.CheckGesture);
        }
    }

    
    public void InitGestureShow()
    {
        visualMessage.showText(runText, MessagePriority.Overwrite);
		GuiTutorialFinger.Instance.showGesture(this.gesture, 0.2f, true, 1, true);
    }

    public void BlendCameraBack()
    {
        this.camera.setup.blendDuration = this.cameraBlendDuration2;
        this.camera.setup.camera[0] = this.originalSetup;
        this.camera.setup.targetBlend = 0;
    }

    public void ResetCameraSetup()
    {
        this.camera.setup.camera[1] = this.originalSetup2;
        this.camera.setup.blendDuration = this.originalBlendSpeed;
    }
}
