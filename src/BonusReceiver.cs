/*
 * Holds a TextEffect reference; its Start and OnDestroy do nothing.
 */
using UnityEngine;
using Beldera.JSONBase;

public class BonusReceiver : MonoBehaviour
{
	public TextEffect bonusInfoText;

	void Start ()
	{
	}

	void OnDestroy ()
	{
	}
}
