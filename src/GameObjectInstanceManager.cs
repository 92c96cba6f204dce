/*
 * Gives the generic prefab pool a concrete type, handing out Transform components.
 */
using UnityEngine;

public class GameObjectInstanceManager : InstanceManager<Transform> {

}
