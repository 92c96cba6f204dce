/*
 * Unity component that opens a given URL through Application.OpenURL.
 */
using UnityEngine;

public class URLinker :  MonoBehaviour
{
	void Start ()
	{
		
	}
	
	public void openUrl(string url)
	{
		Application.OpenURL(url);
	}
}
