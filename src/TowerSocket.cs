/*
 * A tower placement spot that handles commands from its child SelectableSocket. PlaceTower unlocks
 * a frozen socket by spending currency, upgrades an existing tower, or tries to place a new one;
 * SellTower and UpgradeTower pass on to CGame. The tower's CEntity is tracked through
 * OnTowerSpawned and OnTowerSold, and game cleanup clears it and restores the starting ice state.
 * Subscriptions are made in Start and removed in OnDestroy.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class TowerSocket : MonoBehaviour
{
  //
  protected SelectableSocket mSelectable;
  //
  public Vector3   SpawnPositionOffset   = new Vector3(0, 0.1f, 0);
  

  // when frozen, this object is a mix of both states!
  public bool         Frozen;
  public GameObject   IceObject;
  public GameObject   IceExplodePrefab;

  public GameObject   SellFXPrefab;
  public GameObject   UpgradeFXPrefab;

  protected CEntity   mTower;
  /// <summary>
  /// The inspector's Frozen value, captured in Awake so OnGameCleanup can restore it.
  /// </summary>
  protected bool      mStartedFrozen;
  //
  public CEntity Tower
  {
    get { return mTower; }
  }

  void Awake()
  {
    mStartedFrozen = Frozen;
  }

  void Start()
  {
    mSelectable = GetComponentInChildren<SelectableSocket>();
    if(mSelectable != null)
      mSelectable.SelectableActivatedHandler += OnSelectableActivated;

    // Subscribes to CGame's cleanup so the socket resets between games.
    CGame.Instance.GameCleanupHandler += OnGameCleanup;
  }

  void OnDestroy()
  {

    if(mSelectable != null)
      mSelectable.SelectableActivatedHandler -= OnSelectableActivated;


    // Mirrors Start's subscriptions.
    CGame.Instance.GameCleanupHandler -= OnGameCleanup;
  }

  public Vector3 GetSpawnPosition()
  {
    return transform.position + SpawnPositionOffset;
  }

  public void OnTowerSpawned(CEntity tower)
  {
    // A null tower is logged and leaves the current one unchanged.
    if(tower == null) {
      CLog.Error("tower is null");
      return;
    }
    mTower = tower;
  }
  public void OnTowerSold(CEntity tower)
  {
    // Only the tower this socket holds can be sold here; any other is ignored with a warning.
    if(tower != mTower) {
      CLog.Warn("wrong tower sold?");
      return;
    }
    mTower = null;
    TrashMan.spawn(SellFXPrefab, transform.position, Quaternion.identity);
  }
  public void OnTowerUpgraded(CEntity tower)
  {
    if(tower != mTower) {
      CLog.Warn("wrong tower upgraded?");
      return;
    }
    TrashMan.spawn(UpgradeFXPrefab, transform.position, Quaternion.identity);
  }

  void OnGameCleanup()
  {
    // Cleanup forgets the tower without any sell effect and refreezes the socket if it started
    // frozen.
    mTower = null;

    SetFrozen(mStartedFrozen);
  }

  /// <summary>
  /// Returns true for the three known commands, even when nothing changes, and false for any other
  /// command.
  /// </summary>
  bool OnSelectableActivated(Selectable selectable, string command)
  {
    if(string.Compare(command, "PlaceTower") == 0) {

      // A frozen socket only thaws: the cost is spent and the ice removed only if SpendCost
      // succeeds, and no tower is placed on the same activation.
      if(Frozen) {
        // spend gems
        CCostCurrencyProto   cost   = CGame.Instance.CurrentMap.Proto.SocketUnlockCost;
        if(CGame.Instance.Player.SpendCost(cost)) {
          // unlock this socket
          SetFrozen(false);
        }
      } else if(Tower != null) {
        
        // PlaceTower on an occupied socket becomes an upgrade.
        CGame.Instance.UpgradeTowerInSocket(this);

      } else {

        bool   placed   = CGame.Instance.TryPlaceTower(this);
        // A failed placement plays an error sound at the socket.
        if(placed == false) {

          MasterAudio.PlaySound3DAndForget("UI error cannot place tower", transform);

        }

      }
      return true;
    }
    else if(string.Compare(command, "SellTower") == 0) {
      // Selling an empty socket does nothing but still counts as handled.
      if(Tower != null) {
        CGame.Instance.SellTowerFromSocket(this);
      }
      return true;
    } else if(string.Compare(command, "UpgradeTower") == 0) {
      // Unlike PlaceTower, this doesn't check Tower first and passes the socket straight to CGame.
      CGame.Instance.UpgradeTowerInSocket(this);
      return true;
    }
    return false;
  }

  void SetFrozen(bool frozen)
  {
    // An unchanged state returns early, so the ice-burst effect only plays on an actual thaw.
    if(frozen == Frozen)
      return;

    Frozen = frozen;

    IceObject.SetActive(frozen);

    if(!frozen) {

      // The burst spawns at the ice object's own position, not the socket's.
      TrashMan.spawn(IceExplodePrefab, IceObject.transform.position, Quaternion.identity);

    }

  }


  public Vector3 GetFlyoutSpawnPosition()
  {
    // One unit above the socket.
    return transform.position + Vector3.up;
  }

}
