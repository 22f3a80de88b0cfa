/*
 * Holds a reference to one inventory item, assigned through Setup and exposed read-only through
 * Item.
 */
using UnityEngine;
using TMPro;

public class InventoryItemLink : MonoBehaviour
{
  //
  IInventoryItem   mItem;
  public IInventoryItem   Item
  {
    get { return mItem; }
  }
  //
  public void Setup(IInventoryItem item)
  {
    mItem = item;
  }

	
}
