using UnityEngine;

// zavolá SoundController pro přehrání zvuku přistáni štítků potom co doběhl level
public class PlayStarLandSound : MonoBehaviour {

	/// <summary>
	/// Forwards to the static sound controller; it does nothing when no SoundController exists.
	/// </summary>
	public void playStarLandSound() { // zavolá SoundController pro přehrání zvuku přistáni štítků potom co doběhl level
        SoundController.playFinishedStarLand();
	}
}
