using System;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Audio;
using LostPolygon.SwiftShadows;

// The game's assets as the Unity editor would have made them. The in-game debug menu
// (GameSetup.EnableIngameDebugMenu) is off unless the environment variable DEBUG_MENU is "1"
// or the program is started with the flag --debug-menu.
public static class Assets
{
    public static GameSetup Setup;
    public static GameDatabase Database;
    public static DebugMenu DebugMenu;
    public static Transform Joystick;

    public static void Create()
    {
        Engine.BuildAssets(BuildAll);
    }

    static void BuildAll()
    {
        Setup = ScriptableObject.CreateInstance<GameSetup>();
        Setup.name = "GameSetup";
        Database = ScriptableObject.CreateInstance<GameDatabase>();
        Database.name = "GameDatabase";

        Projectile arrow = Shot("Arrow", 40, Projectile.collisionType.Ray);
        Projectile bullet = Shot("Bullet", 80, Projectile.collisionType.Ray);
        Projectile fireball = Shot("Fireball", 30, Projectile.collisionType.Thick, 0.5f);
        Projectile shell = Shot("Shell", 25, Projectile.collisionType.Thick, 0.5f, 4, 10);
        GameObject explosion = Build.Go("Explosion");
        explosion.AddComponent<destroyMe>().deathtimer = 2;
        Build.Set(shell, "_explosionEffect", explosion);
        Build.Set(shell, "_shakeCameraAmount", 0.5f);

        var M = GridSlot.category.Medieval;
        var up = GridSlot.upgrade.Attack;
        GridSlot[] units = {
            Unit("Archer", M, 10, 100, up, 4, 20, 3, 12, 1.2f, 0.03f, 0, arrow),
            Unit("Swordsman", M, 8, 80, GridSlot.upgrade.Health, 6, 30, 3.5f, 1.5f, 1, 0, 0, null),
            Unit("Rifleman", GridSlot.category.Modern, 15, 200, GridSlot.upgrade.Speed, 5, 25, 3, 15, 0.8f, 0.02f, 2, bullet),
            Unit("Cannon", GridSlot.category.Modern, 30, 500, up, 10, 40, 1.5f, 20, 3, 0.05f, 5, shell),
            Unit("Vampire", GridSlot.category.Creatures, 20, 300, GridSlot.upgrade.Health, 7, 45, 4, 1.5f, 1, 0, 0, null, 0.25f),
            Unit("Dragon", GridSlot.category.Epic, 50, 2000, GridSlot.upgrade.None, 8, 150, 4, 10, 1, 0.04f, 3, fireball, 0, 1) };
        for (int i = 0; i < units.Length; i++) units[i].Id = i;
        units[3].areaDamage = units[3].damage;
        Build.Set(units[3], "_maxAllowed", 2);
        Build.Set(units[5], "_epic", true);
        Build.Set(units[5], "_IAP", Iap("Dragon", "unit_dragon"));

        Sprite[] flags = new Sprite[6];
        string[] colours = { "Blue", "Red", "Green", "Yellow", "Black", "White" };
        for (int i = 0; i < flags.Length; i++) flags[i] = Build.Sprite("Flag " + colours[i], 8, 6);

        GridSlot a = units[0], s = units[1], r = units[2], c = units[3], v = units[4];
        LevelData[] levels = {
            Level(0, LevelData.sceneNames.Desert, flags[1], 100, 50, s, null, s, a, a, a, null, null, null),
            Level(1, LevelData.sceneNames.Island, flags[2], 200, 70, s, s, s, r, a, r, null, null, null),
            Level(2, LevelData.sceneNames.Snow, flags[3], 400, 110, v, c, v, a, r, a, null, null, null) };

        Build.Wire(Database, "_flagPrefab", FlagPrefab(), "_levels", levels, "_unlockedAtStart", 3, "_units", units,
            "_healthLevels", Upgrades(10, 20, 30, 100, 250, 500), "_attackLevels", Upgrades(10, 20, 30, 150, 300, 600),
            "_speedLevels", Upgrades(5, 10, 20, 100, 200, 400),
            "_specials", new[] {
                Special("Barrage", "Cannons fire at the enemy lines from behind your army.", Barrage(shell), 500),
                Special("Healing", "Heals every unit standing in the field.", Healing(), 300) },
            "_defaultFlag", 0, "_flags", flags,
            "_products", new[] { Gold("Pouch of gold", "gold_1", 1000), Gold("Bag of gold", "gold_2", 2500),
                Gold("Chest of gold", "gold_3", 6000), Gold("Vault of gold", "gold_4", 15000) },
            "_noAdsIAP", Gold("No ads", "no_ads", 0),
            "_loadingImages", new[] { Build.Sprite("Loading Desert"), Build.Sprite("Loading Snow"), Build.Sprite("Loading Woods") },
            "_loadingHints", new[] { "Archers hit hard from far away, but fall fast up close.",
                "Upgrade your units in the shop to make them stronger.",
                "Cannons hit every enemy around the shell." },
            "_stats", new[] { Stat("Damage", "Harm done by each attack."), Stat("Health", "Harm the unit can take."),
                Stat("Speed", "How fast the unit walks."), Stat("Range", "How far the unit attacks from."),
                Stat("Rate", "Seconds between attacks."), Stat("Accuracy", "How far shots may miss."),
                Stat("Knockback", "How far hits push enemies back."), Stat("Area Damage", "Harm done around the hit."),
                Stat("Life Steal", "Part of the harm done that heals the unit.") });

        AudioMixer mixer = new AudioMixer(); // a fresh mixer: both groups at 0 dB
        mixer.SetFloat("Music", 0);
        mixer.SetFloat("SFX", 0);
        string flag = Environment.GetEnvironmentVariable("DEBUG_MENU");
        bool debugMenu = flag == "1" || Array.IndexOf(Environment.GetCommandLineArgs(), "--debug-menu") >= 0;
        Build.Wire(Setup, "_allyTag", "Ally", "_enemyTag", "Enemy", "_allyTargetLayer", (LayerMask)(1 << 9),
            "_enemyTargetLayer", (LayerMask)(1 << 8), "_allyUnitLayer", Layer(8), "_enemyUnitLayer", Layer(9),
            "_allyDamageLayer", Layer(10), "_enemyDamageLayer", Layer(12), "_pickableLayer", (LayerMask)((1 << 8) | (1 << 9)),
            "_rentCostPercent", 25.0, "_rentBattles", 3, "_pooling", true, "_lookTargetFrequency", 0.5f, "_frameRate", 30,
            "_enableIngameDebugMenu", debugMenu, "_mixer", mixer, "_adsTimeLimit", 60f,
            "_loseMatchGoldReward", 50, "_winReplayLevelReward", 100, "_database", Database);

        DebugMenu = DebugMenuPrefab();
        Joystick = Build.Go("Joystick").transform;
        Resources.Register("Joystick", Joystick.gameObject);
    }

