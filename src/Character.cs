/*
 * Runs one battle unit: a NavMeshAgent-driven fighter that finds an enemy, walks up to it, fires,
 * takes damage and knockback, and dies. Unity's own Update is not used; Manager calls ManageUpdate
 * for targeting, steering, animation and player input, and ManageFixedUpdate for the knockback
 * push. Awake reads GameSetup and stores the agent's base speed and the starting lives. Start then
 * sets the team tag and layers, registers the unit with Manager and prepares animator hashes and
 * the ability. Damage feeds lifesteal, knockback, explosion and Die, and Die unregisters the unit,
 * plays a death animation and deactivates the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using PathologicalGames;

public class Character : MonoBehaviour
{
    //AI Specific fields
    [SerializeField]
    private teaming _team;
    /// <summary>
    /// Air units are only chosen as targets by units whose _targetType includes Air, and the same
    /// holds for Ground.
    /// </summary>
    [SerializeField]
    private terrainType _terrainType;//Determines which type of units can move
    [SerializeField]
    private targetType _targetType;//Can shoot air,ground or both
    /// <summary>
    /// Added to the stopping distance and to the 250 engagement range in ManageUpdate, so a bigger
    /// target is engaged and reached from further away.
    /// </summary>
    [SerializeField, Tooltip("Size of object used by AI to define real distance")]
    private float _size;
    /// <summary>
    /// Subtracted from incoming knockback in Damage; a hit is only pushed by the part of its
    /// knockback that exceeds this value.
    /// </summary>
    [SerializeField, Tooltip("Resistance to Knockback")]
    private float _mass;

    //General
    private BattleGrid _grid;
    private Transform _transform;

    //Health and Damage
    [SerializeField]
    private Vector3 _bodyCenterOffset;
    /// <summary>
    /// Current health; Damage lowers it and Heal raises it, capped at _maxLives.
    /// </summary>
    public float lives;
    /// <summary>
    /// Heal's upper cap, set from lives in Awake and raised together with lives by a Health
    /// upgrade.
    /// </summary>
    private float _maxLives;
    public float damage;

    /// <summary>
    /// Fraction of dealt damage that the attacker gets back: with 0.25 and a hit of 40, the
    /// attacker heals 10 (see Damage).
    /// </summary>
    [SerializeField,Range(0,1)]
    private float _lifeSteal;

    private archer _archer;

    //just so it wont go too far
    private const float minAttackDistance = 250.0f;

    //attacking
    public string attackTag;
    public string attackCastleTag;
    public ParticleSystem dieParticles;
    //VFX
    //when it gets healed
    [SerializeField]
    private ParticleSystem _healParticles;
    [SerializeField]
    private GameObject _dieEffect;
    //original speed set in the inspector
    private float _originalSpeed;

    //Selected from the cursor to be controlled
    [HideInInspector]
    public bool selected;

    /// <summary>
    /// Closest living enemy this unit can actually hit; refreshed by findCurrentTarget.
    /// </summary>
    private Character _currentTarget;
    private bool _noTargetsLeft;
    //nearest character no matter how far away
    private Character _nearestEnemy;
    /// <summary>
    /// Position is read from the transform once, then served from _newFramePositionValue until
    /// ManageFixedUpdate clears this flag, so calls made between two fixed steps get the same
    /// value.
    /// </summary>
    private bool _positionCached;
    private Vector3 _newFramePositionValue;

    [HideInInspector]
    public UnityEngine.Vector3 castleAttackPosition;

    //Animator
    private Animator _animator;

    //agent
    private NavMeshAgent agent;
    //enemy
    private GameObject[] enemies;

    //this makes the unit get near the clicked position
    private bool goingToClickedPos;

    private float startLives;
    private float defaultStoppingDistance;

    //castle
    private GameObject castle;

    //if it is shooting
    private bool _shooting;

    #region Animation Enums
    /// <summary>
    /// The numeric value of each entry is sent to the animator's WeaponType_int parameter in Start,
    /// so the order of entries decides which animation set plays.
    /// </summary>
    private enum weaponType
    {
        NoWeapon = 0,
        Pistol,
        AssultRifle01,
        AssultRifle02,
        Shotgun,
        SniperRifle,
        Rifle,
        SubMachineGun,
        RPG,
        MiniGun,
        Grenades,
        Melee,
        Bow,
        Spear,
        Longsword,
        Farmer,
        Hammer,
        BigAxe,
        GreatSword,
        SwordAndShield,
        NinjaDoubleSword,
        spear2,
        Sourcer,
        Crossbow,
        Clown,
        Mage,
        BigOrk,
        zombie,
        Doctor,
        Teleport,
        scythes,
        Heavy_Halbert,
        Prisoner,
        SmallDragon,
        Golem,
        BigGolem,
        Dragon,
        Helicopter,
        Crocodile,
        Wiking,
        BloodDemon,
        EvilFairy
    }
    #endregion

    #region Animation Values
    [SerializeField,Header("Animations")]
    private weaponType _weaponType;
    [SerializeField]
    private float _bodyRotation;
    [SerializeField]
    private float _attackRotation;
    /// <summary>
    /// When true, the body keeps _bodyRotation while shooting and _attackRotation is ignored.
    /// </summary>
    [SerializeField,Tooltip("Attack rotation is the same as idle rotation")]
    private bool _sharedRotation = true;
    #endregion

    /// <summary>
    /// Horizontal push still left to apply; each hit adds to it, and ManageFixedUpdate moves the
    /// agent by it and shrinks it toward zero.
    /// </summary>
    private Vector3 _knockBack;
    private bool _isKnockedBack;

    //death
    private bool _dead;

    [SerializeField]
    private Transform _fpsCameraPosition;

    [SerializeField]
    private Transform _thirdPersonPosition;

    [SerializeField]
    private Transform _flagHolder;
    
    private Transform _fpsCamera;

    //Optimization - how much to wait for searching a new target
    private float _targetUpdateRate=2.0f;
    /// <summary>
    /// Seconds left before the next target search; findCurrentTarget counts it down and a value of
    /// zero or less starts a search.
    /// </summary>
    private float _currentTargetUpdate;

    [SerializeField]
    private Ability _ability;

    [SerializeField,Header("Skin")]
    private SkinnedMeshRenderer _renderer;
    [SerializeField]
    private ColorGroup _skinColors;

    /// <summary>
    /// Inspector settings for ColorIt: pixels close to TargetColor (within Threshold on each of r,
    /// g and b) are recoloured toward NewColor.
    /// </summary>
    [Serializable]
    public class ColorGroup
    {
        [SerializeField]
        private Color32 _targetColor;
        [SerializeField]
        private Color32 _newColor;
        [SerializeField,Range(0,0.5f)]
        private float _threshold;

        public Color32 TargetColor { get { return _targetColor; } }
        public Color32 NewColor { get { return _newColor; } }
        public float Threshold { get { return _threshold; } }
    }

    private Character _nearestTarget;
    private float _nearestDistance;

    [SerializeField,Tooltip("Use generic death animation or personalized one")]
    private bool _personalDeathAnimation;
    [SerializeField,Tooltip("Use generic knockback animation or personalized one")]
    private bool _personalKnockbackAnimation;
    [SerializeField]
    private bool _haveDeadthAnimation = true;

    //------------------
    //MECANIM VARIABLES
    //------------------
    #region var
    private const string _WeaponType_int = "WeaponType_int";
    private const string _Body_Horizontal_f = "Body_Horizontal_f";
    private const string _DeathType_int = "DeathType_int";
    private const string _Speed_f = "Speed_f";
    private const string _Death_b = "Death_b";
    private const string _Shoot_b = "Shoot_b";
    private const string _KnockBack = "KnockBack";
    private const string _Death_S = "Death_S";
    private const string _KnockBack_S = "KnockBack_S";

    /// <summary>
    /// Hashes for the animator parameters named above; Start fills them only when an Animator is
    /// found, and every animator call uses them.
    /// </summary>
    private int _WeaponType_intHash;
    private int _Body_Horizontal_fHash;
    private int _DeathType_intHash;
    private int _Speed_fHash;
    private int _Death_bHash;
    private int _Shoot_bHash;
    private int _KnockBackHash;
    private int _Death_SHash;
    private int _KnockBack_SHash;
    #endregion

    private bool _controlled;
    private FieldArea _area;

    [SerializeField]
    private bool _bakeMesh = true;

    /// <summary>
    /// Radius used for this unit in distance checks and drawn by OnDrawGizmos.
    /// </summary>
    public float Size { get {return _size ;} }
    public float Mass { get {return _mass;} }

    public Vector3 BodyCenter { get {return _bodyCenterOffset+_transform.position; } }

    /// <summary>
    /// Counts the base damage once for the unit and once more for each extra spawner of its archer:
    /// damage 10 with 2 extra spawners gives 30.
    /// </summary>
    public float TotalDamage { get {
            float dm = damage;
            if(Archer)
            {
                dm+=damage*Archer.ExtraSpawners.Length;
            }
            return dm; } }

    /// <summary>
    /// Looks up the archer component on first use and keeps it; it is null for units without one.
    /// </summary>
    public archer Archer {
        get
        {
            if(!_archer)
            {
                _archer = GetComponent<archer>();
            }
            return _archer;
        }
    }

    public Character CurrentTarget { get {return _currentTarget; } }

    /// <summary>
    /// Cached position; see _positionCached for when it is refreshed.
    /// </summary>
    public Vector3 Position
    {
        get
        {
            if(_positionCached)
            {
                return _newFramePositionValue;
            }
            if(!_transform)
            {
                _transform=this.transform;
            }
            _positionCached=true;
            _newFramePositionValue = _transform.position;
            return _newFramePositionValue;
        }
    }

    public bool Shooting {get {return _shooting; } }
    public bool Dead { get { return _dead; } }

    public Transform FpsCameraPosition { get { return _fpsCameraPosition; } }
    public bool KnockedBack { get {return _isKnockedBack; } }

    public Transform ThirdPersonPosition { get {return _thirdPersonPosition; } }

    public Transform FlagHolder { get {return _flagHolder; } }

    public SkinnedMeshRenderer Renderer { get {return _renderer; }  }

    public ColorGroup SkinColors { get { return _skinColors; } }

    public BattleGrid Grid { get { return _grid; } set { _grid=value; } }

    public bool BakeMesh { get {return _bakeMesh;} }

    /// <summary>
    /// Switching to player control halts the agent so ManageUpdate stops steering it and Input
    /// moves it instead; releasing control resumes the agent.
    /// </summary>
    public bool Controlled { get { return _controlled; } set { _controlled=value; if(_controlled) { agent.Stop(); } else { agent.Resume() ;} } }
    public terrainType TerrainType { get {return _terrainType; } }
    /// <summary>
    /// Read by the victim in Damage to compute how much this character heals per hit.
    /// </summary>
    public float AbsorbAmount { get {return LifeSteal; } } 
    public FieldArea Area { get { return _area; } set { _area=value; } }

    public float LifeSteal { get { return _lifeSteal; } set { _lifeSteal=value; } }

    public enum teaming
    {
        Auto,Ally,Enemy
    }

    public enum terrainType
    {
        Ground,Air
    }

    public enum targetType
    {
        Ground,Air,GroundAndAir
    }

    /// <summary>
    /// Called once at the end of Die, after the unit is unregistered and its death effect has
    /// started.
    /// </summary>
    public delegate void d_dead();
    public d_dead OnDead;

    /// <summary>
    /// Without a Manager the method returns at once, so the agent reference, _originalSpeed and
    /// _maxLives stay unset.
    /// </summary>
    private void Awake()
    {
        if(!Manager.Instance)
        {
            return;
        }
        // Overrides the default two-second search interval with the game setup value.
        _targetUpdateRate = Manager.Instance.GameSetup.LookTargetFrequency;

        if(Manager.Instance.GameSetup.DisableShadows)
        {
            Destroy(GetComponentInChildren<LostPolygon.SwiftShadows.SwiftShadow>());
        }
        if(Manager.Instance.GameSetup.DisableAnimators)
        {
            Destroy(GetComponentInChildren<Animator>());
        }
        // The speed read here becomes the base that SpeedUp adds to and that the speed decay in
        // ManageUpdate returns to.
        agent = GetComponent<NavMeshAgent>();
        _originalSpeed = agent.speed;
        _maxLives=lives;
        agent.autoBraking=true;
    }

    private void Start()
    {
        // Runs before the Manager check because SetupTeam does its own check; the tag it sets
        // decides which team list the unit joins just below.
        SetupTeam();
        if(!Manager.Instance)
        {
            return;
        }
        //Adding characters to Manager
        if(this.CompareTag(Manager.Instance.GameSetup.AllyTag))
        {
            // Units tagged neither ally nor enemy (team Auto with an untagged prefab) join neither
            // side list but are still added through the general AddCharacter call below.
            Manager.Instance.AddCharacter(this,BattleGrid.teamside.Player);
        }
        else if(this.CompareTag(Manager.Instance.GameSetup.EnemyTag))
        {
            Manager.Instance.AddCharacter(this,BattleGrid.teamside.Enemy);
        }

        if(!_transform)
        {
            _transform = this.transform;
        }

        // The animator may sit on a child model, and Awake may already have destroyed it when
        // animators are disabled in the setup.
        _animator = this.GetComponentInChildren<Animator>();
        if(_animator)
        {
            //generating hashes
            _WeaponType_intHash = Animator.StringToHash(_WeaponType_int);
            _Body_Horizontal_fHash = Animator.StringToHash(_Body_Horizontal_f);
            _DeathType_intHash = Animator.StringToHash(_DeathType_int);
            _Speed_fHash = Animator.StringToHash(_Speed_f);
            _Death_bHash = Animator.StringToHash(_Death_b);
            _Shoot_bHash = Animator.StringToHash(_Shoot_b);
            _KnockBackHash = Animator.StringToHash(_KnockBack);
            _Death_SHash = Animator.StringToHash(_Death_S);
            _KnockBack_SHash = Animator.StringToHash(_KnockBack_S);
            //
            _animator.SetInteger(_WeaponType_intHash, (int)_weaponType);
            // Initial body twist; ManageUpdate swaps it for _attackRotation while shooting unless
            // _sharedRotation is set.
            _animator.SetFloat(_Body_Horizontal_fHash, _bodyRotation);
        }

        //Adding to manager
        Manager.Instance.AddCharacter(this);

        //Set selected to false in the beginning
        selected = false;

        // set goingToClickedPos to false in the beginning
        goingToClickedPos = false;

        //set the start lives equals lives
        startLives = lives;

        //set the default stopping distance
        defaultStoppingDistance = agent.stoppingDistance;

        findClosestCastle();

        // Each character gets its own instance of the referenced ability, which is then bound to
        // this unit.
        if(_ability)
        {
            _ability=Instantiate(_ability);
            _ability.Setup(this);
        }
    }

    public void SetMaterial(Material material)
    {
        if(_renderer)
        {
            _renderer.material=material;
        }
    }

    /// <summary>
    /// Builds a new material with the same shader, copies the main texture into a clone, recolours
    /// the matching pixels and puts the material on the renderer. The source texture's pixels are
    /// read with GetPixels32, so the texture must be readable. Only the shader and _MainTex are
    /// carried over to the new material.
    /// </summary>
    public Material ColorIt()
    {
        if(!_renderer)
        {
            return null;
        }
        Material newMaterial = new Material(_renderer.sharedMaterial.shader);
        Texture2D original = _renderer.sharedMaterial.GetTexture("_MainTex") as Texture2D;
        var clone = Instantiate(_renderer.sharedMaterial.mainTexture) as Texture2D;
        var pixels =original.GetPixels32() ;
        var newPixels = new Color32[pixels.Length];
        for(int i=0;i<newPixels.Length;i++)
        {
            // Color32 pixels turn into 0..1 floats here, so Threshold is measured on that scale;
            // alpha is not compared.
            bool swapColor = ColorEqual(pixels[i],_skinColors.TargetColor,_skinColors.Threshold);
            if(swapColor)
            {
                newPixels[i]=ColorDifference(pixels[i],_skinColors.TargetColor,_skinColors.NewColor);
            }
            else
            {
                newPixels[i]=pixels[i];
            }
        }

        clone.SetPixels32(newPixels);

        // Uploads the edited pixels and rebuilds the mipmaps so the recolour shows at every
        // distance.
        clone.Apply(true);
        newMaterial.SetTexture("_MainTex",clone);
        SetMaterial(newMaterial);

        return newMaterial;
    }

    /// <summary>
    /// True only when each of r, g and b differs by less than the threshold. With target (1,0,0),
    /// pixel (0.95,0.02,0.01) and threshold 0.1, all three gaps are under 0.1, so the pixel is
    /// swapped.
    /// </summary>
    private bool ColorEqual(Color color1,Color color2,float threshold)
    {
        return (Mathf.Abs(color1.r-color2.r)<threshold && Mathf.Abs(color1.g-color2.g)<threshold && Mathf.Abs(color1.b-color2.b)<threshold);
    }

    /// <summary>
    /// For each channel, blends from newColor toward the original by how far the original is from
    /// the target. An exact match gives pure newColor, and a red gap of 0.05 gives 95% of the new
    /// red, so shading inside the matched area is kept.
    /// </summary>
    private Color ColorDifference(Color original, Color target,Color newColor)
    {
        Color diff = new Color();
        diff.r = Mathf.Lerp(newColor.r, original.r,Mathf.Abs(original.r-target.r));
        diff.b = Mathf.Lerp(newColor.b, original.b, Mathf.Abs(original.b-target.b));
        diff.g = Mathf.Lerp(newColor.g, original.g, Mathf.Abs(original.g-target.g));
        diff.a = Mathf.Lerp(newColor.a, original.a, Mathf.Abs(original.a-target.a));

        return diff;
    }

    /// <summary>
    /// Auto keeps whatever tag and layers the prefab already has. Ally and Enemy each set the
    /// unit's tag and attack tag, the unit layer, the layer of the child damage area and the
    /// archer's target mask from GameSetup.
    /// </summary>
    private void SetupTeam()
    {
        if(_team==teaming.Auto || !Manager.Instance)
        {
            return;
        }
        GameSetup setup = Manager.Instance.GameSetup;
        if(_team==teaming.Ally)
        {
            tag = setup.AllyTag;
            attackTag = setup.EnemyTag;
            gameObject.layer = setup.AllyUnitLayer.LayerIndex;

            DamageArea damageArea = GetComponentInChildren<DamageArea>();
            if(damageArea)
            {
                damageArea.gameObject.layer = setup.AllyDamageLayer.LayerIndex;
            }
            archer bow = GetComponent<archer>();
            if(bow)
            {
                bow.TargetsLayer = setup.AllyTargetLayer;
            }
        }
        else if(_team==teaming.Enemy)
        {
            tag=setup.EnemyTag;
            attackTag = setup.AllyTag;
            gameObject.layer = setup.EnemyUnitLayer.LayerIndex;

            DamageArea damageArea = GetComponentInChildren<DamageArea>();
            if(damageArea)
            {
                damageArea.gameObject.layer = setup.EnemyDamageLayer.LayerIndex;
            }
            archer bow = GetComponent<archer>();
            if(bow)
            {
                bow.TargetsLayer = setup.EnemyTargetLayer;
            }
        }
    }

    /// <summary>
    /// A Health upgrade raises both lives and the cap, so the new total counts as full. A Speed
    /// upgrade also moves the base speed, so the decay in ManageUpdate settles at the upgraded
    /// value.
    /// </summary>
    public void Upgrade(GridSlot.upgrade upgrade,float amount)
    {
        if(upgrade==GridSlot.upgrade.Attack)
        {
            damage+=amount;
        }
        else if(upgrade==GridSlot.upgrade.Health)
        {
            lives+=amount;
            _maxLives=lives;
        }
        else if(upgrade==GridSlot.upgrade.Speed)
        {
            agent.speed+=amount;
            _originalSpeed = agent.speed;
        }
    }

    /// <summary>
    /// Puts the camera under the first-person anchor with zero offset and rotation; Die takes it
    /// back off and leaves first-person mode if the camera is still attached.
    /// </summary>
    public void FpsMode(Transform camera)
    {
        this._fpsCamera = camera;
        _fpsCamera.SetParent(FpsCameraPosition);
        _fpsCamera.localPosition = Vector3.zero;
        _fpsCamera.localRotation = Quaternion.identity;
    }

    //Pooling
    public Transform Spawn(GameObject gameobject,Vector3 position,Quaternion rotation)
    {
        SpawnPool pool;
        // Pools are named after the prefab, and the first spawn of a prefab creates its pool;
        // Heal, Damage and Die despawn through the same name.
        if(!PoolManager.Pools.TryGetValue(gameobject.name,out pool))
        {
            pool=PoolManager.Pools.Create(gameobject.name);
        }
        return pool.Spawn(gameobject.transform,position,rotation);
    }

    public void Heal (float amount,bool showparticles)
    {
        // Returns only when lives equal the cap exactly; otherwise adds the amount and clamps it,
        // so with a cap of 100 and 95 lives, healing 10 gives 100.
        if(lives==_maxLives)
        {
            return;
        }
        lives+=amount;
        if(lives>_maxLives)
        {
            lives=_maxLives;
        }
        
        if(_healParticles && showparticles)
        {
            if(!Manager.Instance.GameSetup.Pooling)
            {
                //cloning particles
                Instantiate(_healParticles,_transform.position, _transform.rotation);
            }
            else
            { 
                //cloning particles
                var pt = Spawn(_healParticles.gameObject,_transform.position, _transform.rotation);
                // The pooled heal effect goes back to the pool after one second.
                PoolManager.Pools[_healParticles.name].Despawn(pt,1);
            }
        }
    }

    /// <summary>
    /// Lowers lives first. It then shows a hit effect, heals the inflicter by lifesteal and adds
    /// knockback, and if lives reached zero or less it applies the explosion and calls Die.
    /// </summary>
    public void Damage(float amount, Vector3 origin, float knockback, float explosion, float radius,Character inflicter=null)
    {
        lives -= amount;

        //cloning particles
        if(dieParticles)
        {
            if(Manager.Instance.GameSetup.Pooling)
            {
                // The hit effect appears two units above the unit's origin.
                Vector3 part = new Vector3(_transform.position.x, _transform.position.y + 2, _transform.position.z);
                
                var pt = Spawn(dieParticles.gameObject,part, _transform.rotation);
                pt.Rotate(Vector3.up*UnityEngine.Random.Range(160.0f,20.0f));
                
                PoolManager.Pools[dieParticles.name].Despawn(pt,1);
            }
            else
            {
                //cloning particles
                Vector3 part = new Vector3(_transform.position.x, _transform.position.y + 2, _transform.position.z);
                var pt = Instantiate(dieParticles, part, _transform.rotation);
                pt.transform.Rotate(Vector3.up*UnityEngine.Random.Range(160.0f,20.0f));
            }
        }
        if(inflicter && inflicter.AbsorbAmount>0)
        {
            // Lifesteal is computed from the full hit amount, even when it takes lives below zero;
            // the inflicter's heal shows no particles.
            inflicter.Heal(inflicter.AbsorbAmount*amount,false);
        }
        //If this is a bullet
        if(knockback>0)
        {
            // Knockback 5 against mass 2 pushes 3 units' worth; if mass is 5 or more, nothing
            // moves and no knockback animation starts.
            float knockbackAmount = knockback-this.Mass;
            if(knockbackAmount>0)
            {
                Vector3 rayOrigin = _transform.position;
                // The origin is flattened to the unit's height, so the push is horizontal and
                // points directly away from where the hit came from.
                Vector3 direction = origin;
                direction.y = rayOrigin.y;
                
                _knockBack+=(rayOrigin-direction).normalized*knockbackAmount;
                _isKnockedBack=true;
                if(_personalKnockbackAnimation)
                {
                    if(_animator) { _animator.SetBool(_KnockBack_SHash,true); }
                }
                else
                {
                    if(_animator) { _animator.SetBool(_KnockBackHash,true); }
                }
            }
        }
        if (lives <= 0)
        {
            //It the character has explosion damage
            if(explosion>0)
            {
                // Must run before Die because Explode does nothing once Dead is set.
                Explode(origin,explosion,radius);
            }
            Die();
        }

    }

    /// <summary>
    /// Hands the body to physics: the agent and animator are turned off so they stop driving the
    /// transform, and a Rigidbody gets an impulse explosion force from the hit origin with a 1.2
    /// upward modifier.
    /// </summary>
    private void Explode(Vector3 origin,float explosion,float radius)
    {   
        if(Dead)
        {
            return;
        }
        if(explosion<=0)
        {
            return;
        }
        agent.enabled=false;
        if(_animator)
        {
            _animator.enabled=false;
        }
        Rigidbody body = gameObject.AddComponent<Rigidbody>();
        float unitMass = Mass;
        // Mass is raised to at least 1 so light units are not thrown disproportionately far.
        if(unitMass<1)
        {
            unitMass=1;
        }
        body.mass=unitMass;
        body.angularDrag=2;
        body.AddExplosionForce(explosion,origin,radius,1.2f,ForceMode.Impulse);
    }

    /// <summary>
    /// Sets the speed from the base rather than adding to the current speed, so repeated calls do
    /// not stack. With a base of 3.5, SpeedUp(2) gives 5.5, which the decay in ManageUpdate brings
    /// back to 3.5 in 0.4 seconds.
    /// </summary>
    public void SpeedUp(float speed)
    {
        agent.speed = _originalSpeed + speed;
    }

    //This gets called by Manager
    public void ManageUpdate()
    {
        // Dead units only keep their agent halted.
        if(Manager.Instance.GameSet) { return; }
        //When it is dead is not available
        if(Dead)
        {
            if(agent.enabled)
            {
                agent.Stop();
            }
            return;
        }
        //Dont check for target if it getting knockback
        //That was creating a bug when character was diying, all knockback was lost
        if(!KnockedBack)
        {
            // Target search is skipped while being pushed so the knockback and its animation
            // finish undisturbed.
            findCurrentTarget();
        }

        //Adjusting the rotation while moving
        if(!goingToClickedPos && !KnockedBack && !Controlled)
        {
            if(_currentTarget)
            {
                // The target's height is replaced with the unit's own, so only yaw changes; each
                // frame turns at most angularSpeed times deltaTime.
                Vector3 directionPos = CurrentTarget.Position;
                directionPos.y=_transform.position.y;
                Vector3 enemyDirection = directionPos-_transform.position;
                Vector3 newDirection = Vector3.RotateTowards(_transform.forward,enemyDirection, agent.angularSpeed * Time.deltaTime, 0);
                _transform.rotation = Quaternion.LookRotation(newDirection);
            }
            else if(_nearestEnemy)
            {
                Vector3 directionPos = _nearestEnemy.Position;
                directionPos.y=_transform.position.y;
                Vector3 enemyDirection = directionPos-_transform.position;
                Vector3 newDirection = Vector3.RotateTowards(_transform.forward,enemyDirection, agent.angularSpeed * Time.deltaTime, 0);
                _transform.rotation = Quaternion.LookRotation(newDirection);
            }

            //Check if there is enenmyWithinRange (makes the robot turn and follow the units)
            if(CurrentTarget!=null && (_transform.position-CurrentTarget.Position).magnitude<minAttackDistance+CurrentTarget.Size)
            {
                float distanceToTarget = (CurrentTarget.Position-_transform.position).magnitude;
                if(distanceToTarget<=agent.stoppingDistance+CurrentTarget.Size)
                {
                    agent.Stop();
                    if(_animator) { _animator.SetFloat(_Speed_fHash,0); }
                    _shooting=true;
                }
                if(distanceToTarget>agent.stoppingDistance+CurrentTarget.Size)
                {
                    agent.Resume();
                    agent.SetDestination(CurrentTarget.Position);
                    _shooting=false;
                    if(_animator) { _animator.SetFloat(_Speed_fHash,1.0f); }
                }
            }
            else if(_nearestEnemy!=null && (_transform.position-_nearestEnemy.Position).magnitude<minAttackDistance+_nearestEnemy.Size)
            {
                float distanceToTarget = (_nearestEnemy.Position-_transform.position).magnitude;
                if(distanceToTarget<=agent.stoppingDistance+_nearestEnemy.Size)
                {
                    agent.Stop();
                    if(_animator) { _animator.SetFloat(_Speed_fHash,0); }
                    _shooting=false;
                }
                if(distanceToTarget>agent.stoppingDistance+_nearestEnemy.Size)
                {
                    agent.Resume();
                    agent.SetDestination(_nearestEnemy.Position);
                    _shooting=false;
                    if(_animator) { _animator.SetFloat(_Speed_fHash,1.0f); }
                }
            }
            else
            {
                if(_animator) { _animator.SetFloat(_Speed_fHash,0); }
                agent.Stop();
            }

        }

        //Die 
        if (lives < 1)
        {
            Die();
        }

        //Setting the right shooting animation
        if(_animator)
        {
            // The body twist switches to the attack pose only while shooting, when the rotations
            // are not shared.
            if(_shooting && !_sharedRotation)
            {
                _animator.SetFloat(_Body_Horizontal_fHash,_attackRotation);
            }
            else
            {
                _animator.SetFloat(_Body_Horizontal_fHash,_bodyRotation);
            }
        }

        //Reducing speed after being speed up
        if(agent.enabled && agent.speed>_originalSpeed)
        {
            agent.speed-=Time.deltaTime*5;
            if(agent.speed<_originalSpeed) 
            {
                agent.speed=_originalSpeed;
            }
        }
        Input();
    }

    /// <summary>
    /// Only runs under player control: the vertical axis drives the agent forward or back along its
    /// facing, the horizontal axis turns it, and the Fire1 button sets _shooting.
    /// </summary>
    private void Input()
    {
        if(!Controlled) { return; }
        float axisValueY = ControlFreak2.CF2Input.GetAxis("Vertical");
        agent.Move(_transform.forward*agent.speed*Time.deltaTime*axisValueY);
        _transform.Rotate(Vector3.up*agent.angularSpeed*Time.deltaTime*ControlFreak2.CF2Input.GetAxis("Horizontal"));
        // The run animation plays only for forward input above 0.1; backing up shows the idle
        // speed.
        if(axisValueY>0.1f)
        {
            if(_animator) { _animator.SetFloat(_Speed_fHash,1); }
        }
        else
        {
            if(_animator) { _animator.SetFloat(_Speed_fHash,0); }
        }
        _shooting = ControlFreak2.CF2Input.GetButton("Fire1");
    }

    /// <summary>
    /// Guarded by Dead so it runs once. It detaches the first-person camera and removes the unit
    /// from its area and from Manager. It also marks the unit dead and turns its agent off, plays
    /// effects and animation, and hides the object.
    /// </summary>
    private void Die()
    {
        if(Dead) { return; }

        if(_fpsCamera && _fpsCamera.IsChildOf(transform))
        {
            _fpsCamera.SetParent(null);
            Manager.Instance.ExitFpsMode();
        }

        
        if(Area)
        {
            if(CompareTag(Manager.Instance.GameSetup.AllyTag))
            {
                // The second argument is false for allies and true for enemies, telling the area
                // which side list to update.
                Area.RemoveCharacter(this,false);
            }
            else if(CompareTag(Manager.Instance.GameSetup.EnemyTag))
            {
                Area.RemoveCharacter(this,true);
            }
        }
        _dead = true;
        // The new tag and layer keep the unit out of tag checks and layer-filtered hits meant for
        // living units.
        tag = "Dead";
        gameObject.layer = 11;
        _shooting = false;
        agent.enabled = false;
        // Leftover knockback is cleared along with its flag.
        _knockBack=Vector3.zero;
        _isKnockedBack=false;
        //removing character from list and decrementing active units count
        Manager.Instance.RemoveCharacter(this);
        
        
        //If it has a dead object, instantiate it
        if(_dieEffect)
        {
            if(Manager.Instance.GameSetup.Pooling)
            {
                Vector3 part = new Vector3(_transform.position.x, _transform.position.y + 2, _transform.position.z);
                
                var pt = Spawn(_dieEffect.gameObject,part, _transform.rotation);
                
                // The pooled death effect is returned after two seconds.
                PoolManager.Pools[_dieEffect.name].Despawn(pt,2);
            }
            else
            {
                Instantiate(_dieEffect,_transform.position,_transform.rotation);
            }
        }

        //Death animations
        if(_animator)
        {
            int dieType;
            if(_haveDeadthAnimation)
            {
                if(_personalDeathAnimation)
                {
                    _animator.SetBool(_Death_SHash,true);
                }
                else
                {
                    // Integer Random.Range excludes the upper bound, so this picks death type 1 or
                    // 2.
                    dieType = UnityEngine.Random.Range(1, 3);
                    _animator.SetInteger(_DeathType_intHash, dieType);
                }
            }
            if(!_personalDeathAnimation)
            {
                _animator.SetBool(_Death_bHash, true);
            }
            if(_personalKnockbackAnimation)
            {
                _animator.SetBool(_KnockBack_SHash,false);
            }
            else
            {
                _animator.SetBool(_KnockBackHash,false);
            }
            // With an animator, the object stays visible for the nine-second death animation;
            // without one it is hidden at once.
            StartCoroutine(delayeddeath());
        }
        else
        {
            gameObject.SetActive(false);
        }

        if(OnDead!=null)
        {
            OnDead();
        }
    }

    IEnumerator delayeddeath()
    {
        //waits until the animation ended to disable the object
        yield return new WaitForSeconds (9f);
        gameObject.SetActive(false);
    }

    private void findClosestCastle()
    {
    }

    #region Target

    /// <summary>
    /// Clears a target or fallback that has died, then searches again when the timer reaches zero.
    /// When OnlyTargetWhenKilled is set the timer never counts down, so a search happens only after
    /// the target is lost or dies. Otherwise searches repeat every _targetUpdateRate seconds and
    /// also right after a target dies.
    /// </summary>
    private void findCurrentTarget()
    {
        if(Manager.Instance.GameSetup.OnlyTargetWhenKilled)
        {
            if(!_currentTarget || _currentTarget.Dead)
            {
                _currentTargetUpdate=0;
                _currentTarget=null;
            }
            if(_nearestEnemy && _nearestEnemy.Dead)
            {
                _nearestEnemy=null;
            }
        }
        else
        {
            _currentTargetUpdate-=Time.deltaTime;
            if(_currentTarget && _currentTarget.Dead)
            {
                _currentTargetUpdate=0;
                _currentTarget = null;
            }
            if(_nearestEnemy && _nearestEnemy.Dead)
            {
                _nearestEnemy = null;
            }
        }

        //Optimization Piece
        if(_currentTargetUpdate<=0)
        {
            _currentTargetUpdate = _targetUpdateRate;
            
            float bestDistance = Mathf.Infinity;
            List<Character> areaEnemyList = new List<Character>();
            Character trg = null;
            Vector3 pos = Position;

            // Ally-tagged units search the Enemies list, and any other tag, including untagged,
            // searches the Allies list.
            bool targetAi = true;
            if(CompareTag(Manager.Instance.GameSetup.AllyTag))
            {
                targetAi=false;
            }
            else if(CompareTag(Manager.Instance.GameSetup.EnemyTag))
            {
                targetAi=true;
            }

            //Checks for characters in area if the option is enabled
            if(_area && Manager.Instance.GameSetup.UseAreaMode)
            {
                // In area mode, the unit first looks in its own area. When that is empty, it tries
                // wider neighbour rings 1 through 15 and stops at the first ring that has any
                // opposing unit.
                areaEnemyList = Area.GetCharacters(!targetAi,0);
                //If there are not units in the area, check other areas neighbours
                if(areaEnemyList.Count==0)
                {
                    int k=0;
                    while(k<15)
                    {
                        k++;
                        areaEnemyList = Area.GetCharacters(!targetAi,k,true);
                        if(areaEnemyList.Count>0)
                        {
                            break;
                        }
                    }
                }
            }
            else if(!targetAi)
            {
                areaEnemyList=Manager.Instance.Enemies;
            }
            else if(targetAi)
            {
                 areaEnemyList=Manager.Instance.Allies;
            }
            
            // Keeps the closest living enemy whose terrain type this unit can hit, comparing
            // squared distances since they give the same order without a square root.
            for(int i=0;i<areaEnemyList.Count;i++)
            {
                Character enemy = areaEnemyList[i];
                if(enemy.Dead) { continue; }

                //Check if this character is able to target this enemy
                bool foundAir=false;
                if(_targetType==targetType.Air || _targetType == targetType.GroundAndAir)
                {
                    if(enemy.TerrainType==terrainType.Air)
                    {
                        float currentDistance = (pos-enemy.Position).sqrMagnitude;
                        if(currentDistance<bestDistance)
                        {
                            trg=enemy;
                            bestDistance=currentDistance;
                            foundAir=true;
                        }
                    }
                }
                if(_targetType==targetType.Ground || _targetType == targetType.GroundAndAir)
                {
                    if(!foundAir && enemy.TerrainType==terrainType.Ground)
                    {
                        float currentDistance = (pos-enemy.Position).sqrMagnitude;
                        if(currentDistance<bestDistance)
                        {
                            trg=enemy;
                            bestDistance=currentDistance;
                        }
                    }
                }
            }
            // If nothing hittable was found, the current target is cleared and the nearest living
            // enemy of any type becomes the fallback. _nearestEnemy is only rewritten on this
            // path, so it may keep an older unit while a real target exists.
            if(trg)
            {
                _currentTarget = trg;
            }
            else
            {
                _currentTarget = null;

                Character nearest = null;
                float bestDistanceNearest = Mathf.Infinity;
                for(int i=0;i<areaEnemyList.Count;i++)
                {
                    Character enemy = areaEnemyList[i];
                    if(enemy.Dead) { continue; }

                    float currentDistance = (pos-enemy.Position).sqrMagnitude;
                    if(currentDistance<bestDistanceNearest)
                    {
                        nearest=enemy;
                        bestDistanceNearest=currentDistance;
                    }
                }
                _nearestEnemy=nearest;
            }
        }
    }
    #endregion

    #region More
    private void checkForClickedPosition()
    {
    }

    /// <summary>
    /// Resets the shoot and speed parameters; it needs an Animator to be present.
    /// </summary>
    public void Stop()
    {
        _animator.SetBool(_Shoot_bHash, false);
        _animator.SetFloat(_Speed_fHash, 0);
    }
    #endregion
    //This function is called by mannage when the character is set to move
    public void ManageFixedUpdate()
    {
        if(Manager.Instance.GameSet) { return; }
        //When it is dead is not available
        if(Dead)
        {
            return;
        }
        // Lets Position read the transform again on its next call.
        _positionCached=false;
        //when it gets shot it will move backwards. 
        float knockX = _knockBack.x;
        float knockZ= _knockBack.z;

        if(KnockedBack)
        {
            _shooting=false;
            Vector3 knockback = new Vector3(_knockBack.x,0,_knockBack.z);
            
            // The agent is moved directly by the push so the unit stays on the navmesh.
            agent.Move(knockback*Time.deltaTime);

            // Each horizontal axis shrinks toward zero by 10 units per second and stops at zero
            // instead of crossing it. An x push of 3 units per second is gone after 0.3 seconds of
            // steps.
            if(knockX>0)
            {
                knockX-=10*Time.deltaTime;
                if(knockX<0)
                {
                    knockX=0;
                }
            }
            else if(knockX<0)
            {
                knockX+=10*Time.deltaTime;
                if(knockX>0)
                {
                    knockX=0;
                }
            }

            
            if(knockZ>0)
            {
                knockZ-=10*Time.deltaTime;
                if(knockZ<0)
                {
                    knockZ=0;
                }
            }
            else if(knockZ<0)
            {
                knockZ+=10*Time.deltaTime;
                if(knockZ>0)
                {
                    knockZ=0;
                }
            }

            _knockBack = new Vector3(knockX, 0, knockZ);
            // The knockback flag and animation end only when both axes have reached zero.
            if(_knockBack == Vector3.zero)
            {
                _isKnockedBack=false;
                if(_personalKnockbackAnimation)
                {
                    if(_animator) { _animator.SetBool(_KnockBack_SHash,false); }
                }
                else
                {
                    if(_animator) { _animator.SetBool(_KnockBackHash,false); }
                }
            }
        }

        // The path is held while being pushed; ManageUpdate resumes the agent when it next chases.
        if(KnockedBack)
        {
            agent.Stop();
        }
    }

    void OnDrawGizmos()
    {
        // The transform is assigned here so BodyCenter also works in edit mode, before Start has
        // run.
        if(_transform==null)
        {
            _transform = this.transform;
        }
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(this.transform.position,Size);
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(BodyCenter,0.5f);
    }
}
