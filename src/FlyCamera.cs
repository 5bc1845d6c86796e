/*
 * Free-flying camera driven by ControlFreak2 input axes. Each Update, unless a set match is
 * paused, it moves along its forward and right axes and reads look input scaled by sensitivity. It
 * smooths that input with SmoothDamp and writes the accumulated pitch and yaw to localEulerAngles.
 * An on-screen joystick is instantiated in Awake and shown or hidden along with this component.
 */
using UnityEngine;


using ControlFreak2;

public class FlyCamera : MonoBehaviour {
	
	public static FlyCamera Instance;

	public Transform JoystickPrefab;

	public float FlySpeed = 10f;
	public float FlyDamping = 2f;
	public float PushForce = 2f;
	public float Damping = 0.05f;
	
	public float SensitivityVertical = 5f;
    public float SensitivityHorizontal = 5f;

	public Vector2 LimitVertical = new Vector2(-75, 45);
	public Vector2 LimitHorizontal = new Vector2(-360, +360);

	private Vector2 rotation;

	private Vector2 mouseDelta;
    private Vector2 smoothDelta;

	private Vector2 deltaVelocity;
	private Vector3 velocity;

	private bool canControl = true;

	protected void Awake() {
		Instance = this;

		// The field is replaced with the scene copy, so later show and hide calls act on the
		// instance rather than the prefab asset.
		JoystickPrefab = Instantiate(JoystickPrefab);
		JoystickPrefab.gameObject.SetActive(false);
	}

    protected void OnEnable() {
		velocity = Vector3.zero;
		smoothDelta = Vector2.zero;
		deltaVelocity = Vector2.zero;

		// Syncs the stored angles with the current pose so re-enabling does not snap the view.
		rotation.x = transform.localEulerAngles.x;
		rotation.y = transform.localEulerAngles.y;

		JoystickPrefab.gameObject.SetActive(true);
	}

	protected void OnDisable() {
		if (JoystickPrefab != null) {
			JoystickPrefab.gameObject.SetActive(false);
		}
    }

    protected void Start() {
		rotation.x = transform.localEulerAngles.x;
		rotation.y = transform.localEulerAngles.y;
    }

	public void DisableControls() {
		JoystickPrefab.gameObject.SetActive(false);
	}

	protected void Update() {
		if (Manager.Instance.GameSet) {
			if (Manager.Instance.Paused) {
				return;
			}
		}
		
		Movement ();
		GetInput ();
		SmoothDamp ();
		Apply ();
	}

	private void Movement() {
		Vector3 tempVertical = transform.forward * ControlFreak2.CF2Input.GetAxis ("Vertical") * FlySpeed;
		Vector3 tempHorizontal = transform.right * ControlFreak2.CF2Input.GetAxis ("Horizontal") * FlySpeed;

		velocity = tempVertical + tempHorizontal;

		transform.position += velocity * Time.deltaTime;
	}

	private void GetInput() {
		mouseDelta = Vector2.zero;

		if (!canControl) {
			return;
		}

		mouseDelta = new Vector2 (ControlFreak2.CF2Input.GetAxis ("Mouse X"), ControlFreak2.CF2Input.GetAxis ("Mouse Y"));

		mouseDelta.x *= SensitivityHorizontal;
		// The negation makes upward input lower the pitch angle, which tilts the view up.
		mouseDelta.y *= -SensitivityVertical;
	}

	private void SmoothDamp() {
		// Mouse Y feeds rotation.x (pitch) and Mouse X feeds rotation.y (yaw), hence the swapped
		// components.
		smoothDelta = Vector2.SmoothDamp (smoothDelta, new Vector2(mouseDelta.y, mouseDelta.x), ref deltaVelocity, Damping, float.PositiveInfinity, Time.deltaTime);
		rotation += smoothDelta;
		// Wraps before clamping. Example: pitch 190 becomes -170, then clamps to the default lower
		// limit of -75.
		rotation.x += rotation.x < -180f ? 360 : rotation.x > 180f ? -360 : 0;
		rotation.y += rotation.y < -360f ? 360 : rotation.y > 360f ? -360 : 0;

		rotation.x = Mathf.Clamp (rotation.x, LimitVertical.x, LimitVertical.y);
		rotation.y = Mathf.Clamp (rotation.y, LimitHorizontal.x, LimitHorizontal.y);
	}

	private void Apply() {
		transform.localEulerAngles = rotation;
	}

	public void CanControl(bool value) {
		canControl = value;
	}

	protected void OnCollisionStay(Collision c) {
		Vector3 pushDir = c.contacts[0].point - transform.position;
		pushDir = -pushDir.normalized;
		velocity = pushDir * PushForce;
	}
}