    static Transform Child(string name, Transform parent, Vector3 position)
    {
        Transform child = Build.Go(name, parent).transform;
        child.localPosition = position;
        return child;
    }

    static SingleUnityLayer Layer(int index)
    {
        return Build.Set(new SingleUnityLayer(), "m_LayerIndex", index);
    }

    static Projectile Shot(string name, float speed, Projectile.collisionType type, float thickness = 0, float radius = 0, float force = 0)
    {
        Projectile shot = Build.Go(name).AddComponent<Projectile>();
        shot.speed = speed;
        Build.Wire(shot, "_collisionType", type, "_collisionRadius", thickness, "_radius", radius, "_force", force);
        Resources.Register("Projectiles/" + name, shot.gameObject);
        return shot;
    }

    static GridSlot Unit(string name, GridSlot.category category, int cost, int gold, GridSlot.upgrade upgrade,
        float damage, float lives, float speed, float range, float rate, float accuracy, float knockBack,
        Projectile projectile, float lifeSteal = 0, int extraSpawners = 0)
    {
        GameObject unit = Build.Go(name);
        Transform t = unit.transform;
        Character character = unit.AddComponent<Character>();
        character.damage = damage;
        character.lives = lives;
        Build.Wire(character, "_size", 0.5f, "_mass", 1f, "_bodyCenterOffset", new Vector3(0, 1, 0), "_lifeSteal", lifeSteal,
            "_fpsCameraPosition", Child("FpsCamera", t, new Vector3(0, 1.7f, 0.3f)),
            "_thirdPersonPosition", Child("ThirdPerson", t, new Vector3(0, 4, -6)), "_flagHolder", Child("FlagHolder", t, new Vector3(0, 3, -0.3f)));
        NavMeshAgent agent = unit.AddComponent<NavMeshAgent>();
        agent.speed = speed;
        agent.angularSpeed = 120;
        agent.stoppingDistance = range;
        CapsuleCollider body = unit.AddComponent<CapsuleCollider>();
        body.center = new Vector3(0, 1, 0);
        body.radius = 0.5f;
        body.height = 2;
        Build.Go("Model", t).AddComponent<Animator>();
        Build.Go("Shadow", t).AddComponent<SwiftShadow>();

        archer bow = unit.AddComponent<archer>();
        bow.shootingMode = projectile ? archer.shootMode.Projectile : archer.shootMode.Melee;
        bow.shootRate = rate;
        bow.accuracyMarginError = accuracy;
        bow.knockBackForce = knockBack;
        bow.projectileLifeTime = 3;
        Transform[] extra = new Transform[extraSpawners];
        for (int i = 0; i < extraSpawners; i++) extra[i] = Child("Spawner" + (i + 2), t, new Vector3(0.6f * (i + 1), 1.5f, 0.8f));
        Build.Wire(bow, "_extraSpawners", extra);
        if (projectile) Build.Wire(bow, "_projectile", projectile, "_spawner", Child("Spawner", t, new Vector3(0, 1.5f, 0.8f)));

        string path = "Units/" + name;
        Resources.Register(path, unit);

        GridSlot slot = ScriptableObject.CreateInstance<GridSlot>();
        slot.name = name;
        Build.Wire(slot, "_name", name, "_icon", Build.Sprite(name), "_cost", cost, "_gold", gold, "_upgrade", upgrade,
            "_description", "A " + category + " " + name.ToLower() + ".", "_category", category, "_unitPath", path,
            "_lifeSteal", lifeSteal, "_IAP", new Shop.IAPData());
        slot.fullPath = "Assets/Resources/" + path + ".prefab";
        slot.damage = damage;
        slot.lives = lives;
        slot.speed = speed;
        slot.range = range;
        slot.shootRate = rate;
        slot.accuracyMarginError = accuracy;
        slot.knockBackForce = knockBack;
        slot.shootMode = bow.shootingMode;
        slot.totalDamage = damage * (1 + extraSpawners);
        return slot;
    }

