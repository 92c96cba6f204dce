/*
 * A fixed-size pool. Start instantiates count copies of prefab as children of this object and
 * caches component T of each. get and getAsObject hand the copies out in round-robin order.
 */
using UnityEngine;


public abstract class InstanceManager<T> : Singleton<InstanceManager<T>> {
    private GameObject[] instances;
    private T[] componentInstances;
    /// <summary>
    /// Starts at -1 so that the first call returns index 0. get and getAsObject share this counter,
    /// so mixing the two calls skips entries.
    /// </summary>
    private int iterator = -1;

    protected InstanceManager():base() {}

    public int count;
    public GameObject prefab;
    public bool disableAfterInit;

	public void Start () {
		instances = new GameObject[count];
		componentInstances = new T[count];
		for(int i=0;i<count;i++){
			instances[i] = Instantiate (prefab,transform);
			// Names the copies "i<index>-<prefab name>", for example "i0-Bullet".
			instances[i].name = "i"+i+"-"+prefab.name;
			componentInstances[i] = instances[i].GetComponent<T>();
			if(disableAfterInit){
				instances[i].SetActive(false);
			}
		}
	}

	/// <summary>
	/// Start must have run first, because the arrays are created there. Objects are returned in
	/// whatever active state they are in, so reactivating them is up to the caller.
	/// </summary>
	public virtual GameObject getAsObject (){
		iterator++;
		// Wraps around, so with count 3 the indices go 0, 1, 2, 0, and so on.
		if (iterator == count)
			iterator = 0;
		return instances[iterator];
	}

	public virtual T get(){
		iterator++;
		if (iterator == count)
			iterator = 0;
		return componentInstances[iterator];
	}
}
