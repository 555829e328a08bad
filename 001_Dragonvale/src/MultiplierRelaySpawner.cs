/*
 * Spawns explosion prefabs at a world point fixed once in Start: 30 pixels left of the screen's
 * right edge and 30 up, projected through a found Camera with z zeroed; each lives five seconds.
 */
using UnityEngine;

public class MultiplierRelaySpawner : MonoBehaviour {

	private Vector3 spawn_location;

	// Use this for initialization
	void Start () {
		spawn_location = calculateSpawnPos();
	}

	public void createExplosion (GameObject prefab) {

		GameObject new_explosion = (GameObject)Instantiate (prefab, spawn_location, Quaternion.identity);
		Destroy(new_explosion, 5.0f);
	}

	private Vector3 calculateSpawnPos() {
		float height = 30;
		float texture_width = 30;
		Vector3 pos = new Vector3(Screen.width - texture_width, height, -1f);
		Camera camera = FindObjectOfType<Camera>();
		Vector3 out_pos = camera.ScreenToWorldPoint(pos);
		out_pos = new Vector3(out_pos.x, out_pos.y, 0f);
		
		return out_pos;
	}
}
