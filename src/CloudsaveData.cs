/*
 * Holds one save slot's raw bytes with its id, name, description and last-modified time; IsEmpty
 * checks only whether the bytes are present.
 */
using UnityEngine;

public class CloudSaveData
{
	public byte[]	data						= null;

	public string	id							= null;
	public string	name						= null;
	public string	description					= null;
	public double	lastModifiedTimestamp		= 0.0;

	public bool IsEmpty																		
	{
		get																					
		{																						
			return data == null;															
		}
	}
}
