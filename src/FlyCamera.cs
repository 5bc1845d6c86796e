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

		JoystickPrefab = Instantiate(JoystickPrefab);
		JoystickPrefab.gameObject.SetActive(false);
	}

    protected void OnEnable() {
		velocity = Vector3.zero;
		smoothDelta = Vector2.zero;
		deltaVelocity = Vector2.zero;

		this.rotation.x = base.transform.localEulerAngles.x;
		this.rotation.y = base.transform.localEulerAngles.y;

		JoystickPrefab.gameObject.SetActive(true);
	}

	protected void OnDisable() {
		if (JoystickPrefab != null) {
			JoystickPrefab.gameObject.SetActive(false);
		}
    }

    protected void Start() {
		this.rotation.x = base.transform.localEulerAngles.x;
		this.rotation.y = base.transform.localEulerAngles.y;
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
		this.mouseDelta = Vector2.zero;

		if (!canControl) {
			return;
		}

		this.mouseDelta = new Vector2 (ControlFreak2.CF2Input.GetAxis ("Mouse X"), ControlFreak2.CF2Input.GetAxis ("Mouse Y"));

		this.mouseDelta.x *= this.SensitivityHorizontal;
		this.mouseDelta.y *= -this.SensitivityVertical;
	}

	private void SmoothDamp() {
		this.smoothDelta = Vector2.SmoothDamp (this.smoothDelta, new Vector2(this.mouseDelta.y, this.mouseDelta.x), ref this.deltaVelocity, this.Damping, float.PositiveInfinity, Time.deltaTime);
		this.rotation += this.smoothDelta;
		this.rotation.x += this.rotation.x < -180f ? 360 : this.rotation.x > 180f ? -360 : 0;
		this.rotation.y += this.rotation.y < -360f ? 360 : this.rotation.y > 360f ? -360 : 0;

		this.rotation.x = Mathf.Clamp (this.rotation.x, this.LimitVertical.x, this.LimitVertical.y);
		this.rotation.y = Mathf.Clamp (this.rotation.y, this.LimitHorizontal.x, this.LimitHorizontal.y);
	}

	private void Apply() {
		base.transform.localEulerAngles = this.rotation;
	}

	public void CanControl(bool value) {
		canControl = value;
	}

	protected void OnCollisionStay(Collision c) {
		Vector3 pushDir = c.contacts[0].point - base.transform.position;
		pushDir = -pushDir.normalized;
		velocity = pushDir * PushForce;
	}
}
