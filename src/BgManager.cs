/*
 * Each frame, keeps the living background centred on the camera's x and snaps the dead background
 * to the nearest multiple of 13.5.
 */
using UnityEngine;

public class BgManager : MonoBehaviour
{
    [SerializeField] private Transform bgAlive;
    [SerializeField] private Transform cameraT;
    [SerializeField] private Transform bgDead;

    void Update()
    {
        bgAlive.position = new Vector3(cameraT.position.x, bgAlive.position.y, bgAlive.position.z);
        // A camera at x 20 gives Round(1.48) = 1, so x 13.5.
        bgDead.position = new Vector3(Mathf.Round(cameraT.position.x/13.5f)*13.5f, bgDead.position.y, bgDead.position.z);
    }
}
