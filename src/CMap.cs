/*
 * Runs one map session: it finds the scene's spawners and goals, spawns waves on a timer, moves
 * optional hazards, and moves between running, won and lost states. OnUpdate, while Running, adds
 * to elapsed time and calls UpdateWaveIndex. That queues each wave's rolled entities and releases
 * them one spawn at a time; OnUpdate then steps the hazard and tests the proto's loss and win
 * conditions. All spawned creeps go into one list, which the enemy counters, the endless round
 * gate and hazard targeting all read. The spawner and goal lists stay empty until Cleanup (run by
 * Reset) fills them and sets the timers that spawning depends on.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UniExtensions;
using UnityEngine;
using Random = UnityEngine.Random;

public class CMap : IConditionQuery
{
    public delegate void OnMapChangeStateDelegate(CMap map, eMapState previousState);

    public delegate void OnEndlessRoundCompletedDelegate(CMap map);

    public delegate void OnNextWaveProtoChangedDelegate(string nextWaveProto);

    public delegate void OnWaveStartedDelegate();

    /// <summary>
    /// Both instance handlers start as empty delegates, so they can be invoked without a null
    /// check.
    /// </summary>
    public OnMapChangeStateDelegate MapChangeStateHandler = delegate(CMap map, eMapState previousState) {};

    public OnEndlessRoundCompletedDelegate EndlessRoundCompletedHandler = delegate(CMap map) { };

    /// <summary>
    /// Filled by Cleanup from the scene; GetCreepSpawner and GetCreepGoal scan these in order and
    /// return the first match.
    /// </summary>
    private List<CreepSpawner> mCachedSpawners = new List<CreepSpawner>();
    private List<CreepGoal> mCachedGoals = new List<CreepGoal>();

    /// <summary>
    /// Earliest time the next wave may be set up once the current queue is empty; set to now plus
    /// WaveInterval when a wave's last entity spawns.
    /// </summary>
    private float mNextWaveTime;
    /// <summary>
    /// Time of the next single spawn; Cleanup sets it to Infinity, so nothing spawns until
    /// SetupWave schedules it.
    /// </summary>
    private float mNextSpawnTime;
    /// <summary>
    /// -1 means no wave has started yet; UpdateWaveIndex calls SetupWave(0) while it holds this
    /// value.
    /// </summary>
    private int mCurrentWaveIndex = -1;

    /// <summary>
    /// Set only when a non-endless map runs past its last wave; UpdateWaveIndex then does nothing
    /// until Cleanup clears it.
    /// </summary>
    private bool mDoneSpawning;
    private eRoadLane mCurrentLane = eRoadLane.Right;

    /// <summary>
    /// Every spawned creep, or the parent's attached children in its place, kept until Cleanup;
    /// dead entries stay, which is how NumEnemiesDefeated counts kills.
    /// </summary>
    private List<CEntity> mSpawnedEntities = new List<CEntity>();
    /// <summary>
    /// Queue of the current wave's rolled entries; SpawnNextWaveEntity takes from the front.
    /// </summary>
    private List<CRDSEntity> mRDSEntitiesToSpawn = new List<CRDSEntity>();
    /// <summary>
    /// One offset per queued VehicleAerialStandard entry, used up in the same order those entries
    /// spawn.
    /// </summary>
    private List<Vector3> mFormationOffsets = new List<Vector3>();

    private eMapMode mMapMode;
    private int mCurrentRoundIndex;
    private float mElapsedTime;

    /// <summary>
    /// Set when a boss wave or a new endless round fades the music out; the next spawn picks the
    /// playlist and restores volume, and while it is set the all-dead speed-up is skipped.
    /// </summary>
    private bool mPlayNewMusicOnSpawn;

    private List<CUnitProto> mTowerProtos = new List<CUnitProto>();

    /// <summary>
    /// Only the first entry is ever moved, toward the single shared destination, with a pause of
    /// HazardDelayAtTarget seconds after each arrival.
    /// </summary>
    private List<CEntity> mSpawnedHazards = new List<CEntity>();
    private Vector3 mNextHazardDestination;
    private float mNextHazardMoveTime;
    private bool mHazardArrived;

    public CMap(CMapProto proto, eMapMode mapMode)
    {
        Proto = proto;
        mMapMode = mapMode;
    }

    public CMapProto Proto { get; protected set; }

    public eMapState State { get; protected set; }

    public bool IsFinished
    {
        get { return State == eMapState.Won || State == eMapState.Lost; }
    }

    public List<CreepSpawner> Spawners
    {
        get { return mCachedSpawners; }
    }

    public List<CreepGoal> Goals
    {
        get { return mCachedGoals; }
    }

    public int CurrentWaveIndex
    {
        get { return mCurrentWaveIndex; }
    }

    public eRoadLane CurrentLane
    {
        get { return mCurrentLane; }
    }

    public eMapMode MapMode
    {
        get { return mMapMode; }
    }

    public bool Endless
    {
        get { return mMapMode == eMapMode.Endless; }
    }

    public int CurrentRoundIndex
    {
        get
        {
            return mCurrentRoundIndex;
        }
    }

    public float ElapsedTime
    {
        get
        {
            return mElapsedTime;
        }
    }

    public List<CUnitProto> TowerProtos
    {
        get { return mTowerProtos; }
    }

    /// <summary>
    /// Calls OnMapReset on the spawners and goals found by the previous Cleanup, before Cleanup
    /// finds them again. Tower protos are looked up by name, and any that is not a CUnitProto goes
    /// into the list as null. The ambient entity spawns only when init is true.
    /// </summary>
    public void Reset(bool init)
    {
        for (int i = 0; i < mCachedSpawners.Count; ++i)
        {
            mCachedSpawners[i].OnMapReset();
        }

        for (int j = 0; j < mCachedGoals.Count; ++j)
        {
            mCachedGoals[j].OnMapReset();
        }

        Cleanup();

        Proto.TowerProtos.ForEach(towerProto =>
        {
            mTowerProtos.Add(CGame.GameDB.GetProto<CEntityProto>(towerProto) as CUnitProto);
        });
        UIHUDController.Instance.PopulateUI(mTowerProtos, this, init);
        UIHUDController.Instance.SetVRPower(CGame.GameDB.GetProto<CAbilityProto>(Proto.MapVRPowerName));

        if (init)
        {
            SpawnAmbientEntities();
        }
    }

    /// <summary>
    /// Leaves the map in state None with wave index -1, an infinite next spawn time and a next wave
    /// time of 0, so the first Running update starts wave 0 at once. Wave 0's first proto and its
    /// visuals are announced here, because SetupWave shows visuals only for waves after 0.
    /// </summary>
    public void Cleanup()
    {
        mCachedSpawners.Clear();
        mCachedSpawners.AddRange(UnityEngine.Object.FindObjectsOfType<CreepSpawner>());

        mCachedGoals.Clear();
        mCachedGoals.AddRange(UnityEngine.Object.FindObjectsOfType<CreepGoal>());

        mDoneSpawning = false;
        mCurrentWaveIndex = -1;
        mCurrentRoundIndex = 0;
        mNextSpawnTime = Mathf.Infinity;
        mNextWaveTime = 0;
        mElapsedTime = 0;

        mPlayNewMusicOnSpawn = false;

        mSpawnedEntities.Clear();
        mRDSEntitiesToSpawn.Clear();
        mFormationOffsets.Clear();

        BroadcastUpcomingWave(0);
        ShowWaveVisuals(0);

        SetState(eMapState.None);

        mTowerProtos.Clear();

        mSpawnedHazards.Clear();

        UIHUDController.Instance.MapCleanup();
    }

    /// <summary>
    /// Does nothing when the state is unchanged, so the handler fires only on a real change and
    /// gets the previous state; entering Won or Lost kills every hazard before the handler runs.
    /// </summary>
    public void SetState(eMapState state)
    {
        if (State == state)
        {
            return;
        }

        eMapState oldState = State;
        State = state;

        if (IsFinished)
        {
            DestroyHazards();
        }

        MapChangeStateHandler(this, oldState);
    }

    /// <summary>
    /// Loss is tested before win, so an update where both hold ends Lost. An empty win list counts
    /// as met and an empty loss list as not met, so a map with no win conditions is won on its
    /// first Running update unless a loss condition holds.
    /// </summary>
    public void OnUpdate()
    {
        if (State == eMapState.Running)
        {
            mElapsedTime += SimTime.deltaTime;

            UpdateSpawning();

            TEMPUpdateHazards();

            bool winConditionsSatisfied = SatisfiesAllConditions(Proto.WinConditions);
            bool lossConditionsSatisfied = SatisfiesAnyCondition(Proto.LossConditions);

            if (lossConditionsSatisfied)
            {
                SetState(eMapState.Lost);
            }
            else if (winConditionsSatisfied)
            {
                SetState(eMapState.Won);
            }
        }
    }

    /// <summary>
    /// Static, so every map shares these; they also start as empty delegates.
    /// </summary>
    public static OnNextWaveProtoChangedDelegate NextWaveProtoChangedHandler = delegate(String nextWaveProto) { };

    public static OnWaveStartedDelegate WaveStartedHandler = delegate() { };

    /// <summary>
    /// Spawns the ambient entity at the origin and, if it has a SplineWalker, gives it a
    /// BezierSpline found in the scene.
    /// </summary>
    private void SpawnAmbientEntities()
    {
        if (string.IsNullOrEmpty(Proto.AmbientEntityProto))
        {
            return;
        }

        CEntity ambientEntity = CGame.Instance.SpawnEntity(Proto.AmbientEntityProto, Vector3.zero, Quaternion.identity, null, 0);

        SplineWalker spline = ambientEntity.ObjectLink.GetComponent<SplineWalker>();
        if (spline != null)
        {
            spline.spline = UnityEngine.Object.FindObjectOfType<BezierSpline>();
        }
    }

    /// <summary>
    /// Skipped when the proto names no hazard. On each update it spawns hazards at the origin while
    /// fewer than NumHazards exist and moves the lead hazard until it arrives. Once the pause set
    /// by MoveHazard has passed, it picks a fresh destination.
    /// </summary>
    private void TEMPUpdateHazards()
    {
        if (string.IsNullOrEmpty(Proto.HazardProto))
        {
            return;
        }

        //spawn
        for (int i = 0; i < Proto.NumHazards - mSpawnedHazards.Count; ++i)
        {
            CEntity hazardEntity = CGame.Instance.SpawnEntity(Proto.HazardProto, Vector3.zero, Quaternion.identity, null, 0);
            mSpawnedHazards.Add(hazardEntity);

            mNextHazardDestination = GetRandomHazardDestination();
        }

        //update
        if (!mHazardArrived)
        {
            MoveHazard();
        }

        //check pause
        if (!mHazardArrived || SimTime.time < mNextHazardMoveTime)
        {
            return;
        }

        //new destination
        mNextHazardDestination = GetRandomHazardDestination();
        mHazardArrived = false;
    }

    /// <summary>
    /// Beyond 0.75 units, velocity eases toward unit speed along the target direction by a factor
    /// of deltaTime. Inside that radius speed is distance divided by 0.75, so 0.375 units away
    /// gives 0.5. Within 0.1 units the hazard stops, fires all its abilities and sets when it may
    /// move again.
    /// </summary>
    private void MoveHazard()
    {
        Rigidbody rb = mSpawnedHazards[0].ObjectLink.GetComponent<Rigidbody>();
        Vector3 target = mNextHazardDestination - rb.position;
        Vector3 targetDir = target.normalized;

        float slowdownThreshold = 0.75f;

        if (target.sqrMagnitude < (slowdownThreshold * slowdownThreshold))
        {
            if (target.sqrMagnitude < 0.01f)
            {
                mHazardArrived = true;
                rb.velocity = Vector3.zero;

                mSpawnedHazards[0].ActivateAllAbilities();
                mNextHazardMoveTime = SimTime.time + Proto.HazardDelayAtTarget;
            }
            else
            {
                rb.velocity = targetDir * 1 * target.magnitude / slowdownThreshold;
            }
        }
        else
        {
            rb.velocity = Vector3.Lerp(rb.velocity, targetDir * 1, SimTime.deltaTime);
        }
    }

    /// <summary>
    /// With probability HazardPickTargetChance it tries a real target: a random TowerSocket, or a
    /// random tracked creep that moves on land and lies within 10 units of the origin (squared
    /// distance under 100). Any pick that fails falls back to a random XZ point scaled per axis by
    /// HazardBounds.
    /// </summary>
    private Vector3 GetRandomHazardDestination()
    {
        if (Random.Range(0f, 1f) < Proto.HazardPickTargetChance)
        {
            switch (Proto.HazardTargetType)
            {
                case eHazardTargetType.Sockets:
                    TowerSocket[] sockets = Resources.FindObjectsOfTypeAll<TowerSocket>();
                    if (sockets.Length > 0)
                    {
                        int randomIndex = Random.Range(0, sockets.Length);
                        return sockets[randomIndex].transform.position;
                    }
                    break;
                case eHazardTargetType.Creeps:
                    CEntity targetCreep = mSpawnedEntities.GetRandom();
                    if (targetCreep != null)
                    {
                        if (targetCreep.GetMoveType() != eEntityMoveType.Land)
                        {
                            break;
                        }

                        Vector3 pos = targetCreep.GetPosition();
                        if (pos.sqrMagnitude < (10f * 10f))
                        {
                            return targetCreep.GetPosition();
                        }
                    }
                    break;
            }
        }

        Vector3 random = CUtility.RandomXZ();
        random.Scale(Proto.HazardBounds);
        return random;
    }

    /// <summary>
    /// Kills and forgets every hazard, so TEMPUpdateHazards would spawn a new set if the map ran
    /// again.
    /// </summary>
    private void DestroyHazards()
    {
        for (int i = 0; i < mSpawnedHazards.Count; ++i)
        {
            mSpawnedHazards[i].Die();
        }
        mSpawnedHazards.Clear();
    }

    private void UpdateSpawning()
    {
        UpdateWaveIndex();
    }

    /// <summary>
    /// Moves to the next wave only when the queue is empty and mNextWaveTime has passed. In endless
    /// mode the last wave of a round also waits until every tracked enemy is dead. SetupWave can
    /// set mDoneSpawning, hence the second check below. At most one entity spawns per call.
    /// </summary>
    private void UpdateWaveIndex()
    {
        if (mDoneSpawning)
        {
            return;
        }

        if (mCurrentWaveIndex < 0)
        {
            // start the first wave as soon as we're satisfied with this being the current map
            SetupWave(0);
        }
        else if (mRDSEntitiesToSpawn.Count == 0)
        {
            if (SimTime.time < mNextWaveTime)
            {
                return;
            }

            // in endless mode, wait for all spawned creeps of the last wave to die before starting the next round
            if (Endless && mCurrentWaveIndex == Proto.Waves.Count - 1 && NumLivingSpawnedEnemies() > 0)
            {
                return;
            }

            SetupWave(mCurrentWaveIndex + 1);
        }

        if (mDoneSpawning)
        {
            return;
        }

        // When nothing is alive, a normal wave spawns at once, but the first spawn of an endless
        // round keeps its delay. A boss wave spawns at most 3 s from now, and this only ever pulls
        // an existing time forward.
        if (NumLivingSpawnedEnemies() == 0)
        {
            if (Proto.Waves[mCurrentWaveIndex].Boss) //let the players get some warning with the new boss
            {
                if (mNextSpawnTime > SimTime.time + 3f)
                {
                    mNextSpawnTime = SimTime.time + 3;
                }
            }
            else if (!mPlayNewMusicOnSpawn)
            {
                mNextSpawnTime = SimTime.time; // speed up subsequent spawning if all enemies are dead
            }
        }

        if (SimTime.time < mNextSpawnTime)
        {
            return;
        }

        SpawnNextWaveEntity();
    }

    /// <summary>
    /// First tells the previous wave's spawner that its wave ended. Past the last wave, an endless
    /// map bumps the round, wraps to wave 0, fades music out over 3 s and adds 5 s of delay; any
    /// other map marks spawning done. With SpawnDelay 2 and a wrap, the first spawn comes 7 s
    /// later.
    /// </summary>
    private void SetupWave(int newIndex, float additionalDelay = 0)
    {
        if (mCurrentWaveIndex >= 0)
        {
            CRDSWave lastWave = Proto.Waves[mCurrentWaveIndex];
            if (lastWave != null)
            {
                GetCreepSpawner(lastWave.MoveType, lastWave.SpawnCategory).OnWaveEnded();
            }
        }

        if (newIndex >= Proto.Waves.Count)
        {
            if (Endless)
            {
                ++mCurrentRoundIndex;
                newIndex = 0;

                DarkTonic.MasterAudio.MasterAudio.FadePlaylistToVolume(0, 3);

                mPlayNewMusicOnSpawn = true;
                additionalDelay += 5f;

                EndlessRoundCompletedHandler(this);
            }
            else
            {
                mDoneSpawning = true;
                return;
            }
        }

        CRDSWave wave = Proto.Waves[newIndex];
        mCurrentWaveIndex = newIndex;
        mCurrentLane = wave.RoadLane;
        mNextSpawnTime = SimTime.time + wave.SpawnDelay + additionalDelay;

        // Reading wave.Result rolls the table; the entries from this one read are queued, and any
        // that are not CRDSEntity are skipped.
        foreach (rds.IRDSObject entry in wave.Result)
        {
            CRDSEntity currEntity = entry as CRDSEntity;
            if (currEntity == null)
            {
                continue;
            }

            mRDSEntitiesToSpawn.Add(currEntity);

            // Each VehicleAerialStandard entry gets a random unit direction in X and Y, with Z
            // zero, scaled to 0.7 as its formation offset.
            if (currEntity.ProtoName.CompareTo("VehicleAerialStandard") == 0)
            {
                Vector2 inCircle = UnityEngine.Random.insideUnitCircle.normalized;
                Vector3 newOffset = new Vector3(inCircle.x, inCircle.y, 0.0f);
                mFormationOffsets.Add(newOffset * 0.7f);
            }
        }

        if (wave.Boss)
        {
            mPlayNewMusicOnSpawn = true;
            DarkTonic.MasterAudio.MasterAudio.FadePlaylistToVolume(0, 3);
        }

        // Wave 0's visuals were already shown by Cleanup.
        if (newIndex != 0)
        {
            ShowWaveVisuals(newIndex);
        }
        WaveStartedHandler();
    }

    /// <summary>
    /// True for an empty list; stops at the first unmet condition.
    /// </summary>
    private bool SatisfiesAllConditions(List<CConditionProto> conditions)
    {
        bool satisfied = true;

        for (int i = 0; i < conditions.Count; ++i)
        {
            if (!conditions[i].IsSatisfied(this, null))
            {
                satisfied = false;
                break;
            }
        }

        return satisfied;
    }

    /// <summary>
    /// False for an empty list; stops at the first met condition.
    /// </summary>
    private bool SatisfiesAnyCondition(List<CConditionProto> conditions)
    {
        bool satisfied = false;

        for (int i = 0; i < conditions.Count; ++i)
        {
            if (conditions[i].IsSatisfied(this, null))
            {
                satisfied = true;
                break;
            }
        }

        return satisfied;
    }

    /// <summary>
    /// Returns the first spawner matching both keys, or logs a warning and returns null.
    /// </summary>
    public CreepSpawner GetCreepSpawner(eEntityMoveType moveType, int category)
    {
        for (int i = 0; i < mCachedSpawners.Count; ++i)
        {
            if (mCachedSpawners[i].EntityMoveType == moveType && mCachedSpawners[i].SpawnCategory == category)
            {
                return mCachedSpawners[i];
            }
        }
        CLog.Warn("couldn't find spawner for moveType {0} and category {1}", moveType, category);
        return null;
    }

    /// <summary>
    /// Returns the first goal matching both keys, or logs a warning and returns null.
    /// </summary>
    public CreepGoal GetCreepGoal(eEntityMoveType moveType, int category)
    {
        for (int i = 0; i < mCachedGoals.Count; ++i)
        {
            if (mCachedGoals[i].EntityMoveType == moveType && mCachedGoals[i].GoalCategory == category)
            {
                return mCachedGoals[i];
            }
        }
        CLog.Warn("couldn't find goal for moveType {0} and category {1}", moveType, category);
        return null;
    }

    /// <summary>
    /// Takes the front entry off the queue before any check, so an entry that fails to spawn is
    /// dropped and mNextSpawnTime is not advanced for it. The spawner is chosen by the entity
    /// proto's own move type plus the wave's spawn category. The unit is placed in a random
    /// horizontal direction from the spawn point, at a distance between DistanceMin and
    /// DistanceMax.
    /// </summary>
    private void SpawnNextWaveEntity()
    {
        CRDSEntity rdsEntity = mRDSEntitiesToSpawn[0];
        mRDSEntitiesToSpawn.RemoveAt(0);

        Vector3 offset = Vector3.zero;
        if (mFormationOffsets.Count > 0 && rdsEntity.ProtoName.CompareTo("VehicleAerialStandard") == 0)
        {
            offset = mFormationOffsets[0];
            mFormationOffsets.RemoveAt(0);
        }

        CRDSWave wave = Proto.Waves[mCurrentWaveIndex];
        CEntityProto entityProto = CGame.GameDB.GetProto<CEntityProto>(rdsEntity.ProtoName);

        eEntityMoveType entityMoveType = entityProto.MoveType;
        CreepSpawner spawner = GetCreepSpawner(entityMoveType, wave.SpawnCategory);

        if (spawner == null)
        {
            CLog.Error("no spawner for proto {0} with move type {1} and category {2}", rdsEntity.ProtoName, entityMoveType,
                wave.SpawnCategory);
            return;
        }

        GameObject spawnerObj = spawner.gameObject;

        Vector2 randomDirection = Random.insideUnitCircle;
        Vector3 direction = new Vector3(randomDirection.x, 0, randomDirection.y).normalized;
        float distance = Random.Range(rdsEntity.DistanceMin, rdsEntity.DistanceMax);

        Vector3 mapPosition = spawner.WorldSpawnPos + direction * distance;

        // Type.GetType returns null for an unknown name, which ends in the spawned-no-unit error
        // below; only a type equal to CUnitProto spawns anything.
        Type protoType = null;
        try
        {
            protoType = Type.GetType(rdsEntity.ProtoType);
        }
        catch (Exception ex)
        {
            CLog.Error("{0} is not a valid proto type ({1})", rdsEntity.ProtoType, ex);
            return;
        }

        CEntity newEntity = null;

        CreepGoal goal = GetCreepGoal(entityMoveType, wave.GoalCategory);

        if (protoType == typeof(CUnitProto))
        {
            newEntity = CGame.Instance.SpawnEntity(rdsEntity.ProtoName, mapPosition, spawnerObj.transform.rotation, null, 0);
            newEntity.Controller.FormationOffset = offset;
            if (newEntity.Controller is CCreepController)
            {
                (newEntity.Controller as CCreepController).Init(spawner, goal);
                newEntity.DiedHandler += OnCreepDied;
            }

            // A parent with attached children is not shielded itself; its children are shielded in
            // the loop further down.
            if (rdsEntity.Shielded && newEntity.AttachedChildren.Count == 0)
            {
                newEntity.ChargeShieldsToFull();
            }

            if (Endless)
            {
                UpgradeForEndless(newEntity);
            }

            spawner.OnSpawned();
        }

        if (newEntity == null)
        {
            CLog.Error("{0} of type {1} spawned no unit", rdsEntity.ProtoName, rdsEntity.ProtoType);
            return;
        }

        // Children take the parent's place in the tracked list, so enemy counts see the children.
        // Each child creep uses the category 0 spawner for its move type and the wave's goal
        // category.
        if (newEntity.AttachedChildren.Count > 0)
        {
            mSpawnedEntities.AddRange(newEntity.AttachedChildren);

            for (int i = 0; i < newEntity.AttachedChildren.Count; ++i)
            {
                CEntity child = newEntity.AttachedChildren[i];
                if (child.Controller is CCreepController)
                {
                    (child.Controller as CCreepController).Init(
                        GetCreepSpawner(child.GetProto().MoveType, 0),
                        GetCreepGoal(child.GetProto().MoveType, wave.GoalCategory));
                }

                if (rdsEntity.Shielded)
                {
                    child.ChargeShieldsToFull();
                }
            }
        }
        else
        {
            mSpawnedEntities.Add(newEntity);
        }

        // Added to the scheduled time rather than now, so spawns keep a fixed rhythm: scheduled at
        // 10 with interval 2, the next is due at 12 even if this ran at 10.5.
        mNextSpawnTime += wave.SpawnInterval;

        // The queue is empty, so the next wave may start WaveInterval seconds from now, and its
        // first proto is announced.
        if (mRDSEntitiesToSpawn.Count == 0)
        {
            mNextWaveTime = SimTime.time + Proto.WaveInterval;
            BroadcastUpcomingWave(mCurrentWaveIndex + 1);
        }

        // Boss entities switch to the boss playlist and others to the regular one, at full volume
        // at once.
        if (mPlayNewMusicOnSpawn)
        {
            DarkTonic.MasterAudio.MasterAudio.ChangePlaylistByName(newEntity.IsFlagSet(eEntityFlag.Boss) ? "boss" : "music", true);
            DarkTonic.MasterAudio.MasterAudio.FadePlaylistToVolume(1, 0);
            mPlayNewMusicOnSpawn = false;
        }
    }

    /// <summary>
    /// Each creep that dies tells its original goal that its wave ended.
    /// </summary>
    private void OnCreepDied(CEntity entity)
    {
        if (entity == null)
        {
            return;
        }

        CCreepController creepController = entity.Controller as CCreepController;
        if (creepController == null)
        {
            return;
        }

        if (creepController.OriginalGoal != null)
        {
            creepController.OriginalGoal.OnWaveEnded();
        }
    }

    /// <summary>
    /// Never true in endless mode; otherwise it needs no living tracked enemies, an empty queue and
    /// no unstarted waves.
    /// </summary>
    public bool AllEnemiesDefeated()
    {
        if (Endless)
        {
            return false;
        }

        if (NumLivingSpawnedEnemies() > 0)
        {
            return false;
        }

        if (NumWaveEnemiesLeftToSpawn() > 0)
        {
            return false;
        }

        if (NumUnstartedWaves() > 0)
        {
            return false;
        }
        return true;
    }

    public int GetTeamID()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Counts dead Enemy_01 entities across everything spawned since Cleanup, not just the current
    /// wave.
    /// </summary>
    public int NumEnemiesDefeated()
    {
        int defeated = 0;

        for (int i = 0; i < mSpawnedEntities.Count; ++i)
        {
            CEntity entity = mSpawnedEntities[i];
            if (entity.Dead && entity.TeamID == (byte)eTeamID.Enemy_01)
            {
                ++defeated;
            }
        }

        return defeated;
    }

    public int NumLivingSpawnedEnemies()
    {
        int livingEnemies = 0;

        for (int i = 0; i < mSpawnedEntities.Count; ++i)
        {
            CEntity entity = mSpawnedEntities[i];
            if (!entity.Dead && entity.TeamID == (byte)eTeamID.Enemy_01)
            {
                ++livingEnemies;
            }
        }

        return livingEnemies;
    }

    public int NumWaveEnemiesLeftToSpawn()
    {
        return mRDSEntitiesToSpawn.Count;
    }

    /// <summary>
    /// One-based wave number; in endless mode earlier rounds add their waves, so 5 waves in round 2
    /// at index 1 gives 2 + 10 = 12.
    /// </summary>
    public int GetCurrentWave()
    {
        if (Endless)
        {
            return CurrentWaveIndex + 1 + CurrentRoundIndex * Proto.Waves.Count;
        }
        return CurrentWaveIndex + 1;
    }

    /// <summary>
    /// In endless mode the total grows each round: 5 waves in round 2 gives 15.
    /// </summary>
    public int NumTotalWaves()
    {
        if (Endless)
        {
            return Proto.Waves.Count * (1 + CurrentRoundIndex);
        }
        return Proto.Waves.Count;
    }

    /// <summary>
    /// Counts the waves after the current one; before any wave starts (index -1) this equals
    /// Waves.Count.
    /// </summary>
    public int NumUnstartedWaves()
    {
        return Proto.Waves.Count - mCurrentWaveIndex - 1;
    }

    public bool IsFlagSet(eMapFlag flag)
    {
        return Proto.MapFlags.Contains(flag);
    }

    /// <summary>
    /// Endless maps wrap the index, so the first wave of the next round is announced; on other maps
    /// an index past the end announces nothing. The name sent is the first entry of a new read of
    /// the wave's Result.
    /// </summary>
    private void BroadcastUpcomingWave(int waveIndex)
    {
        if (Endless)
        {
            waveIndex %= Proto.Waves.Count;
        }

        if (waveIndex < Proto.Waves.Count)
        {
            CRDSWave wave = Proto.Waves[waveIndex];
            List<rds.IRDSObject> results = wave.Result as List<rds.IRDSObject>;
            if (results.Count > 0)
            {
                NextWaveProtoChangedHandler((results[0] as CRDSEntity).ProtoName);
            }
        }
    }

    /// <summary>
    /// Ignores indices out of range; the spawner is activated with 1 and the goal with the wave's
    /// Count.
    /// </summary>
    private void ShowWaveVisuals(int waveIndex)
    {
        if (waveIndex >= Proto.Waves.Count || waveIndex < 0)
        {
            return;
        }

        CRDSWave wave = Proto.Waves[waveIndex];
        GetCreepSpawner(wave.MoveType, wave.SpawnCategory).OnActivatedByWave(1);
        GetCreepGoal(wave.MoveType, wave.GoalCategory).OnActivatedByWave(wave.Count);
    }

    /// <summary>
    /// Round 0 keeps base health. From round 1 on, max health is multiplied by 3 (1.7 for bosses)
    /// raised to round^0.9: round 1 gives ×3 and round 2 about ×7.77 (3^1.87).
    /// </summary>
    private void UpgradeForEndless(CEntity entity)
    {
        if (!Endless)
        {
            return;
        }

        if (CurrentRoundIndex == 0)
        {
            return;
        }

        if (entity == null)
        {
            return;
        }

        float health = entity.GetMaxHealth();
        health *= Mathf.Pow(entity.IsFlagSet(eEntityFlag.Boss) ? 1.7f : 3f, Mathf.Pow(CurrentRoundIndex, 0.9f));

        entity.StatElement.GetStat<CStatHealth>().SetValue(health, true);
    }

    /// <summary>
    /// Endless maps use the endless drone count, and GetIntroPrefabName below likewise picks the
    /// endless intro prefab.
    /// </summary>
    public int GetDroneCount()
    {
        if (Endless)
        {
            return Proto.EndlessMapDroneCount;
        }

        return Proto.MapDroneCount;
    }

    public string GetIntroPrefabName()
    {
        if (Endless)
        {
            return Proto.EndlessIntroPrefab;
        }

        return Proto.IntroPrefab;
    }
}
