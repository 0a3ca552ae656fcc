/*
 * Extends the field as the runner advances. When the object named Runner enters this tile's
 * trigger, the tile behind is destroyed and a new tile is spawned 20 units further along z. The
 * new tile is either a copy of the parent or changeTile, and enemies may also be spawned.
 */
using UnityEngine;

public class FieldContinuity : MonoBehaviour {

	public GameObject previousTile;
	public GameObject changeTile;

	private bool processed = false;
	private PlayManager playManager;
	public int repeat = 1;

	public bool instantiateEnemies = true;

	// Use this for initialization
	void Start () {
		playManager = PlayManager.instance;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnTriggerEnter(Collider other) {

		if (other.gameObject.name == "Runner" && !processed) {
			Destroy(previousTile);

			GameObject lastObject = transform.parent.gameObject;

			GameObject nextInstance;
			// repeat counts the copies still to come: starting at 3, the parent is cloned twice
			// with the count handed down, then changeTile is placed.
			if((repeat -= 1) > 0)
			{
				nextInstance = Instantiate(lastObject, new Vector3(lastObject.transform.position.x, lastObject.transform.position.y, lastObject.transform.position.z + 20), Quaternion.identity) as GameObject;
				nextInstance.GetComponentInChildren<FieldContinuity>().repeat = repeat;
			}
			else
			{
				nextInstance = Instantiate(changeTile, new Vector3(lastObject.transform.position.x, lastObject.transform.position.y, lastObject.transform.position.z + 20), Quaternion.identity) as GameObject;
			}


			nextInstance.name = lastObject.name;

			FieldContinuity fieldContinuity = nextInstance.GetComponentInChildren<FieldContinuity>();
			// Links the new tile back, so its own trigger later destroys this one.
			fieldContinuity.previousTile = lastObject;

			if(fieldContinuity.instantiateEnemies)
			{
				playManager.InstantiateEnemies(lastObject.transform.position.z);
			}
		
			// Keeps a second entry into the trigger from spawning another tile.
			processed = true;
		}

	}

}
