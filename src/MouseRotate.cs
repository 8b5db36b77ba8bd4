/*
 * Works as an orbit camera. A one-finger or mouse drag that starts on the collider named Main
 * turns the UIController turntable horizontally and pitches the camera vertically. A two-finger
 * pinch zooms by changing distanceOffset. Move turns this input into a camera pose, a turntable
 * rotation and a near clip plane.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MouseRotate : MonoBehaviour
{
	public Transform target;
	public float distance = 5;

	public float xSpeed = 120;
	public float ySpeed = 120;
	public float yMinLimit = -20;
	public float yMaxLimit = 80;

	public float distanceMin = .5f;
	public float distanceMax = 15;

	public float yOffset = .1f;

	public Vector2 startPosition;

	/// <summary>
	/// Start sets these limits so that initialDistance plus distanceOffset stays within
	/// distanceMin..distanceMax. For example, a distance of 5 with limits 0.5 and 15 gives offsets
	/// from -4.5 to 10.
	/// </summary>
	public float distanceOffsetMin;
	public float distanceOffsetMax;
	public float distanceOffset;

	/// <summary>
	/// This is the distance to the target measured in Start. Move adds distanceOffset to it, so
	/// pinch zoom is stored only as an offset.
	/// </summary>
	private float initialDistance;

	public Camera myCamera;

	private float x = 0.0f;
	private float y = 0.0f;
	/// <summary>
	/// While two touches are down this is true; once fewer remain, startPosition is zeroed so the
	/// next one-finger drag starts fresh.
	/// </summary>
	private bool wasDoubleTouching;
	/// <summary>
	/// Stays true from a press that began on Main until the mouse is released or the first touch
	/// ends; rotation by dragging happens only while it is set.
	/// </summary>
	private bool mainCollider;

	// Use this for initialization
	void Start ()
	{
		Vector3 angles = transform.eulerAngles;
		// Pitch starts from the camera's X rotation; yaw is not read, because a horizontal drag
		// turns the turntable instead.
		y = angles.x;
		distance = Vector3.Distance (transform.position, target.position);
		initialDistance = Vector3.Distance (transform.position, target.position);
		distanceOffsetMin = distanceMin - distance;
		distanceOffsetMax = distanceMax - distance;
		myCamera = this.gameObject.GetComponent<Camera>();
		Move ();

	}

	void LateUpdate ()
	{
		// The release is checked before the pointer-over-UI return, so releasing over a UI element
		// still clears mainCollider.
		if (Input.GetMouseButtonUp (0) || Input.touchCount > 0 && Input.GetTouch (0).phase == TouchPhase.Ended) 
		{
			mainCollider = false;
		}
		// While the pointer is over a UI element, all camera input is skipped for this frame.
		if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject ()) 
		{
			return;
		}
		
		if(wasDoubleTouching == true && Input.touchCount < 2)
		{
			startPosition = Vector2.zero;
			wasDoubleTouching = false;
		}

		if(Input.touchCount == 2)
		{
			// Store both touches.
			Touch touchZero = Input.GetTouch(0);
			Touch touchOne = Input.GetTouch(1);
			
			// Find the position in the previous frame of each touch.
			Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
			Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;
			
			// Find the magnitude of the vector (the distance) between the touches in each frame.
			float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
			float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;
			
			// Find the difference in the distances between each frame.
			float deltaMagnitudeDiff = (prevTouchDeltaMag - touchDeltaMag) * (0.01f);
			distanceOffset = Mathf.Clamp (distanceOffset + deltaMagnitudeDiff, distanceOffsetMin, distanceOffsetMax);
			
			if (Input.GetTouch (1).phase == TouchPhase.Moved || Input.GetTouch (0).phase == TouchPhase.Moved) 
			{
				Move ();
			}

			// Zeroed on each two-finger frame, so the following single drag re-anchors instead of
			// jumping.
			startPosition = Vector2.zero;
			wasDoubleTouching = true;
		}

		RaycastHit hit = new RaycastHit ();
		// The ray comes from the UIController's UI camera at the mouse position and only hits
		// within 100 units.
		Ray ray = UIController.Instance.uiCamera.ScreenPointToRay (Input.mousePosition);

		if (Physics.Raycast (ray, out hit, 100) == true)
		{
			Vector2 downPoint;
			if (Input.touchCount > 0) 
			{
				downPoint = Input.GetTouch(0).position;
			} 
			else 
			{
				downPoint = Input.mousePosition;
			}

			if (hit.collider.gameObject.name == "Main") 
			{

				if(Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch (0).phase == TouchPhase.Began))
				{
					mainCollider = true;
				}

				if (target) 
				{
					if (Input.touchCount == 1 || Input.GetMouseButton (0)) 
					{
						if (mainCollider) 
						{
							if (Input.GetMouseButton (0) || (Input.touchCount > 0 && Input.GetTouch (0).phase == TouchPhase.Moved)) 
							{
								// A jump of 200 pixels or more, such as from a zeroed
								// startPosition or a new touch elsewhere, only re-anchors
								// startPosition and does not rotate.
								if (Vector2.Distance (startPosition, downPoint) < 200) 
								{
									// x is a per-frame delta, not an accumulated angle; Move adds
									// it to the turntable's Z rotation and clears it. Horizontal
									// speed scales with distance.
									x = -((downPoint.x - startPosition.x) * (0.02f) * xSpeed * distance * (0.02f));
									// Dragging upward lowers y, and Move then clamps it to
									// yMinLimit..yMaxLimit.
									y -= (downPoint.y - startPosition.y) * (0.02f) * ySpeed * (0.02f);
									startPosition = downPoint;

									Move ();
								}
								else
								{
									startPosition = downPoint;
								}
							} 
							else 
							{
								startPosition = downPoint;
							}
						}
					}
				}
			}
		}
	}

	private void Move()
	{
		y = ClampAngle (y, yMinLimit, yMaxLimit);

		// The yaw is fixed at 180 degrees, so the camera only pitches. It sits distance units
		// along the rotated -Z from the target, raised by yOffset.
		Quaternion rotation = Quaternion.Euler (y, 180.0f, 0);
		distance = initialDistance + distanceOffset;
		Vector3 negDistance = new Vector3 (0.0f, 0.0f, -distance);
		Vector3 position = rotation * negDistance + target.position + (new Vector3 (0, yOffset, 0));
		transform.rotation = rotation;
		transform.position = position;

		// The turntable turns only when a UIController exists. The pending x is cleared after it
		// is applied, and rotateToDefault is turned off.
		if(UIController.Instance)
		{
			Vector3 currentRotation = UIController.Instance.turnTable.transform.localRotation.eulerAngles;
			UIController.Instance.turnTable.transform.localRotation = Quaternion.Euler(currentRotation + new Vector3(0,0,x));
			x = 0.0f;

			UIController.Instance.rotateToDefault = false;
		}

		// The first matching case sets the near clip plane. For example, distance 2.6 with y 35
		// gives 1.5, while distance 2.6 with y 25 gives 0.01.
		if (distance > 3 && y > 20)
		{
			myCamera.nearClipPlane = 2.0f;
		}
		else if (distance > 2.4f && y > 30)
		{
			myCamera.nearClipPlane = 1.5f;
		}
		else if (distance > 1.5f && y > 30)
		{
			myCamera.nearClipPlane = 0.75f;
		}
		else
		{
			myCamera.nearClipPlane = 0.01f;
		}

	}

	/// <summary>
	/// Shifts the angle by at most one turn and then clamps it. For example, 370 becomes 10 before
	/// clamping, and -370 becomes -10.
	/// </summary>
	public static float ClampAngle(float angle, float min, float max)
	{
		if (angle < -360)
		{
			angle += 360;
		}

		if (angle > 360)
		{
			angle -= 360;
		}

		return Mathf.Clamp (angle, min, max);
	}
}
