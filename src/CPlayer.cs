/*
 * Keeps the player's per-map state: a currency list, a pool of spawned hacker drones and a flag
 * for the map's VR power. OnStartMap resets and restocks through OnRestartMap and subscribes to
 * the map's state and endless-round events, which OnClearMap unsubscribes. Costs are checked
 * against the whole list before any currency is taken. Hacks send the first idle living drone
 * after a unit, and the remaining-drone count goes down on each dispatch and back up through
 * DroneReturned or endless-round replenishment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CPlayer : CEntity, ICurrencyOwner, ISaveable {
    /// <summary>
    /// Holds at most one entry per currency type, because AddCurrencyAmount merges into an existing
    /// entry and only appends for a type not yet present.
    /// </summary>
    protected List<CCurrency> mCurrencies = new List<CCurrency>();
    private List<CEntity> mDrones = new List<CEntity>();

    public CPlayer(CPlayerProto proto) : base(proto) {
        Reset();
    }

    public List<CCurrency> Currencies { get { return mCurrencies; } }

    public bool UsingVRPower { get; set; }

    public bool BlockPlacement { get; set; }

    public int NumDronesRemaining { get; set; }

    public CPlayerProto GetProto() {
        return mProto as CPlayerProto;
    }

    /// <summary>
    /// Clears the drone list and count without despawning the drone entities, and resets the health
    /// and energy stats before the base reset.
    /// </summary>
    public override void Reset() {
        UsingVRPower = false;

        NumDronesRemaining = 0;
        mDrones.Clear();

        StatElement.GetStat<CStatHealth>().Reset();
        StatElement.GetStat<CStatEnergy>().Reset();
        
        base.Reset();
    }

    public void Save(ES2Writer writer) {
        ProgressionElement.Save(writer);
    }

    public void Load(ES2Reader reader, int version) {
        ProgressionElement.Load(reader, version);
    }

    public override void OnUpdate() {
        UpdateVRPower();
        base.OnUpdate();
    }

    public bool OnStartMap(CMap map) {
        OnRestartMap(map);
        map.MapChangeStateHandler += OnMapStateChange;
        map.EndlessRoundCompletedHandler += OnEndlessRoundCompleted;
        return true;
    }

    public bool OnRestartMap(CMap map) {
        Reset();
        AddStartingCurrency();
        SetupDrones(map.GetDroneCount());
        return true;
    }

    public bool OnClearMap(CMap map) {
        map.MapChangeStateHandler -= OnMapStateChange;
        map.EndlessRoundCompletedHandler -= OnEndlessRoundCompleted;
        return true;
    }

    /// <summary>
    /// A won map unlocks its follow-up maps and grants a medal graded by the health deficit, and a
    /// lost endless map records its endless result. Abilities are cancelled on Idle, Won and Lost.
    /// </summary>
    public void OnMapStateChange(CMap map, eMapState previousState) {
        if (map.State == eMapState.Won) {
            for(int i = 0; i < map.Proto.UnlockMaps.Count; i++)
                ProgressionElement.UnlockMap(map.Proto.UnlockMaps[i]);
            ProgressionElement.GrantMedal(map.Proto.Name, GetHealthDeficit());
        } else if (map.State == eMapState.Lost && map.Endless) {
            ProgressionElement.OnEndlessMapCompleted(map);
        } else if(map.State == eMapState.Idle) {
            AbilityElement.CancelAllAbilities();
        }

        if (map.State == eMapState.Won || map.State == eMapState.Lost) {
            // cancel abilities, including VR abilities
            AbilityElement.CancelAllAbilities();
        }
    }

    public void OnEndlessRoundCompleted(CMap map) {
        var currentDroneCount = map.GetDroneCount();
        var numBusy = mDrones.FindAll(drone => !drone.Dead && drone.AbilityElement.IsRunningAbilityOfType<CAbilityHackCreep>()).Count;
        // Only drones that are neither remaining nor busy hacking are refilled, capped by the
        // map's replenish count: with 4 map drones, 1 remaining and 2 hacking, one is missing, so
        // at most 1 is added whatever the cap above that.
        var numToAdd = System.Math.Min(map.Proto.EndlessRoundDroneReplenishCount, currentDroneCount - NumDronesRemaining - numBusy);
        if (numToAdd > 0) {
            SetupDrones(numToAdd);
        }
    }

    private void SetupDrones(int count) {
        if (count <= 0) return;

        var basePos = CameraManager.Instance.GetCameraRootObject(eCameraType.Primary).transform.position;
        for(int i = 0; i < count; i++) {
            // Scatters drones within 3 units of a point 10 to the right and 1.2 up, flattens the
            // height to 40 percent, then mirrors about half of them to the left, all relative to
            // the primary camera root.
            var dronePos = (UnityEngine.Random.insideUnitSphere * 3) + (Vector3.right * 10) + (Vector3.up * 1.2f);
            
            dronePos.y *= 0.4f;

            if(UnityEngine.Random.Range(0f, 1f) < 0.5f) {
                dronePos.x *= -1;
            }

            dronePos += basePos;

            var newDrone = CGame.Instance.SpawnEntity("DroneHacker", dronePos, Quaternion.identity);
            mDrones.Add(newDrone);
            NumDronesRemaining++;
        }
    }

    public void ActivateVRPower() {
        if (UsingVRPower) return;

        if (CGame.Instance.CurrentMap == null || CGame.Instance.CurrentMap.IsFinished) return;

        // The energy stat is reset as the power starts, and UpdateVRPower clears the flag once no
        // ability is executing.
        StatElement.GetStat<CStatEnergy>().Reset();
        UsingVRPower = true;

        AbilityElement.ActivateAbility(CGame.Instance.CurrentMap.Proto.MapVRPowerName);
    }

    public void UpdateVRPower() {
        if (!UsingVRPower) return;

        if (!AbilityElement.IsAnyAbilityInState(eAbilityState.Executing)) {
            UsingVRPower = false;
        }
    }

    public override void CreateEntityController() {
        mController = new CPlayerController(this);
    }

    public void AdjustHealth(float delta) {
        var statHealth = StatElement.GetStat<CStatHealth>();
        statHealth.AdjustValue(delta, false);
    }

    private void AddStartingCurrency() {
        mCurrencies.Clear();
        
        // The + operator never modifies its operands, so the proto's starting value stays
        // unchanged, and because the list was just cleared the sum is stored as a copy.
        var startingCurreny = GetProto().StartingCurrency;
        startingCurreny += ProgressionElement.GetTotalMedalCurrencyBonus();
        AddCurrencyAmount(startingCurreny);
    }

    /// <summary>
    /// Returns the live entry, so changes made through it change the player's balance; returns null
    /// if the type was never added.
    /// </summary>
    public CCurrency GetCurrency(eCurrencyType type) {
        for(var i = 0; i < mCurrencies.Count; i++) {
            if (mCurrencies[i].CurrencyType == type) {
                return mCurrencies[i];
            }
        }

        //nothing found so return null
        return null;
    }

    public bool HasCurrencyAmount(CCurrency currency) {
        if (currency == null) {
            return false;
        }

        var curCurrency = GetCurrency(currency.CurrencyType);
        return curCurrency != null && curCurrency.Amount >= currency.Amount;
    }

    public bool CanAfford(CCostCurrencyProto cost) {
        if (cost == null) {
            return true;
        }

        for (var i = 0; i < cost.Currencies.Count; i++) {
            var currency = cost.Currencies[i];
            if (!HasCurrencyAmount(currency)) {
                return false;
            }
        }

        return true;
    }

    public bool SpendCost(CCostCurrencyProto cost) {
        if (cost == null) {
            return true;
        }

        // Checking every entry first keeps a cost from being partly taken when a later currency is
        // short.
        if (!CanAfford(cost)) {
            return false;
        }

        for (var i = 0; i < cost.Currencies.Count; i++) {
            var currency = cost.Currencies[i];
            if (!SpendCurrencyAmount(currency)) {
                CLog.Error("something went wrong spending {0}", cost);
                return false;
            }
        }

        return true;
    }

    public bool SpendCurrencyAmount(CCurrency currency) {
        if (currency == null) {
            return false;
        }

        var curCurrency = GetCurrency(currency.CurrencyType);
        if (curCurrency == null) {
            return false;
        }

        if (curCurrency.Amount < currency.Amount) {
            return false;
        }

        // Adjust receives the amount negated as an int, and the check above already keeps the
        // balance at or above zero.
        return curCurrency.Adjust(-(int)currency.Amount);
    }

    public bool AddCost(CCostCurrencyProto cost) {
        if (cost == null) {
            return true;
        }

        for (var i = 0; i < cost.Currencies.Count; i++) {
            AddCurrencyAmount(cost.Currencies[i]);
        }

        return true;
    }

    public bool AddCurrencyAmount(CCurrency currency) {
        if (currency == null) {
            return false;
        }
        
        var curCurrency = GetCurrency(currency.CurrencyType);
        if (curCurrency == null) {
            // A copy is stored, so the caller's object, such as a proto cost, is never changed by
            // later adjustments.
            mCurrencies.Add(new CCurrency(currency));
        } else {
            curCurrency.Adjust((int)currency.Amount);
        }
        
        return true;
    }

    public bool CanHackUnit(CUnit unit) {
        if (UsingVRPower) return false;
        if (unit == null) return false;
        if (NumDronesRemaining == 0) return false;
        if (!unit.CanBeHacked()) return false;

        return true;
    }

    public void HackUnit(CUnit unit) {
        if (!CanHackUnit(unit)) return;

        // Takes the first drone that is alive and not already hacking; if none qualifies, nothing
        // is sent and the count stays unchanged.
        for(int i = 0; i < mDrones.Count; i++) {
            if (mDrones[i].Dead) continue;
            if (mDrones[i].AbilityElement.IsRunningAbilityOfType<CAbilityHackCreep>()) continue;

            NumDronesRemaining--;
            mDrones[i].Controller.SetTarget(unit);
            mDrones[i].ActivateAllAbilities();
            break;
        }
    }

    public void DroneReturned() {
        NumDronesRemaining++;
    }
}
