using UnityEngine;

/// <summary>
/// The rotation of the whole model: ModelManager sets it from the RotateTo node of info.xml
/// (identity when the model has none) and hands it to BELVAVAN_bin.BufferToSceneBegin.
/// </summary>
public static class BasicRotation
{
	public static Quaternion rotation = Quaternion.identity;
}
