using UnityEngine;

public class FollowsPlayer : MonoBehaviour {

	public GameObject player;
	private float cameraZOffset;

	// Use this for initialization
	void Start () {
		// The starting z becomes the fixed offset added to the player's z.
		cameraZOffset = transform.position.z;
	}
	
	// Update is called once per frame
	void Update () {
		
		// The camera holds still until the player's z is positive.
		if(player.transform.position.z > 0)
		transform.position = new Vector3(transform.position.x, transform.position.y, player.transform.position.z + cameraZOffset);
	}
}
