/*
 * Toggles enableSyncing on the first PlayFabConnector in PersistData's connectors; with it off,
 * saves skip the server check and loads take any differing server copy.
 */
using UnityEngine;

namespace Beldera.Persist
{
	public class PlayFabConnectorDisabler : MonoBehaviour
	{
		public void SetPlayFabConnectorActive(bool enable)
		{
			foreach (Connector connector in PersistData.Instance.connectors)
			{
				if (connector is PlayFabConnector)
				{
					((PlayFabConnector)connector).enableSyncing = enable;
					break;
				}
			}
		}
	}

	// The dirty wrapper for disabling connection to playfab data from button. 
}
