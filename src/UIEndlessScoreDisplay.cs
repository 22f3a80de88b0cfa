using UnityEngine;

/// <summary>
/// Responsible for displaying the highest score reached in endless on this map
/// </summary>
public class UIEndlessScoreDisplay : MonoBehaviour
{
	public string TargetMapProtoName;
	public GameObject VisualRoot;
	public TMPro.TextMeshPro ScoreText;

	void Start()
	{
		CProgressionElement progressionElement = CGame.Instance.Player.ProgressionElement;

		if (progressionElement != null)
		{
			CMapProgress mapProgress = progressionElement.GetMapProgress (TargetMapProtoName);

			if (mapProgress != null)
			{
				ScoreText.text = mapProgress.HighestEndlessScore.ToString ("N0");
				VisualRoot.SetActive (mapProgress.HighestEndlessScore > 0);
			}
		}
	}
}
