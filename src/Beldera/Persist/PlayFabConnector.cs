/*
 * Stores the persisted text in PlayFab user data alongside its version, the saving device's hash
 * and the build, and keeps the last exchanged version in PlayerPrefs. Saves first read the
 * server's version and device, then upload, download or, in the conflict scene, ask the player.
 * Loads weigh the server version against lastSyncedVersion and PersistData.SerialisedVersion.
 * Downloads go to PersistData.Deserialise as Source.Server, and every success records its version
 * through SetSyncedVersion.
 */
using System;
using System.Collections.Generic;
using PridaVia;
using Beldera.Gameserver;
using Confirmator;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine.Assertions;

using Action = System.Action;
using UnityEngine.SceneManagement;

namespace Beldera.Persist
{
	public class PlayFabConnector : Connector
	{
		public const string dataKey = "persist";
		public const string versionKey = "serverVersion";
		public const string deviceKey = "device";
		public const string buildKey = "builVersion";
		/// <summary>
		/// -1 marks the hash as not yet computed.
		/// </summary>
		private static int _deviceId = -1;
		public const string localVersionKey = "lastSyncedVersion";
		public bool enableSyncing = true;
		public string SceneNameForConflicts = "menu";

		/// <summary>
		/// Last version uploaded or downloaded; 0 means never synced, which lets any server copy be
		/// downloaded.
		/// </summary>
		private int lastSyncedVersion;
		private bool syncedAfterSignIn;
		/// <summary>
		/// Set when the player keeps local progress in a load conflict; the next save then skips
		/// the server check, and a successful unverified upload clears it.
		/// </summary>
		private bool internalVerificationDisable;
		private float lastTimeRequest;

		public void Awake()
		{
			// Read before any load, so a restart resumes from the version last exchanged.
			lastSyncedVersion = PlayerPrefs.GetInt(localVersionKey, 0);
			CLogger.LogFormat("#persist# synced version set to {0} on awake", lastSyncedVersion);
			GameserverManager.OnSignedIn += OnSignedIn;
			GameserverManager.OnSignedOut += OnSignedOut;
		}

		public void OnDestroy()
		{
			GameserverManager.OnSignedIn -= OnSignedIn;
			GameserverManager.OnSignedOut -= OnSignedOut;
		}

		private void OnSignedIn(Platform pl)
		{
			// Only the first sign-in after a sign-out loads; OnSignedOut re-arms it.
			if (!syncedAfterSignIn)
			{
				CLogger.LogFormat("#persist# Try to sync persist data with playfab.");
				LoadSerialisedData((s, source, v) => PersistData.Instance.Deserialise(s, source, v));
				syncedAfterSignIn = true;
			}
		}

		private void OnSignedOut(Platform pl)
		{
			syncedAfterSignIn = false;
		}

		public override void SaveSerialisedData(string data, int version)
		{
			SaveSerialisedData(data, version, true);
		}

		public static int DeviceId
		{
			get
			{
				if (_deviceId == -1)
				{
					// Cached hash of the device identifier, compared with deviceKey from the
					// server to recognise this device's own uploads.
					_deviceId = Animator.StringToHash(SystemInfo.deviceUniqueIdentifier);
				}

				return _deviceId;
			}
		}

