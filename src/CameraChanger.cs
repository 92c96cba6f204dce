/*
 * Replays recorded camera changes by blending the shared CircleCamera to each entry's camera at
 * its recorded speed.
 */
using UnityEngine;

public class CameraChanger : AbstractReplayChanger<CameraChange> {

	/// <summary>
	/// Awake overwrites this, so the last instance to awaken is the one stored.
	/// </summary>
	public static CameraChanger instance;

	CircleCamera cam;
	public void Awake() {
		instance = this;
	}

    public override void StartReplay(CameraChange[] data)
    {
		changes = data;
		counter = 0;
		timer = 0;
		enabled = true;
		cam  = Singleton<CircleCamera, DontDestroyOnLoad>.Instance;



    }



    protected override void SetState(CameraChange data)
    {
		cam.BlendCamera (data.cam, data.speed);
    }
}
