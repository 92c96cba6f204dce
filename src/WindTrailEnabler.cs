/*
 * Ties a particle trail to quality settings and movement: a quality at or above useIfHigher keeps
 * the object active, one at or above bakeColorIfHigher bakes colors 0.05 s after Awake, and
 * emission runs only while motionControl.inWalkRun is false.
 */
using UnityEngine;
using Quality;

[RequireComponent( typeof( ParticleSystem ) )]
public class WindTrailEnabler:MonoBehaviour {
	public TextureToVertexColor baker;
	public ParticleSystem particles;
	public MotionControl motionControl;

	private bool emitting;
	
	// Quality level thresholds
	public int useIfHigher=QualityManager.Mode.HIGH;
	public int bakeColorIfHigher=QualityManager.Mode.MEDIUM;
	// Use this for initialization
	void Start () {
		QualityManager.OnQualityChanged+=QualityChanged;
	}
	void Awake(){
		if(QualityManager.Quality>=bakeColorIfHigher){
			Invoker.InvokeDelayed(()=>{
				baker.Bake();
			},.05f,TimeType.RealTime);
		}
		particles=GetComponent<ParticleSystem>();
	}
	public void OnDestroy(){
		// Unsubscribes so the static event stops calling into this destroyed component.
		QualityManager.OnQualityChanged-=QualityChanged;
	}
	void QualityChanged(int quality)	{
		if(useIfHigher<=quality){
			gameObject.SetActive(true);
		} else {
			gameObject.SetActive(false);
		}
	}
	// Update is called once per frame
	void Update () {
		var emit=!motionControl.inWalkRun;
		// Touches the emission module only on a change; emitting starts false, so the first frame
		// with inWalkRun false turns emission on.
		if(emit!=emitting){
			var emission=particles.emission;
			emission.enabled=emit;
			emitting=emit;
		}
	}
}
