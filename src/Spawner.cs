/*
 * Activates pooled objects one at a time, in round-robin order, every rate seconds at random spots
 * in spawnArea. Each spawn can be hidden again after hideAfter seconds. After hide, spawning
 * stops, and the spawner waits until every object is inactive before turning itself off; a 10 s
 * fallback forces the shutdown.
 */
using UnityEngine;
using UnityEngine.Events;

public class Spawner : ScenePart {

	public Bounds spawnArea;
	/// <summary>
	/// Seconds between spawns.
	/// </summary>
	public float rate = 5;
	public float hideAfter = 5;

	public Transform[] objects;

	public UnityEvent onSpawned;

	private bool ending;

	/// <summary>
	/// Level time of the last spawn, compared with Time.timeSinceLevelLoad.
	/// </summary>
	public float lastSpawn;
	private int counter;

	public override void show() {
		if(!gameObject.activeSelf) {
			gameObject.SetActive(true);
		}
		ending = false;
	}

	public void Update () {
		
		if(!ending) {
			// With rate 5 and lastSpawn 12, the next spawn happens on the first frame after 17 s.
			if(lastSpawn + rate < Time.timeSinceLevelLoad){
				Transform t = objects[counter];

				// The position is set in each object's local space, so spawnArea is read relative
				// to that object's parent.
				t.localPosition = spawnArea.center + new Vector3(Random.Range(-spawnArea.extents.x, spawnArea.extents.x), Random.Range(-spawnArea.extents.y, spawnArea.extents.y), Random.Range(-spawnArea.extents.z, spawnArea.extents.z));
				t.gameObject.SetActive(true);
				onSpawned.Invoke();
				
				// A hideAfter of 0.001 or less keeps spawned objects up until hide.
				if(hideAfter > 0.001f) { 
					// The closure captures this object, so it is still the one hidden after
					// counter has moved on.
					Invoker.InvokeDelayed(new Invokable(() => {
						t.gameObject.SetActive(false);	
					} ), hideAfter, TimeType.GameTime);
					
				}
				
				lastSpawn = Time.timeSinceLevelLoad;	
				counter = (counter + 1) % objects.Length;
			}
		} else {
			
			// Any object still active postpones the shutdown to a later frame.
			for(int i=0;i<objects.Length;i++){
				if(objects[i].gameObject.activeSelf) {
					return;
				}
			}
			
			ending = false;
			gameObject.SetActive(false);
		}
	}

	public override void hide() {
		ending = true;
		// Fallback after 10 s of game time that forces everything off, unless the spawner is
		// already inactive or shown again.
		Invoker.InvokeDelayed(new Invokable(() => {
			if(!gameObject.activeSelf || !ending) {
				return;
			}
			
			for(int i=0;i<objects.Length;i++){
				objects[i].gameObject.SetActive(false);
			}
			
			ending = false;
			gameObject.SetActive(false);
		}), 10, TimeType.GameTime);

	}

	public void OnDrawGizmosSelected() {
		
		Gizmos.color = Color.green;
		
		Gizmos.DrawWireCube(transform.position + spawnArea.center, spawnArea.size);	
		
	}
}