    static Shop.IAPData Iap(string name, string id)
    {
        Shop.IAPData data = new Shop.IAPData();
        Build.Wire(data, "_name", name, "_id", id, "_appleId", "com.example.battle." + id, "_googleId", "com.example.battle." + id);
        return data;
    }

    static LevelData Level(int index, LevelData.sceneNames scene, Sprite flag, int gold, int costLimit, params GridSlot[] enemies)
    {
        GridFormationData formation = ScriptableObject.CreateInstance<GridFormationData>();
        formation.Slots = enemies;
        formation.Team = BattleGrid.teamside.Enemy;
        LevelData level = ScriptableObject.CreateInstance<LevelData>();
        level.name = "Level " + (index + 1);
        level.Name = level.name;
        level.Scene = scene;
        level.Flag = flag;
        level.GridFormation = formation;
        level.AchievementId = "achievement_level_" + (index + 1);
        Build.Wire(level, "_expReward", 10 * (index + 1), "_goldReward", gold, "_playerCostLimit", costLimit);
        return level;
    }

    static GameDatabase.UpgradeGroup Upgrades(int level1, int level2, int level3, int gold1, int gold2, int gold3)
    {
        GameDatabase.UpgradeGroup group = new GameDatabase.UpgradeGroup();
        Build.Wire(group, "_level1", level1, "_level2", level2, "_level3", level3, "_gold1", gold1, "_gold2", gold2, "_gold3", gold3);
        return group;
    }