		public void SaveSerialisedData(string data, int version, bool verifyServerVersion)
		{
			// With syncing off the server check is skipped, so saves overwrite the server copy.
			if (!enableSyncing)
			{
				verifyServerVersion = false;
			}

			CLogger.LogFormat("#persist# Save serialised data to playfab (verify version = {0})....",
				verifyServerVersion && !internalVerificationDisable);
			// A version already exchanged is not sent again; this stops the forced save that
			// follows a server download from uploading it back.
			if (version == lastSyncedVersion)
			{
				CLogger.LogFormat("#persist# No need to sync version {0} with playfab server.", version);
				return;
			}

			if (Connection.Instance.status == Status.Connected && PlayFabClientAPI.IsClientLoggedIn())
			{
				if (verifyServerVersion && !internalVerificationDisable)
				{
					API.GetData(new List<string>() {versionKey, deviceKey}, (result) =>
					{
						// The server copy is overwritten when it is still at lastSyncedVersion or
						// was written by this device: with lastSynced 10, server 10 and local 12,
						// version 12 is uploaded and recorded.
						if (result.Data.ContainsKey(versionKey))
						{
							//version on server is equals to this. send but without verification.
							if (int.Parse(result.Data[versionKey].Value) == lastSyncedVersion ||
							    (result.Data.ContainsKey(deviceKey) &&
							     int.Parse(result.Data[deviceKey].Value) == DeviceId))
							{
								API.SetData(new Dictionary<string, string>()
								{
									{dataKey, data},
									{versionKey, version.ToString()},
									{buildKey, Application.version},
									{deviceKey, DeviceId.ToString()}
								}, () => { SetSyncedVersion(version); });
							}
							// version is not same and the conflict scene is not opened.
							else if (!SceneManager.GetActiveScene().name.Equals(SceneNameForConflicts))
							{
								// Outside the conflict scene the lower version loses: server 8
								// with lastSynced 10 is overwritten, while server 14 is downloaded
								// over local data.
								if (int.Parse(result.Data[versionKey].Value) < lastSyncedVersion)
								{
									// holes in data;
									API.SetData(new Dictionary<string, string>()
									{
										{dataKey, data},
										{versionKey, version.ToString()},
										{buildKey, Application.version},
										{deviceKey, DeviceId.ToString()}
									}, () => { SetSyncedVersion(version); });
								}
								else
								{
									// download server data.
									LoadSerialisedData((s, source, v) => PersistData.Instance.Deserialise(s, source, v),
										true);
								}
							}
							else
							{
								// conflict
								Debug.LogFormat("#persist# Resolve conflict (loaded: {0}, lastSynced: {1}, serialised: {2},) ....", version, lastSyncedVersion, PersistData.Instance.SerialisedVersion);
								// The dialog appears only when no other is showing; otherwise
								// nothing is sent and the next save tries again. One choice
								// resends with version + 1 and no check, and the other downloads
								// the server copy.
								if (ConfirmationManager.instance != null &&
								    !ConfirmationManager.instance.isActive)
								{
									ConfirmationManager.instance.Confirm("Progress not synchronised",
										"You have different progress saved from other device. What saves do you want to use?",
										"Restore server version",
										"Use current progress", () =>
										{
											//send data again with disabled verification
											SaveSerialisedData(data, version + 1, false);
										}, () =>
										{
											//download server data
											LoadSerialisedData(
												(s, source, v) => PersistData.Instance.Deserialise(s, source, v), true);

										});
								}
							}
						}
						else
						{
							// No version on the server yet, so the data is uploaded without a
							// check.
							SaveSerialisedData(data, version, false);
						}
					});
				}
				else
				{
					API.SetData(new Dictionary<string, string>()
					{
						{dataKey, data},
						{versionKey, version.ToString()},
						{buildKey, Application.version},
						{deviceKey, DeviceId.ToString()}
					}, () =>
					{
						SetSyncedVersion(version);
						internalVerificationDisable = false;
					});
				}
			}
			else
			{
				CLogger.LogFormat("#persist# Can't sync with playfab. status = {0}, signedIn = {1}",
					Connection.Instance.status, PlayFabClientAPI.IsClientLoggedIn());
			}
		}

		private void SetSyncedVersion(int version)
		{
			PlayerPrefs.SetInt(localVersionKey, version);
			PlayerPrefs.Save();
			CLogger.LogFormat("#persist# version {0} synced with playfab server", version);
			lastSyncedVersion = version;
		}

		public override void LoadSerialisedData(Action<string, Source, int> processDataAfterLoad)
		{
			LoadSerialisedData(processDataAfterLoad, false);
		}

