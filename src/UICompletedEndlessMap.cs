using UnityEngine;

/// <summary>
/// Responsible for showing the HUD that displays how far you got on the current endless map attempt.
/// </summary>
public class UICompletedEndlessMap : MonoBehaviour
{
	public TMPro.TextMeshPro RoundsWavesLabel;
    public TMPro.TextMeshPro ScoreLabel;
	public GameObject NewRecordLabel;

	public void OnScoreShown(int score, bool newRecord)
	{
		CMap map = CGame.Instance.CurrentMap;
		int currentRound = map.CurrentRoundIndex;
		int currentWave = map.CurrentWaveIndex;
		int wavesPerRoundCount = map.Proto.Waves.Count;

        // This basically does this:
        // If a map has 10 waves
        // and you are on round 2 wave 3, then
        // you really did complete 13 waves, so reflect that

        int numCompletedWaves = currentRound * wavesPerRoundCount + currentWave;
        RoundsWavesLabel.text = string.Format("Wave {0}", numCompletedWaves+1);

        
        ScoreLabel.text = score.ToString("N0");

		if (NewRecordLabel != null)
		{
			NewRecordLabel.SetActive (newRecord);
		}
	}
}
