using UnityEngine;
using Beldera;
public class DieStart : BelderaEvent<DieStart> { }
public class PlayerHitted : BelderaEvent<PlayerHitted> { }
public class LifeListener : MonoBehaviour
{
    public LifeControl lc;
    Collider mycol;
    // Start is called before the first frame update
    void Start()
    {
        mycol = GetComponent<Collider>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    private void OnCollisionEnter(Collision collider)
    {
        
        if (collider.gameObject.layer == lc.layerToDetect)
        {
            SetDie(collider.gameObject);
        }
    }
    public void SetTrigger()
    {
        mycol.isTrigger = true;
    }

    private void OnTriggerEnter(Collider collider)
    {
       
        // lc is read here before any null check, so a missing lc throws in both contact handlers
        // even though SetDie checks it.
        if (collider.gameObject.layer == lc.layerToDetect)
        {
            // Trigger mode set by SetTrigger lasts for one contact only; afterwards the collider
            // is solid again.
            mycol.isTrigger = false;
            SetDie(collider.gameObject);
        }
    }
    void SetDie(GameObject obj)
    {
        if (lc != null)
        {
            PartHandler part = obj.GetComponent<PartHandler>();
            // If the struck object has no PartHandler, its direct parent is tried, and no further;
            // part may still be null when passed to die.
            if (part == null && obj.transform.parent != null) { part = obj.transform.parent.GetComponent<PartHandler>(); }
             lc.die(part);

        }
    }
}
