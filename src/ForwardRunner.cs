/*
 * Moves an enemy along negative z once the Runner is within activationDist, plays the tackle
 * crossfade within tackleDist, then stops updating; any trigger contact destroys it.
 */
using UnityEngine;

public class ForwardRunner : MonoBehaviour {

	private Transform target;
	public int activationDist = 10;
	public int tackleDist = 4;
	private bool tackled = false;
	private Animation anim;

	private Vector3 forward = new Vector3(0, 0, -1);

	public int moveSpeed = 4;


	// Use this for initialization
	void Start () {
		target = GameObject.Find("Runner").transform;
		anim = GetComponent<Animation> ();
	}

	void Update () {
		
		if (tackled == true) return;
		
		if (Vector3.Distance (transform.position, target.position) < activationDist) {
			// Faces a fixed direction rather than the target, so the path ignores sideways runner
			// movement.
			transform.LookAt(transform.position + forward);
					
			transform.position += forward * moveSpeed * Time.deltaTime;
		}

		if (Vector3.Distance (transform.position, target.position) < tackleDist) {
			anim.CrossFade("tackle");
			tackled = true;
		}
		
	}
	
	void OnTriggerEnter(Collider other) {
		Destroy (gameObject);
	}
}
