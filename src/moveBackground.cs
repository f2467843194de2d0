/*
 * Scrolls the object 0.03 along x each fixed step, wrapping it from x 26 back to -6.
 */
using UnityEngine;

public class moveBackground : MonoBehaviour {

    void FixedUpdate()
    {
        transform.position = new Vector3(transform.position.x + 0.03f, transform.position.y, transform.position.z);
        if(transform.position.x>=26)
            transform.position = new Vector3(-6, transform.position.y, transform.position.z);
    }
}
