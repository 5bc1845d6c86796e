/*
 * Registers with Manager in Setup, then Shoot arms it with a mask, damage, knockback and a
 * lifetime after which it is removed. Each ManageUpdate call bends it by gravity, casts ahead and
 * moves it. A cast hit, or an overlap at Start, goes to OnHitObject, which damages Characters,
 * spawns effects and removes it at once.
 */
using UnityEngine;

/// <summary>
/// Moves along its local forward axis and damages the first Character it meets, plus every
/// other Character within _radius when _radius is above zero. Pooled instances return to the pool named
/// in Setup.
/// </summary>
public class Projectile : MonoBehaviour
{
	
	public enum collisionType{Ray,Thick}
	[SerializeField]private collisionType _collisionType;
	[SerializeField]private float _collisionRadius;
	
	LayerMask collisionMask;
	public Color trailColour;
	public float speed;
	private float _damage=1;
	private float _lifetime=3;

	private	float _knockBack = 0;

	private Transform _transform;

	private string _pool;

	private float skinWidth = 0.1f;

	[SerializeField] private float _gravity;

	[Header("Explosion")]
	[SerializeField]private GameObject _explosionEffect;
	[SerializeField]private float _radius;
	[SerializeField]private float _force;

	private Character _owner;

	[Header("Effects")]
	[SerializeField]private float _shakeCameraAmount;

	public float Radius{get{return _radius;}}

	private void Awake()
	{
		_transform=transform;
	}

	void Start()
	{
		// Catches a target already overlapping the spawn point, because a cast that starts inside
		// a collider does not report it.
		Collider[] initialCollisions = Physics.OverlapSphere(_transform.position, 0.1f, collisionMask);
		if (initialCollisions.Length > 0) {
			OnHitObject(initialCollisions[0],_transform.position);
		}

		TrailRenderer trail=GetComponent<TrailRenderer>();

		if(trail)
			trail.material.SetColor("_TintColor", trailColour); 
	}

	public void Setup(string pool)
	{
		_pool=pool;


		Manager.Instance.AddProjectile(this);
	}

	/// <summary>
	/// Without pooling, the object is destroyed instead.
	/// </summary>
	void Die(float time=0)
	{
		if(Manager.Instance.GameSetup.Pooling)
			{
			if(time>0)
				PathologicalGames.PoolManager.Pools[_pool].Despawn(_transform,time);
			else
				PathologicalGames.PoolManager.Pools[_pool].Despawn(_transform);
		}
		else
			Destroy(gameObject,time);
	}

	public void Shoot(LayerMask layer, float damage, float lifetime,float knockback,Character owner=null)
	{
		collisionMask=layer;

		_damage=damage;

		_knockBack=knockback;

		_owner=owner;

		// Schedules removal after lifetime, so a projectile that hits nothing still expires; a hit
		// removes it sooner through Die().
		Die(lifetime);
	}

	public void SetSpeed(float newSpeed)
	{
		speed=newSpeed;
	}
	public void ManageUpdate()
	{
		// Rotates about the local x axis by _gravity degrees per second, which pitches the forward
		// direction and bends the path.
		if(_gravity>0)
			_transform.Rotate(Vector3.right* _gravity*Time.deltaTime);

		float moveDistance = speed * Time.deltaTime;
		// Checking before the move tests the segment about to be crossed; for example, speed 20 at
		// 0.02 s gives 0.4, and the cast reaches 0.5 with the skin width.
		CheckCollisions (moveDistance);
		_transform.Translate (Vector3.forward * moveDistance);
	}


	void CheckCollisions(float moveDistance) {
		switch(_collisionType)
		{
		case collisionType.Ray:
			Ray ray = new Ray (_transform.position, _transform.forward);
			RaycastHit hit;

			if (Physics.Raycast (ray, out hit, moveDistance + skinWidth, collisionMask, QueryTriggerInteraction.Collide)) {
				OnHitObject(hit.collider,hit.point);
			}
			break;
		// Sweeps a sphere of _collisionRadius, so a graze that a thin ray would miss still counts.
		case collisionType.Thick:
			RaycastHit hit2;

			if (Physics.SphereCast (_transform.position, _collisionRadius, _transform.forward, out hit2, moveDistance + skinWidth, collisionMask, QueryTriggerInteraction.Collide)) {
				OnHitObject(hit2.collider,hit2.point);
			}
			break;
		}
	}

	void OnHitObject(Collider c,Vector3 hitPoint) {
		// A collider without a Character still ends the projectile below, only without direct
		// damage.
		Character ch=Manager.Instance.GetCharacter(c);

		if (ch != null) 
		{
			ch.Damage(_damage,_transform.position,_knockBack,_force,_radius,_owner);
		}


		//AREA DAMAGE
		if(_radius>0)
		{
			Collider[] colliders=Physics.OverlapSphere(_transform.position,_radius,collisionMask);

			for(int i=0;i<colliders.Length;i++)
			{
				Character hit=Manager.Instance.GetCharacter(colliders[i]);

				// Skips the direct target so it is not damaged twice; when nothing was hit
				// directly, every Character in range is damaged.
				if(hit && hit!=ch)
				{
					hit.Damage(_damage,_transform.position,_knockBack,_force,_radius,_owner);

				}
			}
		}
	

	
	
		// The camera shakes only when an explosion effect is set.
		if(_explosionEffect)
		{
			Instantiate(_explosionEffect,_transform.position,Quaternion.identity);

			//Shake camera
			if(_shakeCameraAmount>0)
				Manager.Instance.ShakeCamera(_shakeCameraAmount,1f);
		}

		Die();
	}


	void OnDrawGizmos()
	{

		if(_radius>0)
		{
			Gizmos.color=Color.red;
			Gizmos.DrawWireSphere(transform.position,_radius);
		}


		// Green marks the sweep radius and is shown only for Thick collision; red above marks the
		// blast radius.
		if(_collisionRadius>0 && _collisionType==collisionType.Thick)
		{
			Gizmos.color=Color.green;
			Gizmos.DrawWireSphere(transform.position,_collisionRadius);
		}
	}

}
