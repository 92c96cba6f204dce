/*
 * Holds a serialized bone manipulation setup on an animator state.
 */
using UnityEngine;

public class BoneOverwrite : StateMachineBehaviour
{
    [SerializeField] public BoneManipulationSetup setup;
    Transform boneTr = null;
    bool inited;
}
