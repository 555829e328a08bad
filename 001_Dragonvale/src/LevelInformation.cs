using UnityEngine;

/************************************** 
 *** Level Information
 * This class is attached to a prefab that contains static level information, 
 * such as the wind arrow launch position.
 **************************************/
public class LevelInformation : MonoBehaviour {

	/// <summary>
	/// Viewport-independent position for the wind arrow launch, read by other scripts.
	/// </summary>
	public Vector2 wind_arrow_position;
	/// <summary>
	/// Number of missed shots before a mission is shown.
	/// </summary>
	public int missed_shots_to_show_mission;
}
