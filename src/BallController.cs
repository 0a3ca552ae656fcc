using UnityEngine;

public class BallController : MonoBehaviour
{
    private GameObject hand;

    // Use this for initialization
    void Start()
    {

        // Looked up only once; a hand tagged later is never found.
        hand = GameObject.FindGameObjectWithTag("Hand");

    }

    // Update is called once per frame
    void Update()
    {

        // World pose copied every frame, so the ball follows without parenting.
        transform.position = hand.transform.position;
        transform.rotation = hand.transform.rotation;
    }
}
