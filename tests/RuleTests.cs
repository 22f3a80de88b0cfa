/*
 * Tests of the game's rules, working directly on the objects the game creates: stats, combat,
 * target finders, abilities, hacking, wave timing, costs, creep movement, progression, saving and
 * data loading. Most tests start a fresh game and launch Map01 through GameRun, then spawn
 * entities or build protos in code instead of pressing buttons. The small helpers below create
 * entities and creeps, run target finders and record wave spawns frame by frame. Expected values
 * are worked out from the numbers in the loaded data, such as a Runabout's 8 health and 2 shields
 * and a Bullet Tower's power 2 and range 10.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;
using static GameRun;

[Collection("Game")]
public class RuleTests
{
    /// <summary>
    /// Spawns an entity from a proto name at a point, facing the default rotation. An entity
    /// spawned this way has no controller goal, so use Drive for creeps that must move.
    /// </summary>
    static CEntity Spawn(string proto, float x, float y, float z) => Game.SpawnEntity(proto, new Vector3(x, y, z), Quaternion.identity);

    /// <summary>
    /// Builds a free-standing stat with no owner from a power proto, with the given base value and
    /// apply operator. It is used to check stat arithmetic apart from any entity.
    /// </summary>
    static CStat Stat(float value, eStatApplyOperator op = eStatApplyOperator.Add) => new CStatPowerProto { BaseValue = value, Operator = op }.Create(null);

    static float Hp(CEntity e) => e.StatElement.GetStat<CStatHealth>().Value;

    // A creep driven by the map's spawner and goal for its move type.
    static CEntity Drive(string proto, float x, float y, float z, eRoadLane lane = eRoadLane.Right)
    {
        // Only creep protos work here, since the cast to CCreepController below fails for any
        // other controller.
        CEntity creep = Spawn(proto, x, y, z);
        eEntityMoveType move = creep.GetMoveType();
        CCreepController controller = (CCreepController)creep.Controller;
        // Uses the first spawner and goal that the map has for this creep's move type, so ground
        // and air creeps each get a route they can travel.
        controller.Init(Map.GetCreepSpawner(move, 0), Map.GetCreepGoal(move, 0));
        controller.SetLane(lane);
        return creep;
    }

    /// <summary>
    /// Runs a single target finder created from the proto for the requester and returns what it
    /// adds, in the finder's own order.
    /// </summary>
    static List<ISimTargetable> Find(CTargetFinderProto proto, ISimTargeter requester)
    {
        List<ISimTargetable> found = new List<ISimTargetable>();
        proto.Create(requester).AddTargets(ref found);
        return found;
    }

    /// <summary>
    /// A condition comparing the team of requester and candidate. Equal keeps allies, and NotEqual
    /// keeps enemies.
    /// </summary>
    static CConditionProto Team(eConditionCompareType compare) => new CConditionAlliedProto { CompareType = compare };

    // Runs frame by frame until done, noting each creep spawned on its own (time, round, wave) and killing those kill picks.
    static List<(float t, int round, int wave, CEntity e)> Spawns(Func<bool> done, Func<CEntity, bool> kill, float seconds = 120)
    {
        // Every element of a tuple is (elapsed time, round index, wave index, creep). It is stored
        // unnamed and returned under the named tuple type.
        List<(float, int, int, CEntity)> spawns = new List<(float, int, int, CEntity)>();
        // Works at 60 steps per game second, so the default 120 seconds allows 7200 frames before
        // a TimeoutException.
        for (int f = (int)(seconds * 60); f > 0; f--)
        {
            List<CEntity> creeps = Game.CreepEntities.ToList();
            // Each creep is recorded once, in the frame it is first seen unattached, together with
            // the map's time, round and wave at that moment.
            spawns.AddRange(creeps.Where(c => !c.IsAttached && !spawns.Any(s => s.Item4 == c)).Select(c => (Map.ElapsedTime, Map.CurrentRoundIndex, Map.CurrentWaveIndex, c)));
            // done is checked before the kill step, so creeps that spawn in the final frame are
            // recorded and left alive.
            if (done())
            {
                return spawns;
            }
            // Copies the creeps picked by kill before killing them, because Game.Kill may change
            // CreepEntities while they are enumerated.
            creeps.Where(kill).ToList().ForEach(Game.Kill);
            Host.Run(1 / 60f);
        }
        throw new TimeoutException();
    }

    /// <summary>
    /// A Runabout has 8 health at most. Adding 5 at full health applies 0, and -3 leaves 5. After
    /// charging, its shields are 2. Speed is 3 and range 2.5: the multipliers 1.5 and 0.5 give 3 ×
    /// 1.5 × 0.5 = 2.25, which is 0.75 of the maximum, and range × 0.5 = 1.25. Removing both 0.5
    /// delegates leaves 4.5 and 2.5. Damage of -20 at 5 health applies only -5, sets health to 0
    /// and kills the creep.
    /// </summary>
    [Fact]
    public void Stats_CapFloorMultiplyApplyAndKillAtZero()
    {
        GameRun.Start();
        Launch();
        CEntity creep = Spawn("VehicleStandard", 0, 0, 30);
        CStatHealth health = creep.StatElement.GetStat<CStatHealth>();
        Assert.Equal(0f, health.AdjustValue(5));
        Assert.Equal(-3f, health.AdjustValue(-3));
        Assert.Equal(5f, health.Value);
        // A stat with no maximum takes the whole adjustment, unlike health, which is already at
        // its cap.
        Assert.Equal(5f, Stat(2).AdjustValue(5));
        CStatShields shields = creep.StatElement.GetStat<CStatShields>();
        Assert.Equal(0f, shields.Value);
        creep.ChargeShieldsToFull();
        Assert.Equal(2f, shields.Value);

        CStat speed = creep.StatElement.GetStat<CStatSpeed>();
        CStat.OnStatCalculateMultiplierDelegate faster = (Type t, ref float m) => m *= 1.5f;
        CStat.OnStatCalculateMultiplierDelegate slower = (Type t, ref float m) => m *= 0.5f;
        creep.StatElement.AddCalculateDelegate(typeof(CStatSpeedProto), faster);
        creep.StatElement.AddCalculateDelegate(typeof(CStatSpeedProto), slower);
        creep.StatElement.AddCalculateDelegate(typeof(CStatRangeProto), slower);
        Assert.Equal(2.25f, speed.Value);
        Assert.Equal(0.75f, speed.GetFraction());
        Assert.Equal(1.25f, creep.GetRange());
        creep.StatElement.RemoveCalculateDelegate(typeof(CStatRangeProto), slower);
        creep.StatElement.RemoveCalculateDelegate(typeof(CStatSpeedProto), slower);
        Assert.Equal(4.5f, speed.Value);
        Assert.Equal(2.5f, creep.GetRange());
        // An aura on the creep itself multiplies speed by 1.3 for one second: 4.5 × 1.3 = 5.85.
        // After 1.1 seconds it has ended and speed is 4.5 again.
        CAbilityAdjustStatProto aura = new CAbilityAdjustStatProto { Name = "Aura", Duration = 1, SafeMultiplyAdjust = true, TargetFinders = { new CTargetFinderOwnerProto() },
            StatsToAdjust = new List<CStatProto> { new CStatSpeedProto { BaseValue = 1.3f, Operator = eStatApplyOperator.Multiply } } };
        Assert.True(aura.Create(creep.AbilityElement).Activate());
        Assert.Equal(5.85, speed.Value, 3);
        Host.Run(1.1f);
        Assert.Equal(4.5f, speed.Value);

        // 10 plus 2 gives 12, and multiplying by 1.5 gives 18.
        Assert.Equal(18f, Stat(10).ApplyOtherStat(Stat(2)).ApplyOtherStat(Stat(1.5f, eStatApplyOperator.Multiply)).Value);
        CStat boosted = Stat(10);
        // With a 1.5 multiplier delegate, 10 + 2 = 12 × 1.5 also gives 18, so the delegate scales
        // the value after the other stat is added.
        boosted.StatCalculateMultiplierHandler += faster;
        Assert.Equal(18f, boosted.ApplyOtherStat(Stat(2)).Value);
        CStat upgraded = Stat(10);
        // Reset goes back to the proto's base value of 10, not to the 20 set here.
        upgraded.SetBaseValue(20);
        upgraded.Reset();
        Assert.Equal(10f, upgraded.BaseValue);
        Assert.False(creep.Dead);
        Assert.Equal(-5f, health.AdjustValue(-20));
        Assert.Equal(0f, health.Value);
        Assert.True(creep.Dead);
    }

    /// <summary>
    /// A Runabout with full shields of 2 is shot with Bullet Tower power 2. The first shot only
    /// takes one shield point and leaves health at 8. After two more shots the shields are gone and
    /// the last shot took 2 from health, leaving 6. The Armored and Soaker creeps take less from
    /// the same shots. A combat that combines extra power 3 and armour piercing 1 takes armoured
    /// health from 8 to 3. With NoDamage set, no health is lost.
    /// </summary>
    [Fact]
    public void Combat_ShieldsArmourDamageReductionAndSnapshot()
    {
        GameRun.Start();
        Launch();
        CEntity bullet = Spawn("BulletTower", 0, 0, 0), missile = Spawn("MissileTower", 5, 0, 0);
        CEntity shielded = Spawn("VehicleStandard", 0, 0, 30), armored = Spawn("VehicleArmored", 0, 0, 32), soaker = Spawn("VehicleSoaker", 0, 0, 34);
        shielded.ChargeShieldsToFull();
        float healthDamage = -1, shieldDamage = -1;
        shielded.EntityDamagedHandler += (c, h, s) => { healthDamage = h; shieldDamage = s; };
        // The CCombat object is created once and applied again later. The asserts at 762 and 766
        // show that a power change on the tower and combined extra stats both reach shots from
        // this same object.
        CCombat shot = new CCombat(bullet);
        shot.Apply(shielded);
        Assert.Equal((8f, 1f, 0f, 1f), (Hp(shielded), shielded.StatElement.GetStatValue<CStatShields>(), healthDamage, shieldDamage));
        shot.Apply(shielded);
        shot.Apply(shielded);
        Assert.Equal((6f, 0f, 2f, 0f), (Hp(shielded), shielded.StatElement.GetStatValue<CStatShields>(), healthDamage, shieldDamage));

        shot.Apply(armored);
        Assert.Equal(11f, Hp(armored));
        new CCombat(missile).Apply(armored);
        Assert.Equal(8f, Hp(armored));
        new CCombat(missile).Apply(soaker);
        Assert.Equal(15.2, Hp(soaker), 3);

        bullet.StatElement.GetStat<CStatPower>().SetValue(20);
        shot.Apply(soaker);
        Assert.Equal(13.8, Hp(soaker), 3);

        CStatElementProto ability = new CStatElementProto { Stats = { new CStatPowerProto { BaseValue = 3 }, new CStatArmorPiercingProto { BaseValue = 1 } } };
        shot.CombineStats((CStatElement)ability.Create(null));
        shot.Apply(armored);
        Assert.Equal(3f, Hp(armored));

        // Seven missile hits, half a second apart, take the boss's shields to 0 and leave its
        // health at 36.
        CEntity bulwark = Spawn("VehicleBoss3", 0, 0, 36);
        for (int i = 0; i < 7; i++)
        {
            new CCombat(missile).Apply(bulwark);
            Host.Run(0.5f);
        }
        Assert.Equal((0f, 36f), (bulwark.StatElement.GetStatValue<CStatShields>(), Hp(bulwark)));

        GameSettings.Instance.Set(eGameSetting.NoDamage, true);
        shot.Apply(armored);
        Assert.Equal(3f, Hp(armored));

        // A shot at 10 m/s meets a target 10 m ahead crossing at 5 m/s 30 degrees off the line to it.
        Vector3 aim = Vector3.forward;
        // Shot speed 10 and target speed 5 to the right: for both to reach the same point, the
        // shot's sideways speed 10 × aim.x must equal 5, so aim.x = 0.5, which is sin 30°.
        Assert.True(CUtility.CalculateInterceptDirection(Vector3.zero, 10, new Vector3(0, 0, 10), Vector3.right, 5, ref aim));
        Assert.Equal(0.5, aim.x, 3);
    }

    // A bullet tower at z 20 (range 10); enemies at z 25, 28, 11 and 50 on the road and an aerial at z 24, 6 up.
    static (CEntity tower, CEntity near, CEntity mid, CEntity back, CEntity far, CEntity air) Field()
    {
        // From the tower at z 20, the distances are 5 to near, about 7.2 to air (sqrt of 4² + 6²),
        // 8 to mid, 9 to back and 30 to far. So with range 10 everything but far is in reach.
        GameRun.Start();
        Launch();
        return (Spawn("BulletTower", 0, 0, 20), Drive("VehicleStandard", 0, 0, 25), Drive("VehicleStandard", 0, 0, 28),
            Drive("VehicleStandard", 0, 0, 11), Drive("VehicleStandard", 0, 0, 50), Drive("VehicleAerialStandard", 0, 6, 24));
    }

    /// <summary>
    /// The tower's own fire finder returns only near, the closest ground enemy. An enemy-only
    /// finder returns the four in range sorted by distance: 5, 7.2, 8, 9. A RangeMultiplier of 0.6
    /// cuts range to 6 and keeps only near. A RangeMultiplier of 0 puts no range limit on the
    /// search, so far is found too. An ally search finds the player but not the requesting tower or
    /// any creep. Once near is flagged Untargetable, it drops out.
    /// </summary>
    [Fact]
    public void TargetFinders_FilterByConditionMoveTypeAndRange()
    {
        var (tower, near, mid, back, far, air) = Field();
        CAbility fire = tower.AbilityElement.Abilities[0];
        Assert.Equal(new[] { near }, Find(fire.GetProto().TargetFinders[0], fire));
        Assert.Equal(new[] { near, air, mid, back }, Find(new CTargetFinderProto { Conditions = { Team(eConditionCompareType.NotEqual) } }, tower));
        Assert.Equal(new[] { near }, Find(new CTargetFinderProto { RangeMultiplier = 0.6f, Conditions = { Team(eConditionCompareType.NotEqual) } }, tower));
        Assert.Equal(new[] { air }, Find(new CTargetFinderProto { ValidTargetMoveTypes = { eEntityMoveType.Air } }, tower));
        Assert.Contains(far, Find(new CTargetFinderProto { RangeMultiplier = 0 }, tower));

        List<ISimTargetable> allies = Find(new CTargetFinderProto { RangeMultiplier = 0, Conditions = { Team(eConditionCompareType.Equal) } }, tower);
        Assert.Contains(P, allies);
        Assert.DoesNotContain(tower, allies);
        Assert.DoesNotContain(near, allies);
        near.SetFlag(eEntityFlag.Untargetable, true);
        Assert.Equal(new[] { air, mid, back }, Find(new CTargetFinderProto { Conditions = { Team(eConditionCompareType.NotEqual) } }, tower));
    }

    [Fact]
    public void TargetFinders_SortTrimAndPickOwnerOrCurrent()
    {
        // Farthest reverses the distance order. MaxCount keeps the first entries after sorting: 2
        // gives back and mid when sorting farthest first, and near and air under the default
        // order.
        var (tower, near, mid, back, far, air) = Field();
        CConditionProto enemy = Team(eConditionCompareType.NotEqual);
        Assert.Equal(new[] { back, mid, air, near }, Find(new CTargetFinderProto { SortMode = eTargetSortMode.Farthest, Conditions = { enemy } }, tower));
        Assert.Equal(new[] { back, mid }, Find(new CTargetFinderProto { SortMode = eTargetSortMode.Farthest, MaxCount = 2, Conditions = { enemy } }, tower));
        Assert.Equal(new[] { near, air }, Find(new CTargetFinderProto { MaxCount = 2, Conditions = { enemy } }, tower));
        Host.Run(1 / 60f);
        // After one frame, the game's creep order is by ascending z: back at 11, air at 24, near
        // at 25, mid at 28 and far at 50. Creeps drive toward lower z.
        Assert.Equal(new[] { back, air, near, mid, far }, Game.SortedCreepTargets);

        CAbility fire = tower.AbilityElement.Abilities[0];
        // The owner finder on an ability gives the entity that owns it, here the tower.
        Assert.Equal(new[] { tower }, Find(new CTargetFinderOwnerProto(), fire));
        CEntity drone = Game.Entities.First(e => e.GetProto().Name == "DroneHacker");
        drone.Controller.SetTarget(mid);
        // The current-target finder returns the controller's target only if it meets the
        // conditions, so requiring an ally returns nothing.
        Assert.Equal(new[] { mid }, Find(new CTargetFinderCurrentProto { RangeMultiplier = 0, Conditions = { enemy } }, drone));
        Assert.Empty(Find(new CTargetFinderCurrentProto { RangeMultiplier = 0, Conditions = { Team(eConditionCompareType.Equal) } }, drone));
    }

    /// <summary>
    /// Cast 0.5 seconds, then execute 1 second. Cooldown runs from the start of executing, so about
    /// 3 - 1.05 = 1.95 seconds remain once the ability is idle. Cancel clears the cooldown. The
    /// cancelled run does not count toward MaxIterations 2: the ability is removed from the element
    /// only after the third activation completes, which takes 0.5 + 1 seconds.
    /// </summary>
    [Fact]
    public void Ability_CastsExecutesCoolsDownAndEndsAfterMaxIterations()
    {
        GameRun.Start();
        Launch();
        CAbility ability = new CAbilityProto { Name = "Test", CastTime = 0.5f, Duration = 1, Cooldown = 3, MaxIterations = 2 }.Create(P.AbilityElement);
        Assert.True(ability.Activate());
        Assert.Equal(eAbilityState.Casting, ability.State);
        Assert.False(ability.Activate());
        Host.Run(0.55f);
        Assert.Equal(eAbilityState.Executing, ability.State);
        Host.Run(1);
        Assert.Equal(eAbilityState.Idle, ability.State);
        Assert.InRange(ability.CooldownRemaining, 1.85f, 2.05f);
        Assert.False(ability.Activate());
        Host.Run(2.1f);
        Assert.True(ability.Activate());
        ability.Cancel();
        Assert.Equal(eAbilityState.Idle, ability.State);
        Assert.True(ability.CooldownRemaining <= 0);
        Assert.Contains(ability, P.AbilityElement.Abilities);
        Assert.True(ability.Activate());
        Host.Run(1.6f);
        Assert.DoesNotContain(ability, P.AbilityElement.Abilities);

        // With CooldownRate 2, a 2-second cooldown has about 1 second left after 0.5 seconds,
        // since 2 - 0.5 × 2 = 1.
        CEntity tower = Spawn("BulletTower", 50, 0, 50);
        CAbility rated = new CAbilityProto { Name = "Rated", Duration = 0.1f, Cooldown = 2 }.Create(tower.AbilityElement);
        tower.StatElement.GetStat<CStatCooldownRate>().SetValue(2);
        Assert.True(rated.Activate());
        Host.Run(0.5f);
        Assert.InRange(rated.CooldownRemaining, 0.95f, 1.05f);
    }

    /// <summary>
    /// Activating the higher-priority exclusive ability stops the running lower one. An ability
    /// that is not exclusive keeps running. While High runs, Low cannot start, and it can start
    /// again once High is cancelled.
    /// </summary>
    [Fact]
    public void Ability_ExclusivePriorityCancelAndStun()
    {
        GameRun.Start();
        Launch();
        CAbility low = new CAbilityProto { Name = "Low", Exclusive = true }.Create(P.AbilityElement);
        CAbility high = new CAbilityProto { Name = "High", Exclusive = true, Priority = 1 }.Create(P.AbilityElement);
        CAbility free = new CAbilityProto { Name = "Free" }.Create(P.AbilityElement);
        Assert.True(low.Activate());
        Assert.True(free.Activate());
        Assert.True(high.Activate());
        Assert.Equal((eAbilityState.Idle, eAbilityState.Executing, eAbilityState.Executing), (low.State, high.State, free.State));
        Assert.False(low.Activate());
        Host.Run(1);
        Assert.Equal(eAbilityState.Executing, high.State);
        high.Cancel();
        Assert.Equal(eAbilityState.Idle, high.State);
        Assert.True(low.Activate());
        P.AbilityElement.CancelAllAbilities();
        Assert.False(P.AbilityElement.IsAnyAbilityInState(eAbilityState.Executing));

        // The stun handler reports the player as always stunned from here on, so no ability on the
        // player can activate.
        P.EntityStunStatusHandler += (ref bool stunned) => stunned = true;
        Assert.False(free.Activate());
        CAbility aimed = new CAbilityProto { Name = "Aimed", RequiresTarget = true, TargetFinders = { new CTargetFinderProto { Conditions = { Team(eConditionCompareType.NotEqual) } } } }
            .Create(Spawn("BulletTower", 50, 0, 50).AbilityElement);
        // RequiresTarget fails until an enemy Runabout stands 5 m from the tower and one frame has
        // passed for the finder to see it.
        Assert.False(aimed.Activate());
        Spawn("VehicleStandard", 50, 0, 55);
        Host.Run(1 / 60f);
        Assert.True(aimed.Activate());
    }

    /// <summary>
    /// Cancelling the hacking drone's ability clears the creep's Immortal, Untargetable and
    /// TargetedForHacking flags and returns the drone, leaving 2. A creep made Untargetable after
    /// the hack order is never hacked and keeps its flag. A follow whose target is killed reports
    /// one failed reach.
    /// </summary>
    [Fact]
    public void Hack_CancelGivesFlagsBack_TargetTurnedUnhackableIsSkipped_LostTargetReportedOnce()
    {
        GameRun.Start();
        Launch();
        CEntity creep = Drive("VehicleStandard", 0, 0, 30);
        P.HackUnit((CUnit)creep);
        Assert.True(RunUntil(() => creep.IsFlagSet(eEntityFlag.Immortal), 10));
        Game.Entities.First(e => e.AbilityElement.IsRunningAbilityOfType<CAbilityHackCreep>()).AbilityElement.CancelAllAbilities();
        Assert.Equal((false, false, false), (creep.IsFlagSet(eEntityFlag.Immortal), creep.IsFlagSet(eEntityFlag.Untargetable), creep.IsFlagSet(eEntityFlag.TargetedForHacking)));
        Assert.Equal(2, P.NumDronesRemaining);

        CEntity cloaked = Drive("VehicleStandard", 0, 0, 34);
        P.HackUnit((CUnit)cloaked);
        cloaked.SetFlag(eEntityFlag.Untargetable, true);
        Host.Run(8);
        Assert.False(cloaked.AbilityElement.IsRunningAbilityOfType<CAbilityHackedDebuff>());
        Assert.True(cloaked.IsFlagSet(eEntityFlag.Untargetable));

        int lost = 0;
        // Picks a drone with no running hack, so the follow order below does not replace a hack in
        // progress.
        CEntity drone = Game.Entities.First(e => e.GetProto().Name == "DroneHacker" && !e.AbilityElement.IsRunningAbilityOfType<CAbilityHackCreep>());
        drone.Controller.FollowEntity(creep, Vector3.up, reached => lost += reached ? 0 : 1);
        Game.Kill(creep);
        Host.Run(0.5f);
        Assert.Equal(1, lost);
    }

    /// <summary>
    /// Wave 0 spawns every 1.5 seconds from time 0. Wave 1 starts at 10.5 with a 1.2-second
    /// interval. Wave 3's four creeps spawn within 0.1 seconds of each other. The boss wave's setup
    /// comes 6 seconds after the last wave 3 spawn, and its first spawn follows 3 seconds later,
    /// with the boss playlist playing.
    /// </summary>
    [Fact]
    public void Waves_SpawnByIntervalWaveIntervalAndBossWarning()
    {
        GameRun.Start();
        Launch();
        // Edits the loaded proto in place: wave 4 gets a spawn delay of 10, and wave 2's first
        // item is given a proto type that spawns no creep. The output check then shows that this
        // causes no exception, and wave 2 records no spawns.
        Map.Proto.Waves[4].SpawnDelay = 10;
        ((CRDSEntity)Map.Proto.Waves[2].Items[0]).ProtoType = "CEntityProto";
        Press("StartMap");
        float bossSetup = -1;
        List<(float t, int round, int wave, CEntity e)> spawns = null;
        // Every creep from wave 2 onward is killed as it appears, so surviving creeps do not reach
        // the goal and end the map before the boss arrives.
        string output = Output(() => spawns = Spawns(() =>
        {
            if (bossSetup < 0 && Map.CurrentWaveIndex == 4)
            {
                bossSetup = Map.ElapsedTime;
            }
            return Game.CreepEntities.Any(c => c.IsFlagSet(eEntityFlag.Boss));
        }, c => Map.CurrentWaveIndex >= 2));
        Assert.DoesNotContain("Exception", output);
        Assert.DoesNotContain(spawns, s => s.wave == 2);
        float[] T(int wave) => spawns.Where(s => s.wave == wave).Select(s => s.t).ToArray();
        // Times are rounded to one decimal place, because frame steps of 1/60 seconds only
        // approach 1.5, 3 and 4.5.
        Assert.Equal(new[] { 0f, 1.5f, 3f, 4.5f }, T(0).Select(t => (float)Math.Round(t * 10) / 10));
        Assert.Equal(10.5, T(1)[0], 1);
        Assert.Equal(1.2, T(1)[1] - T(1)[0], 1);
        Assert.Equal(4, T(3).Length);
        Assert.True(T(3).Last() - T(3)[0] < 0.1f);
        Assert.Equal(T(3).Last() + 6, bossSetup, 1);
        Assert.Equal(bossSetup + 3, T(4)[0], 1);
        Assert.Equal("boss", PlaylistController.Instances[0].CurrentPlaylist.playlistName);
    }

    [Fact]
    public void Waves_EndlessWrapsToRoundWhenLastWaveIsDead()
    {
        // A Bronze medal on Map01 makes the endless run available. The round cannot advance while
        // the boss is still alive, even with the other creeps dead for 8 seconds. Killing it
        // starts round 1 with its first spawn 3 + 5 seconds later. The wave counter runs across
        // rounds: round 1, wave 4 is wave 10 of 10. The drones are back to 2.
        GameRun.Start(null, p => p.GetMapProgress("Map01").Medal = eMedal.Bronze);
        Launch("Map01", true);
        Press("StartMap");
        // Leaves one drone before the round ends, so the later count of 2 shows the drones are
        // refilled at the new round.
        P.NumDronesRemaining = 1;
        Spawns(() => Map.CurrentWaveIndex == 4 && Map.NumWaveEnemiesLeftToSpawn() == 0, c => !c.IsFlagSet(eEntityFlag.Boss));
        CEntity boss = Game.CreepEntities.Single(c => c.GetProto().Name == "VehicleBoss1");
        foreach (CEntity c in Game.CreepEntities.Where(c => c != boss).ToList())
        {
            Game.Kill(c);
        }
        Host.Run(8);
        Assert.Equal((0, 4, eMapState.Running), (Map.CurrentRoundIndex, Map.CurrentWaveIndex, Map.State));
        Game.Kill(boss);
        float killed = Map.ElapsedTime;
        var round = Spawns(() => Game.CreepEntities.Any(c => c.GetProto().Name == "VehicleBoss1"), c => true);
        Assert.Equal(killed + 3 + 5, round.First(s => s.round == 1).t, 0);
        Assert.Equal(eMapState.Running, Map.State);
        Assert.Equal((1, 4, 10, 10), (Map.CurrentRoundIndex, Map.CurrentWaveIndex, Map.GetCurrentWave(), Map.NumTotalWaves()));
        Assert.Equal(2, P.NumDronesRemaining);
    }

    /// <summary>
    /// A second HUD controller does not replace the first as Instance. Activating a help cycler
    /// does not change which help object shows after one frame. A world button with no selectable
    /// still gives its label a face red of 191. A transform shaken for 1 second stays within 0.3 of
    /// its start. An out-and-in fade of 1 second is nearly opaque at 0.5 seconds and clear by 1.1
    /// seconds.
    /// </summary>
    [Fact]
    public void Interface_OneHud_HelpCyclesByDuration_ButtonWithoutSelectable_ShakeAndFadeAroundStart()
    {
        GameRun.Start();
        Launch();
        UIHUDController hud = UIHUDController.Instance;
        new GameObject("Second HUD").AddComponent<UIHUDController>();
        Assert.Same(hud, UIHUDController.Instance);

        GameObject help = new GameObject("Help");
        // The objects are built inactive and activated only after their fields are set, so their
        // enable-time code sees the filled fields.
        help.SetActive(false);
        UIInputHelpCycler cycler = help.AddComponent<UIInputHelpCycler>();
        cycler.ShowOnlyGamepadIfAvailable = false;
        cycler.HelpInfos = new[] { new CInputHelpInfo { HelpObject = new GameObject("Help 1") }, new CInputHelpInfo { HelpObject = new GameObject("Help 2") } };
        help.SetActive(true);
        bool first = cycler.HelpInfos[0].HelpObject.activeSelf;
        Host.Run(1 / 60f);
        Assert.Equal(first, cycler.HelpInfos[0].HelpObject.activeSelf);

        GameObject plain = new GameObject("Plain button");
        plain.SetActive(false);
        UIWorldButton button = plain.AddComponent<UIWorldButton>();
        button.FaceRenderers = new Renderer[0];
        button.ActiveMapStates = new eMapState[0];
        button.MainTextLabel = new GameObject("Label").AddComponent<TMPro.TextMeshPro>();
        plain.SetActive(true);
        // faceColor is a Color32, so its red is a byte from 0 to 255.
        Assert.Equal(191, button.MainTextLabel.faceColor.r);

        Transform globe = new GameObject("Globe").transform;
        globe.localPosition = new Vector3(5, 5, 0);
        GameHook.Instance.StartCoroutine(CUtility.ShakeTransform(globe, 1, 0.2f));
        Host.Run(0.5f);
        Assert.True(Vector3.Distance(globe.localPosition, new Vector3(5, 5, 0)) < 0.3f);

        Material fade = CameraManager.Instance.FadeRenderers[0].material;
        CameraManager.Fade(eCameraType.Primary, eCameraFadeMode.OutIn, 1);
        Host.Run(0.5f);
        Assert.True(fade.GetColor("_echoRGBA").a > 0.9f);
        Host.Run(0.6f);
        Assert.Equal(0f, fade.GetColor("_echoRGBA").a);
    }

    /// <summary>
    /// A Missile Tower costs 150 of the 250 credits, so a second one is refused, and an occupied
    /// socket refuses any tower. While running, the tower sells for 75, half its cost. With 200
    /// more credits, the two upgrades leave 90. Once upgrades run out, the cost reads 9999 and
    /// upgrading fails. Spending 91 out of 90 fails both ways and changes nothing. When the map is
    /// lost, the sell value is 0.
    /// </summary>
    [Fact]
    public void Costs_AffordSpendUpgradeAndSellValueByMapState()
    {
        GameRun.Start();
        Launch();
        CEntityProto missile = CGame.GameDB.GetProto<CEntityProto>("MissileTower");
        Assert.True(Game.TryPlaceTower(Socket(1), missile));
        Assert.False(Game.TryPlaceTower(Socket(2), missile));
        Assert.False(Game.TryPlaceTower(Socket(1), CGame.GameDB.GetProto<CEntityProto>("BulletTower")));
        Assert.Null(Socket(2).Tower);
        Assert.Equal(100, Credits);
        CUnit tower = (CUnit)Socket(1).Tower;
        Map.SetState(eMapState.Running);
        Assert.Equal(75u, tower.GetSellCostAmount());

        P.AddCurrencyAmount(new CCurrency(eCurrencyType.Credits, 200));
        Assert.True(tower.Upgrade());
        Assert.True(tower.Upgrade());
        Assert.Equal(90, Credits);
        Assert.False(tower.HasUpgradesRemaining());
        Assert.Equal(9999u, tower.GetUpgradeCostAmount());
        Assert.False(tower.Upgrade());
        Assert.False(P.GetCurrency(eCurrencyType.Credits).Adjust(-91));
        Assert.False(P.SpendCurrencyAmount(new CCurrency(eCurrencyType.Credits, 91)));
        Assert.Equal(90, Credits);
        Map.SetState(eMapState.Lost);
        Assert.Equal(0u, tower.GetSellCostAmount());
    }

    /// <summary>
    /// The left lane drives at x = 1 and the right lane at x = -1. From z 40, about 11.5 m are
    /// covered in 4 seconds. A creep that always reports stunned stays at z 36. A thrown ground
    /// creep rises more than 1 m and lands back at the same height. A goal moved to z 26 stops the
    /// creep there alive. An aerial creep is not put into falling by a throw.
    /// </summary>
    [Fact]
    public void Creeps_KeepLaneStopWhenStunnedLandAfterThrowButFlyersDoNotFall()
    {
        GameRun.Start();
        Launch();
        CEntity left = Drive("VehicleStandard", 0, 0, 40, eRoadLane.Left), right = Drive("VehicleStandard", 0, 0, 38);
        CEntity stunned = Drive("VehicleStandard", 0, 0, 36);
        stunned.EntityStunStatusHandler += (ref bool s) => s = true;
        Host.Run(4);
        Assert.Equal(1, left.GetPosition().x, 1);
        Assert.Equal(-1, right.GetPosition().x, 1);
        Assert.InRange(left.GetPosition().z, 27.5f, 29.5f);
        Assert.Equal(36f, stunned.GetPosition().z);
        Assert.Equal(29u, ((CCreepController)left.Controller).WaypointsToGoal() - 10);

        float ground = right.GetPosition().y;
        right.Throw(Vector3.up * 6, false);
        Assert.True(right.Controller.Falling);
        Host.Run(0.5f);
        Assert.True(right.GetPosition().y > ground + 1);
        Assert.True(RunUntil(() => !right.Controller.Falling, 3));
        Assert.Equal(ground, right.GetPosition().y, 1);
        ((CCreepController)left.Controller).OverrideGoalPosition(new Vector3(1, 0, 26));
        Host.Run(2);
        Assert.Equal(26, left.GetPosition().z, 0);
        Assert.False(left.Dead);

        CEntity flyer = Drive("VehicleAerialStandard", 3, 6, -8);
        flyer.Throw(Vector3.up * 6, false);
        Assert.False(flyer.Controller.Falling);
    }

    /// <summary>
    /// A new profile has only Map01 unlocked and has seen the Bullet Tower. An unknown map name has
    /// no progress. A lower second argument to GrantMedal gives a better medal: 6 gives Bronze, 5
    /// Silver and 3 Gold, while 0 leaves the medal as it was. Unlocking Map02 also marks the
    /// Railgun Tower as seen. After a restart, the starting credits add medal bonuses of 50 and 10
    /// to the base 250.
    /// </summary>
    [Fact]
    public void Progression_MedalsUnlocksAndMedalBonus()
    {
        GameRun.Start();
        Launch();
        CProgressionElement progress = P.ProgressionElement;
        Assert.True(progress.IsMapUnlocked("Map01"));
        Assert.False(progress.IsMapUnlocked("Map02"));
        Assert.Equal("Map01", progress.GetHighestUnlockedMapName());
        Assert.True(progress.HasSeenTowerProto("BulletTower"));
        Assert.False(progress.HasSeenTowerProto("RailgunTower"));
        Assert.Null(progress.GetMapProgress("Map99"));

        progress.GrantMedal("Map02", 6);
        Assert.Equal(eMedal.Bronze, progress.GetMapProgress("Map02").Medal);
        progress.GrantMedal("Map02", 5);
        Assert.Equal(eMedal.Silver, progress.GetMapProgress("Map02").Medal);
        Assert.True(progress.WonTheGame());
        progress.GrantMedal("Map02", 0);
        progress.GetMapProgress("Map02").SawMedalHubVisuals = true;
        // The upgrade to Gold keeps SawMedalHubVisuals true, as it was set just before.
        progress.GrantMedal("Map02", 3);
        Assert.Equal(eMedal.Gold, progress.GetMapProgress("Map02").Medal);
        Assert.True(progress.GetMapProgress("Map02").SawMedalHubVisuals);

        progress.UnlockMap("Map02");
        Assert.Equal("Map02", progress.GetHighestUnlockedMapName());
        Assert.True(progress.HasSeenTowerProto("RailgunTower"));
        progress.GrantMedal("Map01", 10);
        // The credit bonus is read when the map restarts, so the test requests a restart and runs
        // a tenth of a second.
        Game.RestartRequested = true;
        Host.Run(0.1f);
        Assert.Equal(250 + 50 + 10, Credits);
    }

    [Fact]
    public void Progression_SaveAndLoadByVersion()
    {
        string profile = NewProfile();
        string file = Path.Combine(profile, "Profile.sav");
        // Writes a profile with the ES2 writer: the version first, then each value written by its
        // type, strings and bools as themselves and all other values as int.
        void Write(int version, params object[] values)
        {
            ES2Writer writer = ES2Writer.Create(file);
            writer.Write(version);
            foreach (object v in values)
            {
                if (v is string s) writer.Write(s); else if (v is bool b) writer.Write(b); else writer.Write((int)v);
            }
            writer.Save(false);
        }
        Directory.CreateDirectory(profile);
        // A version 1 file is not loaded, so Map02 stays locked, and the start saves the profile
        // again with version 4 in front.
        Write(1, 1, "Map02", true, (int)eMedal.Gold, 5, true, true, true);
        GameRun.Start(profile);
        Assert.False(P.ProgressionElement.IsMapUnlocked("Map02"));
        using (ES2Reader reader = ES2Reader.Create(file))
        {
            Assert.Equal(4, reader.Read<int>());
        }

        // Version 2 layout: the map count, then per map its name, unlocked, medal, endless score,
        // saw-medal and saw-unlock flags, then one closing bool that is read as SawGameWinPanel.
        // The count of 3 covers "Gone", Map01 and Map02.
        Write(2, 3, "Gone", true, (int)eMedal.Gold, 9, true, true,
            "Map01", false, (int)eMedal.Silver, 7, true, false,
            "Map02", true, (int)eMedal.Bronze, 12, false, true, true);
        GameRun.Start(profile);
        CProgressionElement progress = P.ProgressionElement;
        // Map01 is unlocked even though false was stored for it. "Gone", which has no map proto,
        // gets no progress entry.
        Assert.True(progress.IsMapUnlocked("Map01"));
        CMapProgress map01 = progress.GetMapProgress("Map01"), map02 = progress.GetMapProgress("Map02");
        Assert.Equal((eMedal.Silver, 7, true, false), (map01.Medal, map01.HighestEndlessScore, map01.SawMedalHubVisuals, map01.SawUnlockMapHubVisuals));
        Assert.Equal((true, eMedal.Bronze, 12, false, true), (map02.Unlocked, map02.Medal, map02.HighestEndlessScore, map02.SawMedalHubVisuals, map02.SawUnlockMapHubVisuals));
        Assert.True(progress.SawGameWinPanel);
        Assert.Null(progress.GetMapProgress("Gone"));
    }

    [Fact]
    public void GameDB_BadAppFileFailsInit_MalformedProtoIsSkipped()
    {
        GameRun.Start();
        // Player.DataPath is global, so the old value is kept and put back in finally, keeping
        // later tests from reading the broken archives.
        string app = Player.DataPath;
        string dir = NewProfile();
        Directory.CreateDirectory(dir);
        try
        {
            Player.DataPath = Path.Combine(dir, "bad.apk");
            // A file that is not a zip makes Init return false and leaves the database with no map
            // protos.
            File.WriteAllText(Player.DataPath, "not a zip");
            CGameDB empty = new CGameDB(Player.DataPath);
            Assert.False(empty.Init());
            Assert.Empty(empty.MapProtos);
            Assert.Null(empty.GetProto<CMapProto>("Map01"));

            Player.DataPath = Path.Combine(dir, "broken.apk");
            using (ZipArchive zip = ZipFile.Open(Player.DataPath, ZipArchiveMode.Create))
            {
                using (StreamWriter w = new StreamWriter(zip.CreateEntry("assets/Proto/Maps/Map01.xml").Open()))
                {
                    // Map01's XML is cut off after <Waves>, so its proto fails to parse and is
                    // left out. The well-formed Map02 still loads, and Init reports success.
                    w.Write("\uFEFF<Map><Name>Map01</Name><Waves>");
                }
                using (StreamWriter w = new StreamWriter(zip.CreateEntry("assets/Proto/Maps/Map02.xml").Open()))
                {
                    w.Write("\uFEFF<Map><Name>Map02</Name></Map>");
                }
            }
            CGameDB broken = new CGameDB(Player.DataPath);
            Assert.True(broken.Init());
            Assert.Equal(new[] { "Map02" }, broken.MapProtos.Keys);
        }
        finally
        {
            Player.DataPath = app;
        }
    }
}
