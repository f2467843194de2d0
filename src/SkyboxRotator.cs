/*
 * While on, sets skybox rotation to game time times the rate, e.g. 90 at 90 seconds with rate 1;
 * toggling off freezes it.
 */
using UnityEngine;

public class SkyboxRotator : MonoBehaviour {
    private bool _rotate;
    public float RotationPerSecond = 1;
    
	// Update is called once per frame
	protected void Update () { 
        if(_rotate)
            RenderSettings.skybox.SetFloat("_Rotation", Time.time * RotationPerSecond);
    }

    public void ToggleSkyboxRotation()
    {
        _rotate = !_rotate;
    }
}
