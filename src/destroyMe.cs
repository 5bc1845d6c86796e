using UnityEngine;

public class destroyMe : MonoBehaviour
{
	float timer = 0;
	public float deathtimer = 10.0f;

	// Use this for initialization
	void Start ()
	{
		
	}

	// Update is called once per frame
	void Update ()
	{
		// Counts scaled time, so a time scale of 0 delays the destroy.
		timer = timer + Time.deltaTime;

		if (timer >= deathtimer)
		{
			Destroy (gameObject);
		}
	}
}
