/*
 * Swaps a tower preview's mesh among four variants, one for each hovered/selected combination. The
 * owning select button calls SetVisual every frame.
 */
using UnityEngine;

public class UITowerVisual : MonoBehaviour
{
	public Mesh TowerVisualDefault;
	public Mesh TowerVisualHovered;
	public Mesh TowerVisualSelected;
	public Mesh TowerVisualSelectedHovered;

	protected MeshFilter mMeshFilter;

	public void OnEnable()
	{
		// SetVisual does nothing until this lookup finds a MeshFilter among the children.
		mMeshFilter = GetComponentInChildren<MeshFilter>();
		SetVisual(false, false);
	}

	public void SetVisual(bool hovered, bool selected)
	{
		if (mMeshFilter == null)
		{
			return;
		}

		if (hovered)
		{
			if (selected)
			{
				// Assigning sharedMesh swaps in the mesh asset itself instead of creating a
				// per-instance mesh copy.
				mMeshFilter.sharedMesh = TowerVisualSelectedHovered;
			}
			else
			{
				mMeshFilter.sharedMesh = TowerVisualHovered;
			}
		}
		else if (selected)
		{
			mMeshFilter.sharedMesh = TowerVisualSelected;
		}
		else
		{
			mMeshFilter.sharedMesh = TowerVisualDefault;
		}
	}
}
