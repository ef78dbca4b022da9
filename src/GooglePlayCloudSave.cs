/*
 * Backs cloud saves with Google Play Games snapshots through the Prime31 plugin. Save and Load
 * store the caller's callback by snapshot id, start the plugin request, and finish when a
 * GPGManager event fires, so Initialize must run first to subscribe those handlers. Save outcomes
 * and load failures go to every pending callback at once, while a successful load is matched to
 * its callback by snapshot name. Requests made while not signed in fail at once, without
 * contacting the service.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;

public class GooglePlayCloudSave : CloudSave
{
	/// <summary>
	/// Pending callbacks keyed by id; a second request for the same id before completion replaces
	/// the earlier callback, which is then never called.
	/// </summary>
	private Dictionary<string, System.Action<SaveResult>>	saveResults	= new Dictionary<string, System.Action<SaveResult>>();
	private Dictionary<string, System.Action<LoadResult>>	loadResults	= new Dictionary<string, System.Action<LoadResult>>();


	// MARK: Initialization

	public override void Initialize()
	{
		base.Initialize();

		GPGManager.saveSnapshotSucceededEvent			+= OnSaveSnapshotSucceeded;
		GPGManager.saveSnapshotFailedEvent					+= OnSaveSnapshotFailed;

		GPGManager.loadSnapshotSucceededEvent				+= OnLoadSnapshotSucceeded;
		GPGManager.loadSnapshotFailedEvent		        		+= OnLoadSnapshotFailed;
	}


	// MARK: Save

	public override bool IsSaveUiSupported()
	{
		return false;
	}

	public override void ShowSaveUi()
	{
	}

	public override void Save(string id, CloudSaveData data, System.Action<SaveResult> result)
	{
		Logger.Log("isSignedIn: " + PlayGameServices.isSignedIn());

		if (!PlayGameServices.isSignedIn())
		{
			if (result != null)
			{
				result(new SaveResult(false, "Not signed in"));
			}
		}
		else
		{
			saveResults[id] = result;

			// Sends only the byte payload and description; the CloudSaveData name and timestamp
			// are not passed.
			PlayGameServices.saveSnapshot(id, true, data.data, data.description, GPGSnapshotConflictPolicy.LAST_KNOWN_GOOD);
		}
	}

	void OnSaveSnapshotSucceeded()
	{
		// The event carries no snapshot id, so every stored save callback gets the same outcome,
		// once.
		foreach (var saveResult in saveResults.Values)
		{
			if (saveResult != null)
			{
				saveResult(new SaveResult(true, string.Empty));
			}
		}
		saveResults.Clear();
	}

	void OnSaveSnapshotFailed(string error)
	{
		foreach (var saveResult in saveResults.Values)
		{
			if (saveResult != null)
			{
				saveResult(new SaveResult(false, error));
			}
		}
		saveResults.Clear();
	}


	// MARK: Load

	public override void Load(string id, System.Action<LoadResult> result)
	{
		Logger.Log("isSignedIn: " + PlayGameServices.isSignedIn());

		if (!PlayGameServices.isSignedIn())
		{
			if (result != null)
			{
				result(new LoadResult(null, "Not signed in"));
			}
		}
		else
		{
			loadResults[id] = result;

			PlayGameServices.loadSnapshot(id);
		}
	}

	void OnLoadSnapshotSucceeded(GPGSnapshot snapshot)
	{
			string name = snapshot.metadata.name;
			System.Action<LoadResult> loadResult	= null;

		// Only a pending load whose id equals the returned snapshot's metadata name is answered;
		// otherwise the event is ignored and nothing is removed.
		if (loadResults.TryGetValue(name, out loadResult) && loadResult != null)
		{
			CloudSaveData	cloudSave = new CloudSaveData();

			cloudSave.id					= name;
            cloudSave.name = string.Empty;
			cloudSave.description					= snapshot.metadata.description;
			cloudSave.data					= snapshot.snapshotData;
			cloudSave.lastModifiedTimestamp	= snapshot.metadata.lastModifiedTimestamp;

            // Removed before invoking, so a callback that loads the same id again registers a
            // fresh entry instead of having it deleted.
            loadResults.Remove(name);
            loadResult(new LoadResult(cloudSave, string.Empty));
		}
	}

	void OnLoadSnapshotFailed(string error)
	{
		// The failure event carries no id, so every pending load fails with the same error.
		foreach (var loadResult in loadResults.Values)
		{
			if (loadResult != null)
			{
				loadResult(new LoadResult(null, error));
			}
		}
		loadResults.Clear();
	}


	// MARK: Cloud

	public override bool IsCloudSaveSupported()
	{
		Logger.LogError("Nincs készen!");

		return true;
	}
}
