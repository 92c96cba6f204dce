using Beldera.Gameserver;
using UnityEngine;

public class UnityAdsInitializer : MonoBehaviour
{
	[SerializeField]
	private bool testMode = false;
#pragma warning disable 414
	[SerializeField]
	private string androidGameId = "YOUR_ANDROID_GAME_ID";
	[SerializeField]
	private string iosGameId = "YOUR_IOS_GAME_ID";
#pragma warning restore 414

	void Start()
	{
		string gameId = null;
#if UNITY_ANDROID
        gameId = androidGameId;
#elif UNITY_IOS
        gameId = iosGameId;
#elif UNITY_EDITOR
		return;
#endif
        if (UnityEngine.Advertisements.Advertisement.isSupported && !UnityEngine.Advertisements.Advertisement.isInitialized)
        {
            UnityEngine.Advertisements.Advertisement.Initialize(gameId, testMode);
		}
    }
}
