using UnityEngine;

/// <summary>
/// The GameMain map camera.
/// </summary>
public class CameraManager : MonoBehaviour
{
	// The pose kept while the player is away from GameMain; a new login starts from the default one.
	static bool is_saved_transform;

	public static void InitCameraTransform()
	{
		is_saved_transform = false;
	}

	public void ZoomOut()
	{
		throw new System.NotImplementedException();
	}
}
