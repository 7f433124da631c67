using UnityEngine;

/// <summary>
/// The GameMain map camera.
/// </summary>
public class CameraManager : MonoBehaviour
{
	public static void InitCameraTransform()
	{
		throw new System.NotImplementedException();
	}

	public void ZoomOut()
	{
		throw new System.NotImplementedException();
	}
}
