/*
 * Runs one game session as a singleton created on first access: it loads the proto database and
 * the saved profile, tracks spawned entities and drives the per-frame updates. A map load has two
 * steps. OnStartingLoadMap records which map proto to build, and OnUpdate calls SetupMap once the
 * active scene with that proto's scene name reports loaded. Entities join mEntities through
 * SpawnEntityInternal and leave it through OnEntityDied, which queues them in mEntitiesToRemove so
 * their Cleanup runs after the frame's updates. Cleanup uses the entity persist flags to decide
 * what survives a restart or a scene change, and creeps are also mirrored into a separate list
 * that a target finder sorts each frame.
 */
using DarkTonic.MasterAudio;
using InControl;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CGame
{
    public delegate void OnEntityDiedDelegate(CEntity entity);
    public delegate void OnGameCleanupDelegate();
    public delegate void OnMapSetupComplete();
    
    /// <summary>
    /// The handlers start as empty lambdas, so they can be invoked without a null check;
    /// subscribers attach with +=.
    /// </summary>
    public OnEntityDiedDelegate EntityDiedHandler = (entity) => {};
    public OnGameCleanupDelegate GameCleanupHandler = () => {};
    public OnMapSetupComplete MapSetupCompleteHandler = () => {};

    private CGameDB mGameDB;

    private bool mInitialized;
    
    private List<CEntity> mEntities;
    /// <summary>
    /// Entities that OnEntityDied has already removed from mEntities but whose Cleanup has not run
    /// yet; the list is drained at the end of OnUpdate and in Cleanup.
    /// </summary>
    private List<CEntity> mEntitiesToRemove;
    /// <summary>
    /// Subset of mEntities whose proto type is Creep; spawn, death and Cleanup each update this
    /// list alongside mEntities.
    /// </summary>
    private List<CEntity> mCreepEntities;
    /// <summary>
    /// Rebuilt every OnUpdate by UpdateCreepTargets; entry 0 is what GetCreepClosestToGoal returns.
    /// </summary>
    private List<ISimTargetable> mSortedCreepTargets = new List<ISimTargetable>();

    private CPlayer mPlayer;
    private CTargetFinder mCreepTargetFinder;
    /// <summary>
    /// Non-null only between OnStartingLoadMap and SetupMap; OnUpdate polls it to learn that a map
    /// is waiting for its scene.
    /// </summary>
    private CMapProto mLoadingMapProto;
    private eMapMode mCreateMapMode;
    
    /// <summary>
    /// Profiles are written with mVersionNumber, and any saved version below mOldestValidVersion is
    /// rejected on load: a version 1 file is refused, while 2, 3 and 4 are passed to Player.Load.
    /// </summary>
    private static int mVersionNumber = 4;
    private static int mOldestValidVersion = 2;
    private static string mProfileName = "Profile.sav";
    
    /// <summary>
    /// Second profile location: finding it sets LegacyProfilePresent, and only RecoverLegacyProfile
    /// and DiscardLegacyProfile read or delete it.
    /// </summary>
    private const string OLD_PROFILE_INTERNAL_PATH = "/data/data/com.solbera.ertj/files/Profile.sav";

    private static CGame mInstance;
    /// <summary>
    /// The constructor only keeps the screen awake and allocates empty entity lists, so Init must
    /// still run before the database, the player or the updates do anything.
    /// </summary>
    public static CGame Instance
    {
        get 
        {
            if (mInstance == null) 
            {
                mInstance = new CGame();
            }
            return mInstance;
        }
    }

    /// <summary>
    /// Static shortcut through Instance, so reading it creates the singleton if needed; the value
    /// is null until Init has run.
    /// </summary>
    public static CGameDB GameDB
    {
        get {return Instance.mGameDB;}
    }
    
    public List<CEntity> Entities
    {
        get {return mEntities;}
    }
    public List<CEntity> CreepEntities
    {
        get {return mCreepEntities;}
    }

    public CPlayer Player
    {
        get {return mPlayer;}
    }

    /// <summary>
    /// Set by OnUpdate when the game is lost and any button is pressed, or set from outside; the
    /// next OnUpdate runs RestartMap, which clears it.
    /// </summary>
    public bool RestartRequested
    {
        get;
        set;
    }

    public bool GameLost
    {
        get;
        set;
    }

    public CMap CurrentMap
    {
        get;
        protected set;
    }

    public List<ISimTargetable> SortedCreepTargets
    {
        get {return mSortedCreepTargets;}
    }

    public string LastPlayedMapName
    {
        get;
        protected set;
    }

    /// <summary>
    /// Set by LoadProfile and cleared by RecoverLegacyProfile or DiscardLegacyProfile, so each of
    /// those acts at most once per detection.
    /// </summary>
    public bool LegacyProfilePresent
    {
        get;
        protected set;
    }

    public CGame()
    {
        RestartRequested = false;
        GameLost = false;

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        Reset();
    }

    /// <summary>
    /// Builds the creep target finder in code for the player: its single condition is the allied
    /// check with a NotEqual compare, and the sort mode is GlobalClosestToGoal. Init calls this
    /// only after mPlayer exists.
    /// </summary>
    private void CreateCreepTargetFinder(CPlayer player)
    {
        CTargetFinderProto targetFinderProto = new CTargetFinderProto();
        CConditionAlliedProto conditionProto = new CConditionAlliedProto();
        conditionProto.CompareType = eConditionCompareType.NotEqual;
        targetFinderProto.Conditions.Add(conditionProto);
        targetFinderProto.SortMode = eTargetSortMode.GlobalClosestToGoal;
        targetFinderProto.RangeMultiplier = 0.0f;
        mCreepTargetFinder = targetFinderProto.Create(player);
    }

    private void UpdateCreepTargets()
    {
        // Clears and refills the list through the finder; callers read the result via
        // SortedCreepTargets and GetCreepClosestToGoal.
        mSortedCreepTargets.Clear();
        mCreepTargetFinder.AddTargets(ref mSortedCreepTargets);
    }

    public ISimTargetable GetCreepClosestToGoal()
    {
        // Returns null when no target was found this frame; otherwise it returns the first entry,
        // which the finder's sort places closest to the goal.
        if (mSortedCreepTargets.Count == 0)
        {
            return null;
        }
        return mSortedCreepTargets[0];
    }

    /// <summary>
    /// Replaces all three entity lists with new empty ones; only the constructor calls this.
    /// </summary>
    private void Reset()
    {
        mEntities = new List<CEntity>();
        mEntitiesToRemove = new List<CEntity>();
        mCreepEntities = new List<CEntity>();
    }

    private void Cleanup(bool restart, bool sceneTransition)
    {
        // Walks backwards so that RemoveAt does not shift entries still to be checked. An entity
        // flagged only PersistRestart survives RestartMap's (true, false) call but is removed by
        // ExitToHub's (false, true) call.
        for (int i = mEntities.Count - 1; i >= 0; i--)
        {
            bool shouldKeep = 
                (sceneTransition && mEntities[i].IsFlagSet(eEntityFlag.PersistSceneTransition)) || 
                (restart && mEntities[i].IsFlagSet(eEntityFlag.PersistRestart));
            
            if (!shouldKeep)
            {
                if (mEntities[i].GetProto().EntityType == eEntityType.Creep)
                {
                    mCreepEntities.Remove(mEntities[i]);    
                }
                mEntities[i].Cleanup();
                mEntities.RemoveAt(i);
            }   
        }

        // Entities that died this frame are already out of mEntities, so the loop above missed
        // them and they are cleaned up here.
        for (int i = 0; i < mEntitiesToRemove.Count; i++)
        {
            mEntitiesToRemove[i].Cleanup();
        }
        mEntitiesToRemove.Clear();

        // Only a scene change drops the map; on a restart, RestartMap keeps CurrentMap and resets
        // it instead.
        if (sceneTransition)
        {
            ClearMap();
        }

        SimTime.Reset();

        // Listeners are notified last, after entities, the map and SimTime have been reset.
        GameCleanupHandler();
    }

    public void OnAwake()
    {

    }

    public void OnStart()
    {

    }

    public void Init(string dataPath)
    {
        // A second call only warns. If the database fails, mInitialized stays false, so the update
        // methods keep returning early and OnStartingLoadMap tries Init again.
        if (mInitialized)
        {
            CLog.Warn("CGame already initialized");
            return;
        }
        
        mGameDB = new CGameDB(dataPath);
        if (!mGameDB.Init())
        {
            CLog.Error("couldn't initialize database");
            return;
        }

        // The player is spawned before LoadProfile because loading writes into it. Spawning
        // through SpawnEntity also puts the player in mEntities.
        mPlayer = SpawnEntity("Player", Vector3.zero, Quaternion.identity) as CPlayer;

        bool valid = LoadProfile();

        // A missing profile, or one older than mOldestValidVersion, is replaced at once by a save
        // of the fresh player.
        if (!valid)
        {
            SaveProfile();
        }

        CreateCreepTargetFinder(mPlayer);

        mInitialized = true;
    }

    public void SaveProfile()
    {
        using (ES2Writer writer = ES2Writer.Create(mProfileName))
        {
            // The version int is written first and LoadProfile reads it first, so this order must
            // match on both sides.
            writer.Write(mVersionNumber);
            Player.Save(writer);
            writer.Save(false);
        }
    }

    private bool LoadProfile()
    {
        string path = mProfileName;

        // Checks the legacy location on every load, whether or not the main profile exists.
        LegacyProfilePresent = ES2.Exists(OLD_PROFILE_INTERNAL_PATH);

        if (ES2.Exists(path))
        {
            using (ES2Reader reader = ES2Reader.Create(path))
            {
                // The version is passed on so that Player.Load can branch on the saved layout.
                int version = reader.Read<int>();

                if (version < mOldestValidVersion)
                {
                    return false;
                }

                Player.Load(reader, version);
            }
            return true;
        }
        
        return false;
    }

    public void RecoverLegacyProfile()
    {
        // Loads the legacy file over the current player, deletes that file and then saves to the
        // main profile. The flag is cleared first, so a legacy file with a rejected version stays
        // on disk, but this method does nothing more until the flag is set again.
        if (!LegacyProfilePresent)
        {
            return;
        }

        LegacyProfilePresent = false;

        if (ES2.Exists(OLD_PROFILE_INTERNAL_PATH))
        {
            using (ES2Reader reader = ES2Reader.Create(OLD_PROFILE_INTERNAL_PATH))
            {
                int version = reader.Read<int>();

                if (version < mOldestValidVersion)
                {
                    return;
                }

                Player.Load(reader, version);
            }

            ES2.Delete(OLD_PROFILE_INTERNAL_PATH);
            SaveProfile();
        }
    }

    public void DiscardLegacyProfile()
    {
        // Deletes the legacy file without reading it; the flag is cleared first, as in
        // RecoverLegacyProfile.
        if (!LegacyProfilePresent)
        {
            return;
        }
        
        LegacyProfilePresent = false;
        
        if (ES2.Exists(OLD_PROFILE_INTERNAL_PATH))
        {
            ES2.Delete(OLD_PROFILE_INTERNAL_PATH);
        }
    }

    public void OnStartingLoadMap(string mapProtoName, eMapMode mapMode)
    {
        // First half of a map load. It initialises on demand, cleans up any previous map as a
        // scene transition and stores the proto. An unknown name leaves mLoadingMapProto null, so
        // SetupMap is never triggered.
        if (!mInitialized)
        {
            Init(Application.dataPath);
        }

        if (CurrentMap != null)
        {
            Cleanup(false, true);
        }
        
        mLoadingMapProto = GameDB.GetProto<CMapProto>(mapProtoName);
        mCreateMapMode = mapMode;
        LastPlayedMapName = mapProtoName;
    }

    private void SetupMap()
    {
        // Second half of a map load, reached from OnUpdate once the proto's scene is active.
        if (mLoadingMapProto == null)
        {
            CLog.Error("no loading map proto in SetupMap, something went wrong");
            return;
        }
        
        CurrentMap = mLoadingMapProto.Create(mCreateMapMode);
        CurrentMap.Reset(true);
        CurrentMap.MapChangeStateHandler += OnMapStateChange;

        // Cleared right after the map is built so that OnUpdate does not build it again on the
        // next frame.
        mLoadingMapProto = null;

        // Preloading happens before the player starts the map and before MapSetupCompleteHandler
        // fires.
        PreloadAll();
        
        mPlayer.OnStartMap(CurrentMap);
        PostMapSetup(CurrentMap);

        // Debug setting: places a randomly chosen tower proto in every TowerSocket in the scene
        // without charging the player. The integer Random.Range excludes its upper bound, so with
        // 3 tower protos the index is 0, 1 or 2.
        if (GameSettings.Instance.IsSet(eGameSetting.DebugFillWithTowers))
        {
            Dictionary<string, CEntityProto> protos = GameDB.GetProtos<CEntityProto>();
            List<CEntityProto> towerProtos = new List<CEntityProto>();
            foreach (KeyValuePair<string, CEntityProto> entry in protos)
            {
                if (entry.Value.EntityType == eEntityType.Tower)
                {
                    towerProtos.Add(entry.Value);
                }
            }

            TowerSocket[] sockets = GameObject.FindObjectsOfType<TowerSocket>();
            foreach (TowerSocket socket in sockets)
            {
                InternalPlaceTower(socket, towerProtos[UnityEngine.Random.Range(0, towerProtos.Count)]);
            }
        }
    }

    private void PostMapSetup(CMap map)
    {
        // Shared by SetupMap and RestartMap; with AutoStartWaves set, the map goes straight to
        // Running.
        MapSetupCompleteHandler();

        if (GameSettings.Instance.IsSet(eGameSetting.AutoStartWaves))
        {
            CurrentMap.SetState(eMapState.Running);
        }
    }

    public bool TryPlaceTower(TowerSocket socket)
    {
        // Uses the tower proto currently selected in the HUD.
        return TryPlaceTower(socket, UIHUDController.Instance.GetSelectedTowerProto());
    }

    public bool TryPlaceTower(TowerSocket socket, CEntityProto towerProto)
    {
        // Each refusal happens before anything is spent: no proto, an occupied socket, no map or a
        // finished map, or a cost the player cannot afford.
        if (towerProto == null) {return false;}
        if (socket.Tower != null) {return false;}
        if (CurrentMap == null || CurrentMap.IsFinished) {return false;}

        if (!towerProto.Cost.CanAfford(Player))
        {
            return false;
        }

        CCostCurrencyProto currencyCost = towerProto.Cost as CCostCurrencyProto;

        if (!Player.SpendCost(currencyCost))
        {
            return false;
        }

        // Shows one flyout per currency in the cost, after spending and before the tower spawns.
        for (int i = 0; i < currencyCost.Currencies.Count; i++)
        {
            FlyoutManager.SpawnCurrencyFlyout(currencyCost.Currencies[i], socket.GetFlyoutSpawnPosition(), false);
        }

        return InternalPlaceTower(socket, towerProto);
    }

    private bool InternalPlaceTower(TowerSocket socket, CEntityProto towerProto)
    {
        // Spawns the tower at the socket's position and hands it to the socket. The debug fill in
        // SetupMap calls this directly, so no cost is checked here.
        if (towerProto == null || socket == null)
        {
            return false;
        }
        
        CEntity newTower = SpawnEntity(towerProto, 
                               socket.GetSpawnPosition(), 
                               Quaternion.identity);
        socket.OnTowerSpawned(newTower);

        return true;
    }

    public bool SellTowerFromSocket(TowerSocket socket)
    {
        CUnit tower = socket.Tower as CUnit;

        // The sell amount is read before Kill, and the socket is told only after the tower has
        // been killed.
        CCurrency sellReward = new CCurrency(eCurrencyType.Credits, tower.GetSellCostAmount());
        Player.AddCurrencyAmount(sellReward);

        Kill(tower);
        socket.OnTowerSold(tower);

        FlyoutManager.SpawnCurrencyFlyout(sellReward, socket.GetFlyoutSpawnPosition(), true);

        return true;
    }

    public bool UpgradeTowerInSocket(TowerSocket socket)
    {
        CUnit tower = socket.Tower as CUnit;
        // Returns false with no side effects when the socket holds no CUnit or Upgrade fails.
        if (tower == null) {return false;}

        bool success = tower.Upgrade();
        if (success)
        {
            EntityUpgradeVisuals upgradeVisuals = tower.ObjectLink.GetComponent<EntityUpgradeVisuals>();
            if (upgradeVisuals != null)
            {
                // The visuals get the level as it stands after the upgrade.
                upgradeVisuals.SetLevel(tower.GetUpgradeLevel());
            }
            
            if (tower.ObjectLink != null)
            {
                tower.ObjectLink.OnUpgraded();
            }
            
            socket.OnTowerUpgraded(tower);
        }

        return success;
    }

    private void ClearMap()
    {
        if (CurrentMap != null)
        {
            // Unsubscribes before dropping the map, so the old map can no longer call
            // OnMapStateChange.
            CurrentMap.MapChangeStateHandler -= OnMapStateChange;

            Player.OnClearMap(CurrentMap);
        }
        CurrentMap = null;
        CResourceCache.Clear();
        // After the cache is cleared, Unity is asked to unload assets that nothing references any
        // more.
        Resources.UnloadUnusedAssets();
    }

    private void RestartMap()
    {
        // Cleared first so that the next OnUpdate does not restart again. The map resets with
        // false (SetupMap passes true), then entities without PersistRestart are removed and the
        // player restarts on the same map. A failed OnRestartMap is only logged.
        RestartRequested = false;
        CurrentMap.Reset(false);
        Cleanup(true, false);
        if (!mPlayer.OnRestartMap(CurrentMap))
        {
            CLog.Error("couldn't initialize player");
        }
        PostMapSetup(CurrentMap);
    }

    public void ExitToHub()
    {
        // Unlike ReloadHub, this also calls CurrentMap.Cleanup, so it needs a current map.
        CurrentMap.Cleanup();
        Cleanup(false, true);
        SceneManager.LoadScene(Launcher.HubSceneName);
    }

    public void ReloadHub()
    {
        Cleanup(false, true);
        SceneManager.LoadScene(Launcher.HubSceneName);
    }

    public void TogglePause()
    {
        SetPaused(!SimTime.paused);
    }

    public void SetPaused(bool pause)
    {
        // Does nothing when already in the requested state. Otherwise it pauses or resumes SimTime
        // and sets CurrentMap to Paused or Running to match.
        if (SimTime.paused == pause)
        {
            return;
        }
        
        if (pause)
        {
            SimTime.Pause();
        }
        else
        {
            SimTime.Resume();
        }

        CurrentMap.SetState(pause ? eMapState.Paused : eMapState.Running);
    }

    public void OnUpdate()
    {
        if (!mInitialized)
        {
            return;
        }

        // Order each frame: finish any pending map setup, check for a restart, rebuild creep
        // targets, update the map and entities, then clean up entities that died.
        if (mLoadingMapProto != null)
        {
            if (SceneManager.GetActiveScene().isLoaded)
            {
                // CompareTo returns 0 only for an exact name match, so setup waits for the proto's
                // own scene and not for whatever scene is active.
                if (SceneManager.GetActiveScene().name.CompareTo(mLoadingMapProto.SceneName) == 0) 
                {
                    SetupMap();
                }
            }
        }

        // After a loss, any button on the active InControl device requests a restart.
        if (GameLost && InputManager.ActiveDevice.AnyButton.WasPressed)
        {
            RestartRequested = true;
        }

        if (RestartRequested)
        {
            RestartMap();
            // A restart ends the frame here, skipping target rebuild, updates and deferred cleanup
            // until the next frame.
            return;
        }

        UpdateCreepTargets();

        // With no map, or a finished one, only the player updates; otherwise the map updates first
        // and then each entity, the player included.
        if (CurrentMap == null || CurrentMap.IsFinished)
        {
            Player.OnUpdate();
        }
        else
        {
            CurrentMap.OnUpdate();

            for (int i = 0; i < mEntities.Count; i++)
            {
                mEntities[i].OnUpdate();
            }
        }

        // Deferred cleanup for entities that died this frame, run after all updates.
        for (int i = 0; i < mEntitiesToRemove.Count; i++)
        {
            mEntitiesToRemove[i].Cleanup();
        }

        mEntitiesToRemove.Clear();
    }

    public void OnFixedUpdate()
    {
        if (!mInitialized)
        {
            return;
        }

        // Same split as OnUpdate: the player alone when no map is running, otherwise every tracked
        // entity.
        if (CurrentMap == null || CurrentMap.IsFinished)
        {
            Player.OnFixedUpdate();
        }
        else
        {
            for (int i = 0; i < mEntities.Count; i++)
            {
                mEntities[i].OnFixedUpdate();
            }
        }
    }

    public void OnLateUpdate()
    {
        if (!mInitialized)
        {
            return;
        }

        // Same split as OnUpdate and OnFixedUpdate.
        if (CurrentMap == null || CurrentMap.IsFinished)
        {
            Player.OnLateUpdate();
        }
        else
        {
            for (int i = 0; i < mEntities.Count; i++)
            {
                mEntities[i].OnLateUpdate();
            }
        }
    }

    public static CEntity CreateEntity(CEntityProto proto)
    {
        // Builds an entity from its proto without spawning or tracking it; a null proto gives
        // null.
        if (proto == null)
        {
            return null;
        }

        return proto.Create();
    }

    public static CEntity CreateEntity(string protoName)
    {
        CProtoData proto = GameDB.GetProto<CEntityProto>(protoName);
        if (proto == null)
        {
            CLog.Error("{0} is not a valid proto name", protoName);
            return null;
        }

        // Accepts CEntityProto or any subclass of it; anything else is logged and gives null.
        if (proto.GetType() != typeof(CEntityProto) && !proto.GetType().IsSubclassOf(typeof(CEntityProto)))
        {
            CLog.Error("{0} is not an entity proto", protoName);
            return null;   
        }

        return CreateEntity(proto as CEntityProto);
    }

    public CEntity SpawnEntity(CEntityProto proto, Vector3 position, Quaternion rotation, CEntity attachParent = null, int attachIndex = 0)
    {
        // Creates, spawns and registers the entity; returns null when creation fails.
        CEntity entity = CreateEntity(proto);

        return SpawnEntityInternal(entity, position, rotation, attachParent, attachIndex);
    }

    public CEntity SpawnEntity(string protoName, Vector3 position, Quaternion rotation, CEntity attachParent = null, int attachIndex = 0)
    {
        CEntity entity = CreateEntity(protoName);

        return SpawnEntityInternal(entity, position, rotation, attachParent, attachIndex);
    }

    private CEntity SpawnEntityInternal(CEntity entity, Vector3 position, Quaternion rotation, CEntity attachParent = null, int attachIndex = 0)
    {
        // Spawn runs before registration. The entity goes into mEntities and, if its proto type is
        // Creep, into mCreepEntities as well.
        if (entity == null)
        {
            return null;
        }
        
        entity.Spawn(position, rotation, attachParent, attachIndex);
        mEntities.Add(entity);

        if (entity.GetProto().EntityType == eEntityType.Creep)
        {
            mCreepEntities.Add(entity);
        }

        return entity;
    }

    public void Kill(CEntity entity)
    {
        if (entity == null)
        {
            return;
        }

        // Only calls Die; OnEntityDied is what removes the entity from the lists.
        entity.Die();
    }

    public void OnEntityDied(CEntity entity)
    {
        // Remove returns false for an entity that is not tracked, such as a second death report,
        // so each entity is queued for cleanup at most once. EntityDiedHandler fires in either
        // case.
        if (mEntities.Remove(entity))
        {
            mEntitiesToRemove.Add(entity);
            if (entity.GetProto().EntityType == eEntityType.Creep)
            {
                mCreepEntities.Remove(entity);
            }
        }
        
        EntityDiedHandler(entity);
    }

    // for victory and defeat
    public void OnMapStateChange(CMap map, eMapState previousState)
    {
        // Won and Lost show the matching HUD sequence and turn off fast-forward if it is on.
        // Running changes the music only when the previous state was not Paused, so resuming from
        // a pause leaves the music alone. None stops the playlist.
        switch (map.State)
        {
            case eMapState.Won:
                UIHUDController.Instance.ShowMapWonSequence();
                if (SimTime.fastForward)
                {
                    SimTime.ToggleFastForward();
                }
                break;
            case eMapState.Lost:
                UIHUDController.Instance.ShowMapLostSequence();
                if (SimTime.fastForward)
                {
                    SimTime.ToggleFastForward();
                }
                break;

            case eMapState.Running:
                if (previousState != eMapState.Paused)
                {
                    // Reads the first PlaylistController's current playlist. If it is already the
                    // playlist named music, the playlist restarts; otherwise playback switches to
                    // it, after all playlists are faded to volume 1.
                    MasterAudio.Playlist oldPlaylist = PlaylistController.Instances[0].CurrentPlaylist;
                    MasterAudio.FadeAllPlaylistsToVolume(1, 0);
                    if (oldPlaylist.playlistName.CompareTo("music") == 0)
                    {
                        MasterAudio.RestartPlaylist();
                    }
                    else
                    {
                        MasterAudio.ChangePlaylistByName("music", true);
                    }
                }
            break;

            case eMapState.None:
                MasterAudio.StopPlaylist();
                break;
                
            default:
                break;
        }
    }

    public void PreloadAll()
    {
        // The Preloading flag is on only around the map and player proto preloads. CurrentMap must
        // already be set, which is why SetupMap calls this after Create.
        CResourceCache.Preloading = true;
        CurrentMap.Proto.Preload();
        Player.GetProto().Preload();
        CResourceCache.Preloading = false;
    }
}
