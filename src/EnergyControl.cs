/*
 * Keeps a static reference set in Start and a private energy value; getEnergy lowers it, clamped
 * at zero, and hasEnergy compares strictly.
 */
using UnityEngine;

public class EnergyControl : MonoBehaviour
{
	private static EnergyControl instance;
	private float energy;
	private float loadSpeed = 10.0f;

	void Start ()
	{
		instance = this;
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void getEnergy (float energy)
	{
		this.energy = Mathf.Max (0, this.energy - energy);
	}
	
	bool hasEnergy (float energy)
	{
		return this.energy > energy;
	}
	
	public static EnergyControl getInstance ()
	{
		return instance;
	}
}
