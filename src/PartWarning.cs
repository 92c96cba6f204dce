/*
 * Places a warning object at one terrain column and records when that happened. Start caches the
 * level camera and the child particle system, which it deactivates; play reads the column height
 * at index id, moves the object to it and stamps startPlay with Time.time.
 */
using UnityEngine;

public class PartWarning : MonoBehaviour
{
    private GameObject cameraObject;
    private Transform cameraTransform;
    
    public TerrainGenerator terrainGenerator;
    private ParticleSystem emiter;
    private Transform emiterTransform;
    /// <summary>
    /// Stays -1 until play first succeeds.
    /// </summary>
    public float startPlay = -1;
    private float duration = 1.8f;
	
    public float dist;
	
    public float cameraDist;
	
    public int id;
    public float visibility = 0.0f;

    void Start()
    {
        cameraObject = Level.Instance.cam;
        cameraTransform = cameraObject.transform;
        emiter = GetComponentInChildren<ParticleSystem>();
        emiter.gameObject.SetActive(false);
        emiterTransform = emiter.transform;
    }

    void Update()
    {
    }

    public void play()
    {
        // Negative heights are skipped, leaving the position and startPlay unchanged.
        if (terrainGenerator.terrain[id] >= 0)
        {
            var position = transform.position;
            // Sits one below the column height: a height of 5 gives y 4.
            position.y = terrainGenerator.terrain[id] - 1;
            transform.position = position;
            startPlay = Time.time;
        }
    }
}