    static GameDatabase.SpecialItem Special(string name, string description, Special prefab, int gold)
    {
        GameDatabase.SpecialItem item = new GameDatabase.SpecialItem();
        Build.Wire(item, "_name", name, "_description", description, "_icon", prefab.Icon, "_special", prefab, "_gold", gold);
        return item;
    }

    static Special SpecialPrefab(string name, Vector3 offset)
    {
        Special special = Build.Go(name).AddComponent<Special>();
        Build.Wire(special, "_icon", Build.Sprite(name), "_spawnOffset", offset);
        Resources.Register("Specials/" + name, special.gameObject);
        return special;
    }

    static Special Barrage(Projectile shell)
    {
        Special special = SpecialPrefab("Barrage", new Vector3(0, 0, -16));
        Transform t = special.transform;
        Build.Wire(special.gameObject.AddComponent<Shooter>(), "_projectile", shell, "_rate", 0.5f, "_targetsLayer", (LayerMask)(1 << 9),
            "_damage", 6f, "_projectileLifeTime", 2f, "_knockbackForce", 3f,
            "_points", new[] { Child("Point1", t, new Vector3(-4, 1, 0)), Child("Point2", t, new Vector3(0, 1, 0)), Child("Point3", t, new Vector3(4, 1, 0)) });
        return special;
    }

    static Special Healing()
    {
        Special special = SpecialPrefab("Healing", new Vector3(0, 0, -4));
        Build.Wire(special.gameObject.AddComponent<HealArea>(), "_amount", 5f, "_rate", 1f);
        BoxCollider area = special.gameObject.AddComponent<BoxCollider>();
        area.isTrigger = true;
        area.size = new Vector3(30, 6, 20);
        return special;
    }

    static Flag FlagPrefab()
    {
        GameObject flag = Build.Go("Flag");
        MeshRenderer cloth = Build.Go("Cloth", flag.transform).AddComponent<MeshRenderer>();
        cloth.sharedMaterial = new Material(new Shader());
        Build.Set(flag.AddComponent<Flag>(), "_flag", cloth);
        Resources.Register("Flag", flag);
        return flag.GetComponent<Flag>();
    }

    static GameDatabase.IAPProduct Gold(string name, string id, int gold)
    {
        GameDatabase.IAPProduct product = new GameDatabase.IAPProduct();
        Build.Wire(product, "_name", name, "_id", id, "_appleId", "com.example.battle." + id, "_googleId", "com.example.battle." + id,
            "_gold", gold, "_icon", Build.Sprite(name));
        return product;
    }

    static StatsDisplayer.StatType Stat(string name, string description)
    {
        StatsDisplayer.StatType stat = new StatsDisplayer.StatType();
        Build.Wire(stat, "_name", name, "_description", description, "_icon", Build.Sprite(name));
        return stat;
    }

    static DebugMenu DebugMenuPrefab()
    {
        GameObject root = Build.UI("DebugMenu");
        DebugMenu menu = root.AddComponent<DebugMenu>();
        RectTransform box = (RectTransform)Build.UI("Container", root.transform).transform;
        box.anchoredPosition = new Vector2(-400, 0);
        Build.Wire(menu, "_container", box, "_maxLeft", -400f, "_maxRight", 0f, "_autoOpenDelta", 5f, "_autoOpenSpeed", 10f,
            "_minOpenSpeed", 200f, "_setup", Setup,
            "_unitControlling", Build.Toggle("UnitControl", box, menu.UnitControl),
            "_areaMode", Build.Toggle("AreaMode", box, menu.AraMode),
            "_cloneAmount", Build.Slider("CloneAmount", box, menu.CloneAmount, 0, 10),
            "_shadows", Build.Toggle("Shadows", box, menu.Shadows),
            "_animators", Build.Toggle("Animators", box, menu.Animators),
            "_targetFrequency", Build.Slider("TargetFrequency", box, menu.TargetFrequency, 0, 10),
            "_targetKill", Build.Toggle("TargetKill", box, menu.TargetKill),
            "_framerate", Build.Slider("FrameRate", box, menu.FrameRate, 0, 60));
        Build.Button("ReloadScene", box, menu.ReloadScene);
        Resources.Register("DebugMenu", root);
        return menu;
    }
}
