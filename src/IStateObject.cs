using UnityEngine;

/// <summary>
/// An object of the level that DynamicSave saves at a checkpoint and puts back on a retry.
/// </summary>
public interface IStateObject
{
	void SaveState(Vector3 playerPos, Vector3 cameraPos);

	void ResetToInitialState();

	void ResetToPreviousState();
}
