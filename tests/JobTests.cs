/*
 * End-to-end tests that drive the game only as a player would, through GameRun's Start, Press,
 * Launch and Host calls, and then check the screen text, the scene and the game's state. Each test
 * begins with GameRun.Start, which resets the host and the CGame singleton and loads a profile in
 * the hub, so no state carries over between tests. Several tests pass an edit to Start to seed the
 * profile, for example by unlocking Map02 or granting a medal, before the real start reads it. The
 * expected numbers follow from a 250-credit, 20-health start on Map01 and from the tower and creep
 * data that the game loads.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameRun;
using Object = UnityEngine.Object;

/// <summary>
/// Shares the "Game" collection with RuleTests. Together with the assembly's disabled
/// parallelization, this keeps any two tests from running at once, since all of them reset and
/// drive the one static CGame instance.
/// </summary>
[Collection("Game")]
public class JobTests
{
    /// <summary>
    /// Finds the hub's selector object for a map by its target proto name. First throws if the hub
    /// has no such item, so it must be called while the hub scene is active.
    /// </summary>
    static HubMapSelect Item(string map) => Object.FindObjectsOfType<HubMapSelect>().First(m => m.TargetMapProtoName == map);

    /// <summary>
    /// Asks the hub controller whether that map's item is the one currently selected in the map
    /// browser.
    /// </summary>
    static bool Selected(string map) => HubController.Instance.IsMapItemSelected(Item(map));

    /// <summary>
    /// A fresh profile folder gets Profile.sav written during start, and the hub shows localized
    /// labels. Escape in the hub only sets the host's quit flag.
    /// </summary>
    [Fact]
    public void Start_LoadsDataAndProfile_ReachesHubWithMapNames()
    {
        string profile = GameRun.Start();
        Assert.True(File.Exists(Path.Combine(profile, "Profile.sav")));
        Assert.NotNull(HubController.Instance);
        Assert.True(Shows("GoToMaps label: Play"));
        Assert.True(Shows("Map01 name: Outpost"));
        Assert.True(Shows("Map02 name: Ridgeline"));
        Host.Key("Escape");
        Assert.True(Player.QuitRequested);
    }

    /// <summary>
    /// With a new profile only Map01 is unlocked, so RB plus A on Map02 leaves Map01 selected. Once
    /// Map02 is unlocked and Map01 holds a bronze medal, the browser opens on Map02. From there LB
    /// and a right push on the left stick step the selection between the maps, and the Endless
    /// button toggles the Map01 name back and forth.
    /// </summary>
    [Fact]
    public void Hub_BrowsesMapsRefusesLockedOneAndTogglesEndless()
    {
        GameRun.Start();
        Press("GoToMaps");
        Host.Run(1);
        Assert.True(Selected("Map01"));
        Host.Press("RB");
        Host.Look("Map02");
        Host.Press("A");
        Host.Run(1);
        Assert.True(Selected("Map01"));

        // The edit runs against a first start and is saved, so this second start reads a profile
        // with Map02 unlocked.
        GameRun.Start(null, p => { p.UnlockMap("Map02"); p.GetMapProgress("Map01").Medal = eMedal.Bronze; });
        Press("GoToMaps");
        Host.Run(1);
        Assert.True(Selected("Map02"));
        Host.Press("LB");
        Host.Run(1);
        Assert.True(Selected("Map01"));
        // The stick is released before the next check, so only one step is taken, from Map01 to
        // Map02.
        Host.Stick("left 1 0");
        Host.Run(1);
        Host.Stick("left 0 0");
        Assert.True(Selected("Map02"));
        // Steps back to Map01, because the Endless toggle is pressed by its button name next to
        // that map.
        Host.Press("LB");
        Host.Run(1);
        Press("Map01 Endless");
        Assert.True(Shows("Map01 name: Outpost Endless"));
        Press("Map01 Endless");
        Assert.True(Shows("Map01 name: Outpost"));
        Assert.False(Shows("Outpost Endless"));
    }

    /// <summary>
    /// Each info button replaces the main menu with its panel. HubShowMainMenu and the B button
    /// both bring the menu back and hide the panel.
    /// </summary>
    [Fact]
    public void Hub_OpensAndClosesInfoPanels()
    {
        GameRun.Start();
        Press("HubShowTowerInfo");
        Assert.True(Shows("Tower info title: Towers"));
        Assert.True(Shows("Tower card name: Bullet Tower"));
        Assert.True(Shows("Tower card power: 2") && Shows("Tower card range: 10") && Shows("Tower card cooldown: 1 sec"));
        Assert.False(Shows("GoToMaps label"));
        Press("HubShowMainMenu");
        Assert.True(Shows("GoToMaps label: Play"));
        Assert.False(Shows("Tower info title"));
        Press("HubShowVehicleInfo");
        Assert.True(Shows("Vehicle card name: Runabout"));
        Host.Press("B");
        Assert.True(Shows("GoToMaps label: Play"));
        Assert.False(Shows("Vehicle info title"));
    }

    /// <summary>
    /// Launching passes through the "loading" scene before map01 and leaves the map in state None
    /// behind its intro. After Start dismisses the intro, the HUD lists the five tower buttons in
    /// the order checked and shows the starting 250 credits and 20 health.
    /// </summary>
    [Fact]
    public void Map_LaunchesThroughLoadingScene_SetUpWithTowerButtonsAndName()
    {
        GameRun.Start();
        Press("GoToMaps");
        Host.Run(1);
        Press("Map01");
        Assert.True(RunUntil(() => Scene == "loading", 3));
        Assert.True(RunUntil(() => Scene == "map01", 5));
        Host.Run(1);
        Assert.Equal("Map01", Map.Proto.Name);
        Assert.Equal(eMapState.None, Map.State);
        Assert.True(Shows("Map name: Outpost"));
        Assert.True(Shows("Intro: Outpost"));
        Host.Press("Start");
        // Lines of the form "Tower name: X" are cut after the 12-character prefix, so only the
        // tower names are compared, in their on-screen order.
        string[] towers = Host.Screen().Where(l => l.StartsWith("Tower name: ")).Select(l => l.Substring(12)).ToArray();
        Assert.Equal(new[] { "Bullet Tower", "Missile Tower", "Frost Tower", "Anti-Air Tower", "Charger Tower" }, towers);
        Assert.True(Shows("Credits: 250"));
        Assert.True(Shows("Health: 20"));
        Assert.True(Shows("StartMap label: Start"));
        Assert.True(Shows("Next wave label: Next:") && Shows("Wave icon: Runabout"));
        Press("Waves");
        Assert.True(Shows("Vehicle card name: Runabout"));
        Host.Press("B");
        Assert.False(Shows("Vehicle card name"));
    }

    /// <summary>
    /// Pause freezes ElapsedTime even while the host runs for 2 seconds. With fast forward on, 1
    /// host second advances the map by about 2 game seconds, hence the 1.9 to 2.1 range. The Start
    /// button toggles between paused and running.
    /// </summary>
    [Fact]
    public void Waves_StartPauseResumeAndFastForward()
    {
        GameRun.Start();
        Launch();
        Press("StartMap");
        Assert.Equal(eMapState.Running, Map.State);
        Host.Run(1);
        Press("Pause");
        Assert.Equal(eMapState.Paused, Map.State);
        float paused = Map.ElapsedTime;
        Host.Run(2);
        Assert.Equal(paused, Map.ElapsedTime);
        Assert.True(Shows("Paused title: Map paused"));
        Press("Resume");
        Assert.Equal(eMapState.Running, Map.State);
        Press("FastForward");
        float before = Map.ElapsedTime;
        Host.Run(1);
        Assert.InRange(Map.ElapsedTime - before, 1.9f, 2.1f);
        Host.Press("Start");
        Assert.Equal(eMapState.Paused, Map.State);
        Host.Press("Start");
        Assert.Equal(eMapState.Running, Map.State);
    }

    /// <summary>
    /// The first wave spawns a single Runabout as soon as the map starts, at about z 25. In 3
    /// seconds it drives 8 to 10 m toward lower z. It reaches the goal alive within 20 seconds and
    /// takes one point of the 20 health.
    /// </summary>
    [Fact]
    public void Waves_SpawnCreepsThatDriveToGoalAndCostHealth()
    {
        GameRun.Start();
        Launch();
        Assert.Empty(Game.CreepEntities);
        Press("StartMap");
        CEntity creep = Game.CreepEntities.Single();
        float z = creep.GetPosition().z;
        Assert.InRange(z, 24f, 26f);
        Host.Run(3);
        Assert.InRange(creep.GetPosition().z, z - 10, z - 8);
        Assert.True(RunUntil(() => creep.Dead, 20));
        Assert.Equal(19, Health);
        Assert.True(creep.StatElement.GetStat<CStatHealth>().Value > 0);
        Assert.True(Shows("Health: 19"));
    }

    /// <summary>
    /// Bullet Tower is the default choice. Each bumper press moves one step along the five-tower
    /// row and wraps around: from Missile, RB gives Frost, then three LB presses go Frost, Missile,
    /// Bullet and wrap to Charger. Placing the Charger leaves 110 of the 250 credits, so it costs
    /// 140.
    /// </summary>
    [Fact]
    public void Towers_ChosenWithBumpers()
    {
        GameRun.Start();
        Launch();
        Assert.Equal("BulletTower", UIHUDController.Instance.GetSelectedTowerProto().Name);
        // Pressing a tower button that is already selected opens its info card instead of choosing
        // a different tower.
        Press("Tower button(Clone) 1");
        Assert.True(Shows("Tower card name: Bullet Tower") && Shows("Tower card power: 2"));
        Host.Press("B");
        Assert.False(Shows("Tower card name"));
        Press("Tower button(Clone) 2");
        Assert.Equal("MissileTower", UIHUDController.Instance.GetSelectedTowerProto().Name);
        Host.Press("RB");
        Assert.Equal("FrostTower", UIHUDController.Instance.GetSelectedTowerProto().Name);
        Host.Press("LB");
        Host.Press("LB");
        Host.Press("LB");
        Assert.Equal("ChargerTower", UIHUDController.Instance.GetSelectedTowerProto().Name);
        Press("Socket 1");
        Assert.Equal("ChargerTower", Socket(1).Tower.GetProto().Name);
        Assert.Equal(110, Credits);
    }

    /// <summary>
    /// Two Bullet Towers at 100 credits each leave 50, too little for a third, so Socket 3 stays
    /// empty. Frozen Socket 6 is thawed rather than built on. Its ice object is hidden, no tower is
    /// placed, and the remaining 50 credits go to zero.
    /// </summary>
    [Fact]
    public void Towers_PlacedWhereLooked_RefusedWithoutCredits_FrozenSocketThawed()
    {
        GameRun.Start();
        Launch();
        Press("Socket 1");
        Press("Socket 2");
        Assert.Equal("BulletTower", Socket(1).Tower.GetProto().Name);
        // The tower stands at the socket's spawn position, which is where the player looked.
        Assert.Equal(Socket(2).GetSpawnPosition(), Socket(2).Tower.GetPosition());
        Assert.Equal(50, Credits);
        Assert.True(Shows("Credits flyout: -100"));
        Press("Socket 3");
        Assert.Null(Socket(3).Tower);
        Assert.Equal(50, Credits);
        Assert.True(Socket(6).Frozen);
        Press("Socket 6");
        Assert.False(Socket(6).Frozen);
        Assert.False(Socket(6).IceObject.activeSelf);
        Assert.Null(Socket(6).Tower);
        Assert.Equal(0, Credits);
    }

    /// <summary>
    /// After placement, A shows the upgrade cost of 60, and a second A upgrades the tower to level
    /// 2 with power 3, leaving 250 - 100 - 60 = 90. Before the waves start, the sell value is the
    /// full 160 spent. The first Y press keeps the tower, the second sells it, and the credits
    /// return to 90 + 160 = 250.
    /// </summary>
    [Fact]
    public void Towers_UpgradedAndSold()
    {
        GameRun.Start();
        Launch();
        Press("Socket 1");
        CEntity tower = Socket(1).Tower;
        Host.Press("A");
        Assert.True(Shows("Upgrade cost: 60"));
        Assert.Equal(1u, tower.GetUpgradeLevel());
        Host.Press("A");
        Assert.Equal(2u, tower.GetUpgradeLevel());
        Assert.Equal(3f, tower.StatElement.GetStatValue<CStatPower>());
        Assert.Equal(90, Credits);
        Assert.True(Shows("Sell value: 160"));
        Host.Press("Y");
        Assert.NotNull(Socket(1).Tower);
        Host.Press("Y");
        Assert.Null(Socket(1).Tower);
        Assert.True(tower.Dead);
        Assert.Equal(250, Credits);
    }

    /// <summary>
    /// One Bullet Tower on Socket 1 kills the first creep before it reaches the goal. Credits go
    /// from 250 - 100 = 150 to 160 through the 10-credit loot, and health stays at 20.
    /// </summary>
    [Fact]
    public void Towers_ShootCreepsDead_LootPaysCredits()
    {
        GameRun.Start();
        Launch();
        Press("Socket 1");
        Press("StartMap");
        CEntity creep = Game.CreepEntities.Single();
        Assert.True(RunUntil(() => creep.Dead, 20));
        Assert.True(creep.StatElement.GetStat<CStatHealth>().Value <= 0);
        Assert.Equal(160, Credits);
        Assert.Equal(20, Health);
        Assert.True(Shows("Credits flyout: +10"));
    }

    /// <summary>
    /// Eight seconds in, the first creep is in view. Hacking it uses one of the two drones, and
    /// once the hacked debuff runs, the creep drives back toward higher z by more than 3 m in 2
    /// seconds. The drone count stays at 1 while the hack lasts. A later aerial creep shows the
    /// hack reticle and takes the last drone.
    /// </summary>
    [Fact]
    public void Drone_HacksCreep_WhichDrivesBack()
    {
        GameRun.Start();
        Launch();
        Press("StartMap");
        Host.Run(8);
        Assert.True(Host.Look("VehicleStandard(Clone)"));
        CEntity creep = ((SelectableUnit)CPlayerController.CurrentSelectable).OwnerEntity;
        Assert.Equal(2, P.NumDronesRemaining);
        Host.Press("A");
        Assert.Equal(1, P.NumDronesRemaining);
        Assert.True(RunUntil(() => creep.AbilityElement.IsRunningAbilityOfType<CAbilityHackedDebuff>(), 10));
        float z = creep.GetPosition().z;
        Host.Run(2);
        Assert.True(creep.GetPosition().z > z + 3);
        Assert.Equal(1, P.NumDronesRemaining);

        Assert.True(RunUntil(() => Creep("VehicleAerialStandard") != null, 30));
        Assert.True(Host.Look("VehicleAerialStandard(Clone)"));
        Assert.True(Shows("Hack reticle(Clone): Hack"));
        Host.Press("A");
        Assert.Equal(0, P.NumDronesRemaining);
    }

    /// <summary>
    /// X does nothing while energy is below full. Energy reaches full some time after the CargoPod
    /// appears, and only then is the ActivateVRPower prompt lookable. Firing at the pod spends all
    /// energy and blocks tower placement until the power ends. The A press during the power
    /// destroys the pod.
    /// </summary>
    [Fact]
    public void VRPower_FiresOnceEnergyIsFull()
    {
        GameRun.Start();
        Launch();
        Press("StartMap");
        Press("FastForward");
        Host.Run(5);
        Assert.False(Host.Look("ActivateVRPower"));
        Host.Press("X");
        Assert.False(P.UsingVRPower);
        Assert.True(RunUntil(() => Game.Entities.Any(e => e.GetProto().Name == "CargoPod"), 60));
        // Turns fast forward back off, so the 2-second run below waits in normal game time.
        Press("FastForward");
        Host.Run(2);
        Assert.Equal(1f, P.StatElement.GetStatFraction<CStatEnergy>());
        Assert.True(Host.Look("ActivateVRPower"));
        CEntity pod = Game.Entities.First(e => e.GetProto().Name == "CargoPod");
        Assert.True(Host.Look("CargoPod(Clone)"));
        Host.Press("X");
        Assert.True(P.UsingVRPower);
        Assert.True(P.BlockPlacement);
        Assert.Equal(0f, P.StatElement.GetStatValue<CStatEnergy>());
        Host.Run(0.2f);
        Host.Press("A");
        Host.Run(0.2f);
        Assert.True(pod.Dead);
        Assert.True(RunUntil(() => !P.UsingVRPower, 15));
        Assert.False(P.BlockPlacement);
    }

    /// <summary>
    /// Two Bullet Towers hold Map01. Winning turns fast forward off, grants a medal, unlocks Map02
    /// and rewrites Profile.sav, whose bytes are compared with a copy read before the map started.
    /// NextMap then loads map02.
    /// </summary>
    [Fact]
    public void Map_WonGivesMedalUnlocksNextMapSavesProfile()
    {
        string saved = Path.Combine(GameRun.Start(), "Profile.sav");
        Launch();
        byte[] before = File.ReadAllBytes(saved);
        Press("Socket 1");
        Press("Socket 2");
        Press("StartMap");
        Press("FastForward");
        Assert.True(RunUntil(() => Map.IsFinished, 100));
        Assert.Equal(eMapState.Won, Map.State);
        Assert.False(SimTime.fastForward);
        Assert.NotEqual(eMedal.None, P.ProgressionElement.GetMapProgress("Map01").Medal);
        Assert.True(P.ProgressionElement.IsMapUnlocked("Map02"));
        Assert.NotEqual(before, File.ReadAllBytes(saved));
        Host.Run(2);
        Assert.True(Shows("Won title: Map won"));
        Assert.NotNull(Object.FindObjectOfType<UIIngameMedalAward>());
        Press("NextMap");
        Assert.True(RunUntil(() => Scene == "map02", 10));
    }

    /// <summary>
    /// Map01 is lost when only the thawed Socket 6 is used and it holds no tower. Replay puts the
    /// map back to its starting state: no creeps, wave index -1, 20 health, 250 credits, and Socket
    /// 6 frozen again. Quitting from the pause menu returns to the hub with Map01 selected and no
    /// current map.
    /// </summary>
    [Fact]
    public void Map_LostThenReplayedThenQuitToHub()
    {
        GameRun.Start();
        Launch();
        Press("Socket 6");
        Assert.False(Socket(6).Frozen);
        Press("StartMap");
        Press("FastForward");
        Assert.True(RunUntil(() => Map.IsFinished, 150));
        Assert.Equal(eMapState.Lost, Map.State);
        Assert.True(Health <= 0);
        Host.Run(1);
        Assert.True(Shows("Lost title: Map lost"));
        Press("Replay");
        Host.Run(0.5f);
        Assert.Equal(eMapState.None, Map.State);
        Assert.Equal(20, Health);
        Assert.Equal(250, Credits);
        Assert.Equal(-1, Map.CurrentWaveIndex);
        Assert.Empty(Game.CreepEntities);
        Assert.True(Socket(6).Frozen);
        Press("StartMap");
        Press("Pause");
        Press("QuitMap");
        Assert.True(RunUntil(() => Scene == "hub", 2));
        Host.Run(1);
        Assert.Null(Map);
        Assert.True(Selected("Map01"));
    }

    /// <summary>
    /// Endless mode is only offered once Map01 has a medal, hence the bronze edit. In round 1 a
    /// Runabout has 24 max health, against the 8 that one spawned in RuleTests has. When the
    /// endless run is lost, the profile's highest endless score equals the number of enemies
    /// defeated and is shown on screen.
    /// </summary>
    [Fact]
    public void Endless_NewRoundHasTougherCreeps_ScoreKeptAtEnd()
    {
        GameRun.Start(null, p => p.GetMapProgress("Map01").Medal = eMedal.Bronze);
        Launch("Map01", true);
        Assert.True(Map.Endless);
        Assert.True(Shows("Map name: Outpost Endless"));
        Press("Socket 1");
        Press("Socket 2");
        Press("StartMap");
        Press("FastForward");
        Assert.True(RunUntil(() => Map.CurrentRoundIndex == 1, 150));
        Assert.True(RunUntil(() => Creep("VehicleStandard") != null, 20));
        Assert.Equal(24f, Creep("VehicleStandard").GetMaxHealth());
        Assert.True(RunUntil(() => Map.IsFinished, 60));
        Assert.Equal(eMapState.Lost, Map.State);
        int score = P.ProgressionElement.GetMapProgress("Map01").HighestEndlessScore;
        Assert.True(score > 0);
        Assert.Equal(Map.NumEnemiesDefeated(), score);
        Assert.True(Shows("Endless score: " + score));
    }

    /// <summary>
    /// Map02's blimp follows the scene's only BezierSpline from load onward. The twister hazard
    /// appears only when the map starts. Its rigidbody first moves, then comes to a stop away from
    /// its start, then moves again, and there is still only one hazard entity.
    /// </summary>
    [Fact]
    public void Map02_HasHazardAndAmbientEntity()
    {
        GameRun.Start(null, p => p.UnlockMap("Map02"));
        Launch("Map02");
        CEntity blimp = Game.Entities.Single(e => e.GetProto().Name == "AmbientBlimp");
        Assert.Same(Object.FindObjectOfType<BezierSpline>(), blimp.ObjectLink.GetComponent<SplineWalker>().spline);
        Vector3 flying = blimp.GetPosition();
        Host.Run(1);
        Assert.NotEqual(flying, blimp.GetPosition());
        Assert.DoesNotContain(Game.Entities, e => e.GetProto().EntityType == eEntityType.Hazard);
        Press("StartMap");
        CEntity hazard = Game.Entities.Single(e => e.GetProto().Name == "HazardTwister");
        Rigidbody body = hazard.ObjectLink.GetComponent<Rigidbody>();
        Vector3 start = hazard.GetPosition();
        Assert.True(RunUntil(() => body.velocity.magnitude > 0.1f, 3));
        Assert.True(RunUntil(() => body.velocity == Vector3.zero, 60));
        Assert.NotEqual(start, hazard.GetPosition());
        Assert.True(RunUntil(() => body.velocity != Vector3.zero, 3));
        Assert.Single(Game.Entities, e => e.GetProto().EntityType == eEntityType.Hazard);
    }

    /// <summary>
    /// Seeing the hub once sets both "saw visuals" flags for the unlocked map and the gold medal. A
    /// later start from the same profile folder reads those flags and the gold medal back. It then
    /// hides Map02's unlock globe, shows Map01's medal with the gold material, and shows no medal
    /// on Map02.
    /// </summary>
    [Fact]
    public void Profile_SavedByOneStartIsReadByTheNext()
    {
        string profile = GameRun.Start(null, p => { p.UnlockMap("Map02"); p.GetMapProgress("Map01").Medal = eMedal.Gold; });
        Assert.False(P.ProgressionElement.GetMapProgress("Map02").SawUnlockMapHubVisuals);
        Press("GoToMaps");
        // Waits for the hub's unlock and medal visuals to play, since the flags checked below are
        // only set once they have been shown.
        Host.Run(3);
        Host.Press("LB");
        Host.Run(3);
        Assert.True(P.ProgressionElement.GetMapProgress("Map02").SawUnlockMapHubVisuals);
        Assert.True(P.ProgressionElement.GetMapProgress("Map01").SawMedalHubVisuals);

        GameRun.Start(profile);
        CProgressionElement progress = P.ProgressionElement;
        Assert.True(progress.IsMapUnlocked("Map02"));
        Assert.Equal(eMedal.Gold, progress.GetMapProgress("Map01").Medal);
        Assert.True(progress.GetMapProgress("Map02").SawUnlockMapHubVisuals);
        Assert.False(Item("Map02").GlobeObject.activeSelf);
        Assert.Same(GameHook.Instance.GoldMedalMat, Item("Map01").MedalRenderer.sharedMaterial);
        Assert.True(Item("Map01").MedalObject.activeSelf);
        Assert.False(Item("Map02").MedalObject.activeSelf);
    }
}
