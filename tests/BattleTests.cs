/*
 * Drives whole battles through the World harness's scripted input and checks what the battle
 * Manager ends up holding. Most tests follow the same path. They open a level or custom formation
 * panel, place units, press StartBattle, wait for loading and then press Play. After that they
 * either read state on the spawned Characters or poke it directly through Build.Set, Damage and
 * position writes before letting frames run. Data and Assets.Setup values are written before the
 * battle starts because the spawned units and projectiles read them at that point.
 */
using System;
using System.Linq;
using PathologicalGames;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class BattleTests : World
{
    static Manager M { get { return Manager.Instance; } }

    // The menu's start with GameSetup.EnableIngameDebugMenu on, the way the example switches it on.
    void DebugMenuOn()
    {
        Environment.SetEnvironmentVariable("DEBUG_MENU", "1");
        try { Start(); } finally { Environment.SetEnvironmentVariable("DEBUG_MENU", null); }
    }

    // Opens a level's formation panel and places one unit in each of the given slots.
    void Army(int level, string unit, params int[] slots)
    {
        // Closes the flags panel first because otherwise it covers the home panel. The unit toggle
        // must come before the slot clicks, since each click places the currently selected unit.
        Do("click FlagsClose", "click Level" + level, "toggle Unit:" + unit + " on");
        foreach (int s in slots) Do("click Slot" + s);
    }

    /// <summary>
    /// The three-second wait covers the loading screen, so the battle scene is active when Play is
    /// pressed.
    /// </summary>
    void Battle() { Do("click StartBattle", "wait 3", "click Play"); }

    // A tap at the screen point where the main camera sees the unit's body centre.
    static string Tap(Character unit)
    {
        Camera c = Camera.main;
        Vector3 d = Quaternion.Inverse(c.transform.rotation) * (unit.BodyCenter - c.transform.position);
        float h = MathF.Tan(c.fieldOfView * 0.5f * Mathf.Deg2Rad);
        return "mouse " + (d.x / d.z / h * Screen.height / Screen.width + 1) / 2 * Screen.width + " " + (d.y / d.z / h + 1) / 2 * Screen.height;
    }

    [Fact]
    public void BattleSpawnsUpgradedArmyWithFlagFightsAndPays()
    {
        // The first upgrade slot is raised before spawning. The test expects allied archers to
        // deal 6 while an enemy archer still deals 4.
        Data.Upgrades[0] = 2;
        GameObject prefab = (GameObject)Resources.Load("Units/Archer");
        // Gives the prefab's archer component a DamageArea child before any clone exists, so every
        // spawned archer carries one whose layer can be checked per side.
        Build.Set(prefab.GetComponent<archer>(), "_damageArea", Build.Go("Area", prefab.transform).AddComponent<DamageArea>());
        Army(1, "Archer", 1, 2, 3, 4, 5);
        // Play is not pressed yet, so positions, layers and flags are read before anything moves.
        Do("click StartBattle", "wait 3");
        Assert.Equal(5, M.Allies.Count);
        // Allied damage areas sit on layer 10 and enemy ones on layer 12, which keeps each side's
        // area on its own layer.
        Assert.All(M.Allies, a => Assert.Equal(10, a.GetComponent<archer>().DamageArea.gameObject.layer));
        Assert.All(M.Enemies.Where(e => e.name == "Archer(Clone)"), e => Assert.Equal(12, e.GetComponent<archer>().DamageArea.gameObject.layer));
        Assert.All(M.Allies, a => { Assert.Equal("Archer(Clone)", a.name); Assert.Equal(6, a.damage); Assert.Equal("Ally", a.tag); });
        Assert.Equal(new[] { "Archer(Clone)", "Swordsman(Clone)" }, M.Enemies.Select(e => e.name).Distinct().OrderBy(n => n));
        Assert.Equal(4, M.Enemies.First(e => e.name == "Archer(Clone)").damage);
        // Expects two flags, while the army has five units.
        Assert.Equal(2, Engine.Objects.Count(g => g.name == "Flag(Clone)"));
        Vector3[] start = M.Allies.Select(a => a.transform.position).ToArray();
        Do("click Play", "wait 1.5");
        Character archer = M.Allies[4];
        Assert.NotNull(archer.CurrentTarget);
        Assert.True(archer.Shooting);
        Assert.NotEqual(start[4], archer.transform.position);
        // The archer's reach is 12 plus the target's Size, with 0.2 of slack for the distance
        // covered during the frame.
        Assert.True((archer.CurrentTarget.Position - archer.Position).magnitude <= 12 + archer.CurrentTarget.Size + 0.2f);
        Assert.Contains(Engine.Objects, g => g.name == "Arrow(Clone)");
        // The flag is expected at exactly the first ally's FlagHolder position, so it is moved
        // onto the holder rather than left at spawn.
        Assert.Contains(Engine.Objects, g => g.name == "Flag(Clone)" && g.transform.position == M.Allies[0].FlagHolder.position);
        Do("wait 60");
        Assert.True(M.GameSet);
        Assert.Empty(M.Enemies);
        // A won level pays 100 gold. The save file records the gold and the beaten level as
        // tab-separated name, type and value.
        Assert.Equal("100", Text("WinPanelGold"));
        Assert.Contains("Gold\tInt32\t100", SaveFile);
        Assert.Contains("Level\tInt32\t1", SaveFile);
    }

    [Fact]
    public void CameraModesPickCarryAndControlAUnit()
    {
        // The debug menu provides the UnitControl toggle and the FlyMode, ThirdMode and
        // ExitFpsMode buttons that this test clicks.
        DebugMenuOn();
        Army(1, "Archer", 1, 2, 3, 4, 5);
        Battle();
        Transform cam = Object("Main Camera").transform;
        Vector3 c = cam.position;
        // A forward axis held for one step then released must move the fly camera more than 0.4
        // along z.
        Do("axis Vertical 1", "axis Vertical 0");
        Assert.True(cam.position.z > c.z + 0.4f);
        // With UnitControl off, entering a camera mode offers no ControlUnit button. Turning it on
        // in third-person mode brings the button back.
        Do("toggle UnitControl off", "click FlyMode");
        Assert.Equal(Manager.cameraMode.Fps, M.CameraMode);
        Assert.Null(Object("ControlUnit"));
        Do("toggle UnitControl on", "click ThirdMode");
        Assert.NotNull(Object("ControlUnit"));
        // The click picks whatever allied unit is under that screen point. The camera is then
        // parented to the unit's ThirdPersonPosition and the FlyCamera script is switched off.
        Do("mouse 864 392");
        Character unit = cam.GetComponentInParent<Character>();
        Assert.Equal(unit.ThirdPersonPosition, cam.parent);
        Assert.Equal("Ally", unit.tag);
        Assert.False(cam.GetComponent<FlyCamera>().enabled);
        // Taking control hides the button again and registers the unit as the Manager's
        // ControlledUnit. Fire1 then drives its Shooting flag directly.
        Do("click ControlUnit");
        Assert.True(unit.Controlled);
        Assert.Same(unit, M.ControlledUnit);
        Assert.Null(Object("ControlUnit"));
        Do("button Fire1 on");
        Assert.True(unit.Shooting);
        Do("button Fire1 off");
        Assert.False(unit.Shooting);
        Vector3 p = unit.transform.position;
        float yaw = unit.transform.eulerAngles.y;
        // Both axes go up and then back to zero. The unit must both move more than 0.25 and change
        // heading, so movement and turning are each read from input.
        Do("axis Vertical 1", "axis Horizontal 1", "axis Vertical 0", "axis Horizontal 0");
        Assert.True((unit.transform.position - p).magnitude > 0.25f);
        Assert.NotEqual(yaw, unit.transform.eulerAngles.y);
        // Leaving returns to fly mode, unparents the camera and releases control.
        Do("click ExitFpsMode");
        Assert.Null(cam.parent);
        Assert.False(unit.Controlled);
        Assert.Equal(Manager.cameraMode.Fly, M.CameraMode);
        Assert.Null(Object("ControlUnit"));
        // A unit that carried the camera before lets go of it only when it carries it.
        cam.position = c;
        // The swordsman nearest the low-z end and the ally furthest toward high z are picked.
        // Tapping the swordsman in fly mode makes it carry the camera before ExitFpsMode detaches
        // it again.
        Character sword = M.Enemies.Where(e => e.name == "Swordsman(Clone)").OrderBy(e => e.Position.z).First();
        Character archer = M.Allies.Where(a => a != unit).OrderByDescending(a => a.Position.z).First();
        Do("click FlyMode", Tap(sword), "click ExitFpsMode", "click FlyMode");
        cam.position = archer.BodyCenter - 6 * cam.forward; // the fly camera keeps the swordsman's heading
        Do(Tap(archer));
        Assert.Equal(archer.FpsCameraPosition, cam.parent);
        // Killing the swordsman, which no longer carries the camera, must leave the camera on the
        // archer. Only killing the current carrier detaches it and turns FlyCamera back on.
        sword.Damage(99, Vector3.zero, 0, 0, 0);
        Assert.Equal(archer.FpsCameraPosition, cam.parent);
        Assert.Equal(Manager.cameraMode.Fps, M.CameraMode);
        archer.Damage(99, Vector3.zero, 0, 0, 0);
        Assert.Null(cam.parent);
        Assert.True(cam.GetComponent<FlyCamera>().enabled);

        // Paused: set, so the camera and units stand still; unpaused: the match goes on.
        Do("axis Mouse X 1", "wait 0.2", "toggle Pause on", "axis Mouse X 0");
        Assert.True(M.Paused && M.GameSet);
        // Pausing sets timeScale to 0 and also sets GameSet. Unpausing restores timeScale 1 and
        // clears GameSet.
        Assert.Equal(0, Time.timeScale);
        float turned = cam.eulerAngles.y;
        Do("wait 1");
        Assert.Equal(turned, cam.eulerAngles.y);
        Do("toggle Pause off");
        Assert.Equal(1, Time.timeScale);
        Assert.False(M.GameSet);

        // A camera tilted upward keeps its pitch.
        cam.localEulerAngles = new Vector3(-20, 0, 0);
        FlyCamera fly = cam.GetComponent<FlyCamera>();
        // Turning the FlyCamera off and on again makes it pick up the hand-set -20 pitch. Unity
        // reports that pitch as 340 degrees, and the check rounds to one decimal place.
        fly.enabled = false;
        fly.enabled = true;
        Do("wait 0.1");
        Assert.Equal(340, cam.localEulerAngles.x, 1);
    }

    [Fact]
    public void WithoutPoolingArrowsAndShellsFlyHitAndAreDestroyed()
    {
        // Turns pooling off in the game setup so projectiles are instantiated and destroyed rather
        // than pooled. The final check confirms no "Arrow" pool was created.
        Build.Set(Assets.Setup, "_pooling", false);
        Data.Specials[0] = true;
        Army(1, "Archer", 1, 2, 3, 4, 5);
        Do("click Special:Barrage");
        Battle();
        // Lives are summed across all enemies so that any hit from either projectile type shows up
        // as a drop.
        float enemies = M.Enemies.Sum(e => e.lives);
        // Each Log call gathers the log output for its steps, and the pieces are joined so the
        // closing check covers the whole battle.
        string log = Log("wait 1.5", "click PickSpecial1");
        GameObject arrow = Object("Arrow(Clone)"), shell = Object("Shell(Clone)");
        Vector3 a = arrow.transform.position, s = shell.transform.position;
        log += Log("wait 0.1");
        Assert.NotEqual(a, arrow.transform.position);
        Assert.NotEqual(s, shell.transform.position);
        log += Log("wait 5");
        // Uses Unity's object-to-bool conversion, which is false for destroyed objects, so both
        // projectiles must be gone within five seconds.
        Assert.False(arrow || shell);
        Assert.True(M.Enemies.Sum(e => e.lives) < enemies);
        Assert.False(PoolManager.Pools.TryGetValue("Arrow", out SpawnPool pool));
        log += Log("wait 60");
        Assert.True(M.GameSet);
        Assert.DoesNotContain("Exception", log);
    }

    [Fact]
    public void EquippedSpecialSpawnsAtItsOffsetShootsEnemiesAndShakesCamera()
    {
        // Unlocks both specials. Clicking Healing and then Barrage leaves Barrage equipped, so the
        // later click replaces the earlier choice.
        Data.Specials[0] = Data.Specials[1] = true;
        Army(1, "Swordsman", 8);
        Do("click Special:Healing", "click Special:Barrage");
        Assert.Equal("Barrage", Text("CurrentSpecialName"));
        Battle();
        Transform cam = Object("Main Camera").transform;
        Vector3 c = cam.position;
        float enemies = M.Enemies.Sum(e => e.lives);
        UnityEngine.Random.InitState(5); // the first shot from the middle point
        // The second click must not add another Barrage, and a single instance is expected at
        // (0,0,-16).
        Do("click PickSpecial1", "click PickSpecial1");
        Assert.Equal(new Vector3(0, 0, -16), Object("Barrage(Clone)").transform.position);
        Assert.Single(Engine.Objects, g => g.name == "Barrage(Clone)");
        // Runs at most 40 frames, stopping as soon as the summed enemy lives drop.
        for (int i = 0; i < 40 && M.Enemies.Sum(e => e.lives) == enemies; i++) Engine.Frame();
        Assert.True(M.Enemies.Sum(e => e.lives) < enemies);
        // Every enemy is still more than 5 away from the one ally when the shots land.
        Assert.True(M.Enemies.Min(e => (e.Position - M.Allies[0].Position).magnitude) > 5);
        // The camera is left untouched after its position was read, so any change here comes from
        // the special shaking it.
        Assert.NotEqual(c, cam.position);
    }

    [Fact]
    public void DebugMenuSetsTheValuesBattlesReadAndDragsOpen()
    {
        Assert.Null(DebugMenu.Instance);
        DebugMenuOn();
        RectTransform box = (RectTransform)Object("Container").transform;
        // The drag result is clamped to the range -400..0. A drag of 150 ends at 0, -3 stays at
        // -3, and -900 stops at -400.
        Do("drag DebugMenu 150", "wait 1");
        Assert.Equal(0, box.anchoredPosition.x);
        Do("drag DebugMenu -3", "wait 1");
        Assert.Equal(-3, box.anchoredPosition.x);
        Do("drag DebugMenu -900");
        Assert.Equal(-400, box.anchoredPosition.x);
        MainMenu menu = MainMenu.Instance;
        // ReloadScene must apply the frame-rate slider at once. It also brings up a new MainMenu
        // while keeping exactly one DebugMenu object.
        Do("slide FrameRate 45", "slide CloneAmount 2", "toggle AreaMode on", "toggle TargetKill on", "toggle Shadows on", "click ReloadScene", "wait 0.1");
        Assert.Equal(45, Application.targetFrameRate);
        Assert.NotSame(menu, MainMenu.Instance);
        Assert.Single(Engine.Objects, g => g.GetComponent<DebugMenu>());
        Assert.True(Assets.Setup.UseAreaMode && Assets.Setup.OnlyTargetWhenKilled && Assets.Setup.DisableShadows);
        Army(1, "Archer", 1);
        Battle();
        // CloneAmount 2 doubles each side. One archer slot gives 2 allies, and level 1's five
        // enemies give 10.
        Assert.Equal(2, M.Allies.Count);
        Assert.Equal(10, M.Enemies.Count);
        // With shadows disabled, no SwiftShadow object is parented under a spawned archer.
        Assert.DoesNotContain(Engine.Objects, g => g.GetComponent<LostPolygon.SwiftShadows.SwiftShadow>() && g.transform.parent && g.transform.parent.name == "Archer(Clone)");
        Do("wait 1");
        Assert.All(M.Allies, a => Assert.NotNull(a.CurrentTarget));
    }

    [Fact]
    public void Rules_AreaModeFindsTheFarCornerAndTheOwnCell_TheFightEnds()
    {
        DebugMenuOn();
        // AreaMode is turned on before the custom match starts, so the grid of cells is in effect
        // when targets are first looked up.
        Do("click FlagsClose", "toggle AreaMode on", "click PlayCustom", "toggle CustomUnit:Archer on", "click SlotA5",
            "toggle CustomUnit:Swordsman on", "click SlotB5", "click StartCustomBattle", "wait 3");
        Character archer = M.Allies[0], sword = M.Enemies[0];
        archer.transform.position = new Vector3(-10, 0, -15); // corner cell 0,0
        sword.transform.position = new Vector3(10, 0, 15); // far corner cell 2,3
        Do("click Play", "wait 0.6");
        // After 0.6 s each unit has found the other even though they sit in opposite corner cells,
        // so the cell search reaches the far corner.
        Assert.Same(sword, archer.CurrentTarget);
        Assert.Same(archer, sword.CurrentTarget);
        // Runs at most 2000 frames, stopping once the fight is over. Custom matches pay 0 gold
        // whichever side wins.
        for (int i = 0; i < 2000 && !M.GameSet; i++) Engine.Frame();
        Assert.True(M.GameSet);
        Assert.Equal("0", Text(M.Allies.Count > 0 ? "WinPanelGold" : "LosePanelGold"));
    }

    [Fact]
    public void Rules_TargetingFollowsTargetTypeAndTerrain()
    {
        Army(1, "Archer", 1, 2, 3);
        Do("click StartBattle", "wait 3");
        // Allies are sorted by descending x and swordsmen by ascending x, so each index refers to
        // a fixed position in the spawn layout.
        Character[] a = M.Allies.OrderByDescending(u => u.Position.x).ToArray();
        Character[] s = M.Enemies.Where(e => e.name == "Swordsman(Clone)").OrderBy(e => e.Position.x).ToArray();
        Build.Set(s[0], "_terrainType", Character.terrainType.Air);
        Build.Set(a[0], "_targetType", Character.targetType.GroundAndAir);
        Build.Set(a[1], "_targetType", Character.targetType.Air);
        Do("click Play");
        // a[0] can hit both and takes s[1]. a[1] accepts only air, so it can only take s[0]. a[2]
        // keeps the default target type and also takes s[1].
        Assert.Same(s[1], a[0].CurrentTarget);
        Assert.Same(s[0], a[1].CurrentTarget);
        Assert.Same(s[1], a[2].CurrentTarget);
        // Putting s[0] back on the ground must make a[1] drop it at its next search, leaving it
        // with no target and not shooting.
        Build.Set(s[0], "_terrainType", Character.terrainType.Ground);
        Do("wait 0.6");
        Assert.Null(a[1].CurrentTarget);
        Assert.False(a[1].Shooting);

        // Targeting only when a target is killed: a unit with no target keeps looking.
        Build.Set(Assets.Setup, "_onlyTargetWhenKilled", true);
        Build.Set(s[0], "_terrainType", Character.terrainType.Air);
        Do("wait 0.6");
        Assert.Same(s[0], a[1].CurrentTarget);
    }

    [Fact]
    public void Rules_KnockbackAboveMassAndLifeStealCappedAtMax()
    {
        // Animators are disabled for this test. Unit 4 is unlocked so the Vampire shows up under
        // CatCreatures.
        Build.Set(Assets.Setup, "_disableAnimators", true);
        Data.Units[4] = true;
        Do("click FlagsClose", "click Level1", "toggle CatCreatures on", "toggle Unit:Vampire on", "click Slot2");
        Battle();
        Character[] s = M.Enemies.Where(e => e.name == "Swordsman(Clone)").ToArray();
        Vector3 p0 = s[0].transform.position, p1 = s[1].transform.position;
        // Each hit comes from one unit behind along z. A force equal to the unit's Mass does not
        // knock it back, while Mass + 2 does.
        s[0].Damage(1, p0 - Vector3.forward, s[0].Mass, 0, 0);
        s[1].Damage(1, p1 - Vector3.forward, s[1].Mass + 2, 0, 0);
        Assert.False(s[0].KnockedBack);
        Assert.True(s[1].KnockedBack);
        Do("wait 0.1");
        Assert.True(s[0].transform.position.z < p0.z);
        // The knocked-back swordsman is pushed away from the source toward +z, and the flag clears
        // within 0.3 s without an exception in the log.
        Assert.True(s[1].transform.position.z > p1.z);
        Assert.DoesNotContain("Exception", Log("wait 0.2"));
        Assert.False(s[1].KnockedBack);
        Character v = M.Allies[0];
        Assert.Equal("Vampire(Clone)", v.name);
        v.lives = 20;
        // Passing v as the attacker steals life. From 20, an 8-damage hit brings v to 22. From
        // 44.5 the same hit stops at 45 instead of going past it.
        s[0].Damage(8, p0, 0, 0, 0, v);
        Assert.Equal(22, v.lives);
        v.lives = 44.5f;
        s[0].Damage(8, p0, 0, 0, 0, v);
        Assert.Equal(45, v.lives);
    }

    [Fact]
    public void Rules_PooledShellHitsEveryTargetAroundAndIsReused()
    {
        Army(1, "Swordsman", 8);
        Battle();
        // Enemies are sorted by x and then z so that e[3] and its neighbour e[4] are picked
        // consistently. e[4] is lowered to 5 lives so the splash kills it.
        Character[] e = M.Enemies.OrderBy(u => u.Position.x).ThenBy(u => u.Position.z).ToArray();
        Character hit = e[3], near = e[4];
        near.lives = 5;
        SpawnPool pool = PoolManager.Pools.Create("Shell");
        Transform prefab = ((GameObject)Resources.Load("Projectiles/Shell")).transform;
        // Spawns a shell from a hand-made "Shell" pool, pointed along `to`. It gets the Projectile
        // through the Manager and fires it against the AllyTargetLayer.
        Func<Vector3, Vector3, Projectile> fire = (at, to) =>
        {
            Projectile p = M.GetProjectile(pool.Spawn(prefab, at, Quaternion.LookRotation(to)));
            p.Setup("Shell");
            p.Shoot(M.GameSetup.AllyTargetLayer, 7, 3, 0);
            return p;
        };
        // The shell starts 1.5 to the right of and 1 above e[3] and flies toward -x, so it hits
        // e[3] and splashes onto e[4].
        Projectile shell = fire(hit.Position + new Vector3(1.5f, 1, 0), -Vector3.right);
        Do("wait 0.1");
        Assert.True(hit.lives < 30);
        // The killed neighbour is marked Dead, gets a Rigidbody and is removed from the Manager's
        // enemy list. The first three enemies keep their full lives.
        Assert.True(near.Dead);
        Assert.NotNull(near.GetComponent<Rigidbody>());
        Assert.DoesNotContain(near, M.Enemies);
        Assert.Equal(new[] { 30f, 20f, 20f }, e.Take(3).Select(u => u.lives));
        // After the hit the shell is deactivated rather than destroyed, so the next spawn from the
        // pool returns the same Projectile instance.
        Assert.False(shell.gameObject.activeSelf);
        Assert.Same(shell, fire(new Vector3(0, 20, 0), Vector3.right));
        Do("wait 0.05");
        // From x = 0 the reused shell covers 25 * 0.05 = 1.25 along x in 0.05 s, which shows it
        // flies at 25 units per second with its state reset.
        Assert.Equal(new Vector3(25 * 0.05f, 20, 0), shell.transform.position);
    }

    [Fact]
    public void Rules_SpecialAreasHealDamageAndSpeedUnitsInside()
    {
        Data.Specials[1] = true;
        Army(1, "Swordsman", 8);
        Do("click Special:Healing");
        Battle();
        Character ally = M.Allies[0], enemy = M.Enemies.First(e => e.Position.x == 0);
        // The ally is damaged first so the heal has room to work. It is expected to recover to 25
        // within the wait.
        ally.Damage(10, ally.Position, 0, 0, 0);
        GameObject zone = new GameObject("Zone");
        // The box covers x -1..1 and z 0..12, so it holds the enemy at x = 0 while the ally stays
        // outside it.
        zone.transform.position = new Vector3(0, 1, 6);
        BoxCollider box = zone.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(2, 2, 12);
        zone.AddComponent<DamageArea>().Damage = 3;
        zone.AddComponent<SpeedArea>().Damage = 10;
        // Sets Rate to 1 on every DamageArea component on the zone, so each area applies once per
        // second during the 1.2 s wait.
        foreach (DamageArea area in zone.GetComponents<DamageArea>()) area.Rate = 1;
        Do("click PickSpecial1");
        // Healing is placed at (0,0,-4), which is the offset expected for this special.
        Assert.Equal(new Vector3(0, 0, -4), Object("Healing(Clone)").transform.position);
        Do("wait 1.2");
        Assert.Equal(25, ally.lives);
        Assert.True(enemy.lives < 20);
        Assert.True(enemy.GetComponent<NavMeshAgent>().speed > 3);
    }
}