		public void LoadSerialisedData(Action<string, Source, int> processDataAfterLoad, bool forceServerVersion)
		{
			if (!PersistData.Instance.ApplicationIsPlaying)
			{
				return;
			}

			if (!enableSyncing)
			{
				// With syncing off, any differing server version is downloaded.
				forceServerVersion = true;
			}

			if (PlayFabClientAPI.IsClientLoggedIn())
			{
				float requestTime = Time.realtimeSinceStartup;
				lastTimeRequest = requestTime;
				CLogger.LogFormat("#persist# ({0}) Loading serialised data from playfab.... ({1}) ", requestTime,
					GetInstanceID());

				API.GetData(new List<string>() {dataKey, versionKey, deviceKey},
					(result) =>
					{
						CLogger.LogFormat("#persist# ({0}, last: {1}) serialised data from playfab received....({2}) ",
							requestTime, requestTime == lastTimeRequest, GetInstanceID());
						if (result.Data != null && result.Data.ContainsKey(dataKey) &&
						    result.Data.ContainsKey(versionKey))
						{
							int serverVersion = int.Parse(result.Data[versionKey].Value);
							int deviceVersion = result.Data.ContainsKey(deviceKey)
								? int.Parse(result.Data[deviceKey].Value)
								: -1;

							// new version was saved on server
							if (serverVersion != lastSyncedVersion && (
								    lastSyncedVersion == PersistData.Instance.SerialisedVersion ||
								    forceServerVersion || lastSyncedVersion == 0))
							{
								// Downloads when the server moved and nothing is unsynced locally,
								// when forced, or when never synced: lastSynced 10, serialised 10
								// and server 13 loads 13.
								CLogger.LogFormat("#persist# version on server, download ....");
								processDataAfterLoad(result.Data[dataKey].Value, this.Source,
									serverVersion);
								// Recorded right after the asynchronous deserialise starts, so the
								// forced save that follows carries version 13 and is skipped as
								// already synced.
								SetSyncedVersion(serverVersion);
							}
							else if (serverVersion == lastSyncedVersion)
							{
								CLogger.LogFormat("#persist# No change on server ....");
							}
							// Load version is not equals to synced
							else if (!SceneManager.GetActiveScene().name.Equals(SceneNameForConflicts))
							{
								// With local changes pending and outside the conflict scene, the
								// server wins only when it is more than five versions ahead: with
								// lastSynced 10, server 16 downloads and server 15 is ignored.
								if (lastSyncedVersion == 0 || lastSyncedVersion + 5 < serverVersion)
								{
									processDataAfterLoad(result.Data[dataKey].Value, this.Source,
										serverVersion);
									SetSyncedVersion(serverVersion);
								}
							}
							//conflict for any device with different id than from device who saved
							else if ((serverVersion != lastSyncedVersion &&
							          lastSyncedVersion != PersistData.Instance.SerialisedVersion) &&
							         deviceVersion != DeviceId)
							{
								// Reached only in the conflict scene, with unsynced local changes
								// and a server copy written by another device.
								Debug.LogFormat("#persist# Resolve conflict (loaded: {0}, lastSynced: {1}, serialised: {2},) ....", serverVersion, lastSyncedVersion, PersistData.Instance.SerialisedVersion);
								if (ConfirmationManager.instance != null &&
								    !ConfirmationManager.instance.isActive)
								{
									ConfirmationManager.instance.Confirm(
										"Progress not synchronised",
										"You have different progress saved from other device. What saves do you want to use?",
										"Use current progress", "Restore server version",
										() =>
										{
											processDataAfterLoad(result.Data[dataKey].Value, this.Source,
												serverVersion);
											SetSyncedVersion(serverVersion);
										}, () =>
										{
											// Keeping local progress forces a save whose upload
											// skips the server check, overwriting the server copy.
											internalVerificationDisable = true;
											PersistData.Instance.Save(true);
										});
								}
							}
							else
							{
								// Reached in the conflict scene when this device wrote the newer
								// server copy while local changes are pending; the case is only
								// logged.
								CLogger.LogFormat(
									"#persist# Not implementet sate in playfab response version = {0},lastsynced version = {1}, serialisedVersion = {2}....",
									serverVersion, lastSyncedVersion, PersistData.Instance.SerialisedVersion);
							}
						}
						else
						{
							CLogger.LogFormat("#persist# No data on server, call force save ....");
							// An empty server is seeded by a forced save, which reaches the
							// connectors hooked in PersistData.OnEnable.
							PersistData.Instance.Save(true);
						}
					});
			}
			else
			{
				CLogger.LogFormat("#persist# User offline, cant load from Playfab");
			}
		}

		public override Source Source
		{
			// A Server source makes PersistData deserialise this connector's data asynchronously
			// and force a save afterwards.
			get { return Source.Server; }
		}
	}
}
