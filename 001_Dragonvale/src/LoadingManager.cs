/*
 * Turns on the PT2 logo when the loading scene starts.
 */
using UnityEngine;
using DarkTonic.MasterAudio;


public class LoadingManager : MonoBehaviour {

  public GameObject PT1_logo;
  public GameObject PT2_logo;

	// Use this for initialization
	void Start () {
    PT2_logo.SetActive(true);

	}
}
