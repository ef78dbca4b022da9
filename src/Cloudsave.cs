/*
 * Defines the contract for platform cloud-save backends. Subclasses report whether cloud saving
 * and a save UI are available, and deliver Save and Load outcomes through callbacks that receive a
 * SaveResult or a LoadResult. Initialize is an empty virtual hook that subclasses can override.
 */
using UnityEngine;

public abstract class CloudSave
{
	public class SaveResult
	{
		public bool		success;
		public string	error;
	
		public SaveResult(bool success, string error = "")
		{
			this.success	= success;
			this.error		= error;
		}
	}


	public class LoadResult
	{
		public CloudSaveData	data;
		public string			error;
	
		public LoadResult(CloudSaveData data, string error = "")
		{
			this.data	= data;
			this.error	= error;
		}
	
		public bool Success
		{
			get
			{
				// Success depends only on data being present, so the error text is never checked;
				// null data with an empty error still counts as a failure.
				return data != null;
			}
		}
	}


	// MARK: Initialization

	public virtual void Initialize()
	{
	}


	// MARK: Save

	public abstract bool IsSaveUiSupported();
	public abstract void ShowSaveUi();
	public abstract void Save(string id, CloudSaveData data, System.Action<SaveResult> result);


	// MARK: Load

	public abstract void Load(string id, System.Action<LoadResult> result);


	// MARK: Cloud

	public abstract bool IsCloudSaveSupported();
}
