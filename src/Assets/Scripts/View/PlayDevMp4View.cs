/*
 * An empty component whose constructor does nothing and which holds no state.
 */
using UnityEngine;

public class PlayDevMp4View : MonoBehaviour {

	public PlayDevMp4View(){
	}
}
