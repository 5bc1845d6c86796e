using UnityEngine;

/// <summary>
/// Fires the assigned projectile from a random point every _rate seconds.
/// </summary>
public class Shooter : MonoBehaviour {

	[SerializeField]private Projectile _projectile;

	private float _currentRate;
	[SerializeField]private float _rate=1;

	[SerializeField]private LayerMask _targetsLayer;
	[SerializeField]private float _damage;
	[SerializeField]private float _projectileLifeTime;
	[SerializeField]private float _knockbackForce;
	[SerializeField]private Transform[] _points;

	/**
	 * This one way to create and get pool if uses Pathological Games
	 * Only is needed to use PoolManager if Manager doesn't have a pool initialized, cause 
	 * the prefab will be instatiated by Manager 
	 * */
	Transform Spawn(GameObject gameobject, Vector3 position, Quaternion rotation) {
		
		PathologicalGames.SpawnPool srcPool;
		
		if (!PathologicalGames.PoolManager.Pools.TryGetValue(gameobject.name, out srcPool))
		{
			srcPool = PathologicalGames.PoolManager.Pools.Create(gameobject.name);
		}
		
		return srcPool.Spawn(gameobject.transform, position, rotation);
	}
	
	void Update()
	{
		_currentRate-=Time.deltaTime;
		// _currentRate starts at 0, so the first shot fires on the first frame.
		if(_currentRate<=0)
		{
			_currentRate=_rate;

			// The upper bound is exclusive. At least one point is required.
			Transform point=_points[Random.Range(0,_points.Length)];

			Projectile bullet;
			if(!Manager.Instance.GameSetup.Pooling)
			{
				bullet=Instantiate(_projectile,point.position,point.rotation);
			}
			else
			{
				bullet=Manager.Instance.GetProjectile(Spawn(_projectile.gameObject,point.position,point.rotation));
			}
			bullet.Setup(_projectile.name);
			

			bullet.Shoot(_targetsLayer,_damage,_projectileLifeTime,_knockbackForce);
		}
	}

	void OnDrawGizmos()
	{
		Gizmos.color=Color.yellow;
		for(int i=0;i<_points.Length;i++)
		{
			Gizmos.DrawSphere(_points[i].position,0.5f);
		}
	}
	
}
