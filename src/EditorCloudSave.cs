/*
 * Fallback backend that reports no cloud or save UI support; Save and Load call the callback at
 * once, if one is given, with a failure.
 */
using UnityEngine;

public class EditorCloudSave : CloudSave
{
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
		if (result != null)
		{
			result(new SaveResult(false, "Platform not supported."));
		}
	}


	// MARK: Load

	public override void Load(string id, System.Action<LoadResult> result)
	{
		if (result != null)
		{
			// Passing null data makes LoadResult.Success false.
			result(new LoadResult(null, "Platform not supported."));
		}
	}


	// MARK: Cloud

	public override bool IsCloudSaveSupported()
	{
		return false;
	}
}
