/*
 * Attacks the owning Character's current target at most once every shootRate seconds. In melee
 * mode it deals damage directly; otherwise it fires a projectile from the main spawner and from
 * each extra spawner, created with Instantiate or, when pooling is on, through the character's
 * Spawn.
 */
using UnityEngine;

public class archer : MonoBehaviour
{
	public enum shootMode{Projectile,Melee}

	public shootMode shootingMode;
	public float shootRate=1;
	public float accuracyMarginError;
	public float knockBackForce;
	public float projectileLifeTime=3;

	[SerializeField]private Projectile _projectile;
	[SerializeField]private Transform _spawner;
	[SerializeField]private Transform[] _extraSpawners=new Transform[0];
	[SerializeField]private DamageArea _damageArea;

	private LayerMask _targetsLayer;
	private Character _character;
	private float _currentRate;

	public Transform[] ExtraSpawners{get{return _extraSpawners;}}
	public DamageArea DamageArea{get{return _damageArea;}}
	public LayerMask TargetsLayer{get{return _targetsLayer;}set{_targetsLayer=value;}}

	void Awake()
	{
		_character=GetComponent<Character>();
	}

	void Update()
	{
		// The cooldown keeps falling while idle, so after a long wait the next valid moment fires
		// at once.
		_currentRate-=Time.deltaTime;
		Character target=_character.CurrentTarget;
		// Also skips while paused, since GameSet includes the pause.
		if(_currentRate>0 || Manager.Instance.GameSet || _character.Dead || !_character.Shooting || !target)
			return;
		_currentRate=shootRate;

		if(shootingMode==shootMode.Melee)
		{
			// One hit per spawner, the main one included: two extra spawners mean three Damage
			// calls.
			for(int i=0;i<_extraSpawners.Length+1;i++)
				target.Damage(_character.damage,transform.position,knockBackForce,0,0,_character);
			return;
		}

		Shoot(_spawner,target);
		for(int i=0;i<_extraSpawners.Length;i++)
			Shoot(_extraSpawners[i],target);
	}

	void Shoot(Transform spawner,Character target)
	{
		Vector3 direction=(target.BodyCenter-spawner.position).normalized;
		// The error is added to a unit-length direction, so a margin of 0.1 can shift each axis by
		// up to a tenth of it.
		direction+=new Vector3(Random.Range(-accuracyMarginError,accuracyMarginError),Random.Range(-accuracyMarginError,accuracyMarginError),Random.Range(-accuracyMarginError,accuracyMarginError));
		Quaternion rotation=Quaternion.LookRotation(direction);

		Projectile bullet;
		if(!Manager.Instance.GameSetup.Pooling)
		{
			bullet=Instantiate(_projectile,spawner.position,rotation);
		}
		else
		{
			bullet=Manager.Instance.GetProjectile(_character.Spawn(_projectile.gameObject,spawner.position,rotation));
		}
		bullet.Setup(_projectile.name);
		bullet.Shoot(_targetsLayer,_character.damage,projectileLifeTime,knockBackForce,_character);
	}
}
