using UnityEngine;

/// <summary>
/// The GameMain map camera.
/// </summary>
public class CameraManager : MonoBehaviour
{
	public Camera cameraMap;

	public const float Max_Field_Of_View = 60f;

	// The pose kept while the player is away from GameMain; a new login starts from the default one.
	static bool is_saved_transform;
	static Vector3 saved_position;
	static float saved_field_of_view;

	public static void InitCameraTransform()
	{
		is_saved_transform = false;
	}

	void Awake()
	{
		if (is_saved_transform)
		{
			cameraMap.transform.position = saved_position;
			cameraMap.fieldOfView = saved_field_of_view;
		}
	}

	void OnDestroy()
	{
		is_saved_transform = true;
		saved_position = cameraMap.transform.position;
		saved_field_of_view = cameraMap.fieldOfView;
	}

	public void ZoomOut()
	{
		cameraMap.fieldOfView = Max_Field_Of_View;
	}
}
