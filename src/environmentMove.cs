using UnityEngine;

public class environmentMove : MonoBehaviour {
    public int speed;
    public int destroyX;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Moves along local forward but destroys on world x, so forward must lower x.
        transform.Translate(Vector3.forward * Time.deltaTime * speed);
        if (transform.position.x < destroyX)
            Destroy(transform.gameObject);
	}
}
