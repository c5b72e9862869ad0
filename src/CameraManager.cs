/*
 * Moves the camera to the target each frame, clamped so x never goes below left and y stays
 * between down and up, with z kept.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour
{
    private Camera mainCamera;
    [SerializeField] private Transform target;
    [SerializeField] private float up;
    [SerializeField] private float down;
    [SerializeField] private float left;
    // Start is called before the first frame update
    void Start()
    {
        mainCamera = GetComponent<Camera>();
    }

    // Update is called once per frame
    void Update()
    {
        var cameraX = target.position.x;
        var cameraY = target.position.y;
        // With left 0, down -2 and up 5, a target at (-3, 9) puts the camera at (0, 5).
        if (cameraX < left)
            cameraX = left;
        if (cameraY < down)
            cameraY = down;
        if (cameraY > up)
            cameraY = up;
        transform.position = new Vector3(cameraX, cameraY, transform.position.z);
    }
}
