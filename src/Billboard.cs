using UnityEngine;

/// <summary>
/// Turns toward the main camera every frame, with world down passed as the up hint.
/// </summary>
public class Billboard : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        transform.LookAt(Camera.main.transform.position, -Vector3.up);
    }
}
