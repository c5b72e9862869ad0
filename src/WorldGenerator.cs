/*
 * Spawns platforms ahead of the camera as it moves right, each with at most one box, bonus or
 * elevator. Only the x of the newest platform is tracked.
 */
using UnityEngine;

public class WorldGenerator : MonoBehaviour
{
    [SerializeField] private Transform cameraPosition;
    [SerializeField] private GameObject platformPrefab;
    [SerializeField] private GameObject boxPrefab;
    [SerializeField] private GameObject[] bonusPrefabs;
    [SerializeField] private GameObject elevatorBonusPrefab;

    private float _lastGeneratedX = 1.5f;
    // Update is called once per frame
    void Update()
    {
        // Keeps adding platforms until the newest one is at least 10 units ahead of the camera.
        // From the starting 1.5 with the camera at 0, a first platform at x 10 ends the loop, but
        // one at 9 does not (0 > -1).
        while (cameraPosition.position.x > _lastGeneratedX - 10)
        {
            // Gaps are 7.5 to 10 units. The integer overload gives y from -4 to 1, since its
            // maximum is exclusive.
            var newX = Random.Range(_lastGeneratedX + 7.5f, _lastGeneratedX + 10f);
            var newY = Random.Range(-4, 2);
            Instantiate(platformPrefab, new Vector3(newX, newY, 0), Quaternion.identity);
            // One platform in three gets a box. Otherwise 3 in 10 get a bonus and 1 in 10 an
            // elevator, since bonusRoll runs from 0 to 9.
            var spawnRoll = Random.Range(0, 3);
            if (spawnRoll == 0)
            {
                // Boxes sit 3.7 to 4.2 above the platform, and bonuses 1.1 to 1.3 above it, both
                // within 2 units either side on x.
                Instantiate(boxPrefab, new Vector3(Random.Range(newX-2f, newX+2f), Random.Range(newY+3.7f, newY+4.2f), 0), Quaternion.identity);
            }
            else
            {
                int bonusRoll = Random.Range(0, 10);
                if(bonusRoll <3)
                    Instantiate(bonusPrefabs[Random.Range(0, bonusPrefabs.Length)], new Vector3(Random.Range(newX-2f, newX+2f), Random.Range(newY+1.1f, newY+1.3f), 0), Quaternion.identity);
                // Elevators sit 0.1 below the platform's y; rolls 3 to 8 spawn nothing.
                if(bonusRoll == 9)
                    Instantiate(elevatorBonusPrefab, new Vector3(Random.Range(newX-2f, newX+2f), newY-0.1f, 0), Quaternion.identity);
            }
            _lastGeneratedX = newX;
        }
    }
}
