/*
 * Turns a showcase camera rig. A coroutine spins it slowly on its own until the user drags with
 * one finger. Update reads the touch phases each frame: a drag turns yaw about the world axis and
 * pitch about the camera's own axis, and after release the last drag delta keeps turning the
 * camera while it decays by 0.9 each frame. When that momentum drops below one unit and no drag is
 * active, the automatic spin resumes. Touches that begin over UI elements are ignored, and pitch
 * is held between 40 and 80 degrees.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class BuyShipCameraManager : MonoBehaviour
{
	public GameObject	_CameraObject;
	public Camera		_MainCamera;
	
	private Transform	_transformCamera;
	
	private float		sensitivity;
	private Vector2		touch_pos;
	private Vector2		past_touch_pos;
	private Vector2		touch_vec = Vector2.zero;
	
	private bool		is_camera_rotate;
	
	private bool		isAutoRotate;
	
	private float		limitCameraMinAngle = 40.0f;
	private float		limitCameraMaxAngle = 80.0f;
	/// <summary>
	/// eulerAngles.x reads in 0..360, so a pitch pushed below zero wraps to a large value; anything
	/// above 245 is treated as under the minimum, e.g. -5 reads as 355 and is reset to 40.
	/// </summary>
	private float		limitCameraOppositeCenter = 245.0f;	// 해안선 반대 방향의 카메라 각도
	
	void Start ()
	{
		_transformCamera = _CameraObject.transform;
		
		isAutoRotate = true;
		
		StartCoroutine("AutoCameraRotate");
	}
	
	void Update ()
	{
		// Scales turn speed by frame time and zoom: at field of view 40 it is 1.5 × deltaTime, and
		// at 60 it is 2.25 × deltaTime.
		sensitivity = 1.5f * Time.deltaTime * (_MainCamera.fieldOfView / 40.0f);
		
		TouchBegan();
		TouchMoved();
		TouchEnded();
		
		// After release touch_vec still holds the last delta; a 20-unit delta takes 29 frames of
		// ×0.9 to fall below 1.
		if (isCameraMoving()){
			touch_vec *= 0.9f;
			CameraRotate(touch_vec.x, touch_vec.y);
		}
	}
	
	// Touch Began
	private void TouchBegan ()
	{
		bool is_on_control = false;
		
		if (Input.touchCount != 1) return;
		if (Input.GetTouch(0).phase != TouchPhase.Began) return;
		
		touch_pos = Input.GetTouch(0).position;
		// A touch that starts over a UI element is left to the UI and does not rotate the camera.
		if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)) {
			is_on_control = true;
		}
		
		if (is_on_control) {
			return;
		}
		
		// Zeroing the momentum makes a new touch stop any inertial turn at once, and the automatic
		// spin is switched off.
		touch_vec = Vector2.zero;
		past_touch_pos = touch_pos;
		
		is_camera_rotate = true;
		isAutoRotate = false;
	}
	
	// Touch Moved
	private void TouchMoved ()
	{
		bool is_on_control = false;
		
		if (Input.touchCount != 1) return;
		if (Input.GetTouch(0).phase != TouchPhase.Moved) return;
		
		touch_pos = Input.GetTouch(0).position;
		if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)) {
			is_on_control = true;
		}
		
		if (is_on_control) {
			return;
		}

		if (is_camera_rotate) {
			touch_vec = touch_pos - past_touch_pos;
			
			// A zero delta is skipped without updating past_touch_pos.
			if (touch_vec.magnitude == 0) return;
			
			CameraRotate(touch_vec.x, touch_vec.y);
			
			past_touch_pos = touch_pos;
		}
	}
	
	// Touch Ended
	private void TouchEnded ()
	{
		bool is_on_control = false;
		
		if (Input.touchCount != 1) return;
		if (Input.GetTouch(0).phase != TouchPhase.Ended) return;
		
		touch_pos = Input.GetTouch(0).position;
		if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)) {
			is_on_control = true;
		}
		
		// The drag flag is cleared even when the finger lifts over a control, so a drag never
		// stays active.
		is_camera_rotate = false;
		
		if (is_on_control) {
			return;
		}
	}
	
	// 카메라가 움직이고 있는지 확인
	private bool isCameraMoving ()
	{
		// The int cast truncates, so a component such as 0.95 counts as 0 and the camera is
		// treated as stopped.
		if ((int)Mathf.Abs(touch_vec.x) > 0 || (int)Mathf.Abs(touch_vec.y) > 0){
			return true;
		}
		
		else{
			// The automatic spin restarts only when both the drag and the momentum have ended.
			if (is_camera_rotate == false && isAutoRotate == false){
				isAutoRotate = true;
			}
			return false;
		}
	}
	
	/// <summary>
	/// Adds 0.1 degrees of yaw on each resume. WaitForSeconds cannot resume more than once per
	/// frame, so the spin rate depends on frame rate, about 6 degrees per second at 60 fps.
	/// </summary>
	private IEnumerator AutoCameraRotate ()
	{		
		while (true) {
			if (isAutoRotate){
				// 일정 속도로 카메라 돌리기
				_CameraObject.transform.eulerAngles = new Vector3(_CameraObject.transform.eulerAngles.x,
					_CameraObject.transform.eulerAngles.y + 0.1f, 0);
			}
			yield return new WaitForSeconds(0.01f);
		}
	}

	private void CameraRotate (float moveX, float moveY)
	{
		// Caps the vertical drag delta at ±40 before scaling, using the same value as the minimum
		// pitch.
		if (moveY > limitCameraMinAngle){
			moveY = limitCameraMinAngle;
		}
		else if (moveY < -limitCameraMinAngle){
			moveY = -limitCameraMinAngle;
		}
		
		// Yaw turns about the world up axis so the horizon stays level, and pitch turns about the
		// camera's own x axis.
		_transformCamera.Rotate(new Vector2(0, moveX * sensitivity), Space.World);
		_transformCamera.Rotate(new Vector2(-moveY * sensitivity, 0), Space.Self);
		
		if (_transformCamera.eulerAngles.x < limitCameraMinAngle || _transformCamera.eulerAngles.x > limitCameraOppositeCenter){
			_transformCamera.eulerAngles = new Vector3(limitCameraMinAngle, _transformCamera.eulerAngles.y, 0);
		}
		else if (_transformCamera.eulerAngles.x > limitCameraMaxAngle){
			if (_transformCamera.eulerAngles.x <= limitCameraOppositeCenter) {
				_transformCamera.eulerAngles = new Vector3(limitCameraMaxAngle, _transformCamera.eulerAngles.y, 0);
			}
		}
	}

	void OnDisable()
	{
		// The coroutine is stopped by name, which matches how Start started it.
		StopCoroutine("AutoCameraRotate");
	}
}
