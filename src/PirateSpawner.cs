/*
 * Keeps at most one pirate under spawnPoint. Spawning destroys the current pirate, then
 * instantiates a random prefab as a child of spawnPoint, at its position and rotation.
 */
using UnityEngine;

public class PirateSpawner : MonoBehaviour
{
    public static PirateSpawner instance;

    public GameObject[] piratePrefabs;
    public Transform spawnPoint;

    private GameObject currentPirate;

    private void Awake()
    {
        instance = this;
    }

    public void SpawnPirate()
    {
        if (currentPirate != null)
        {
            DestroyPirate();
        }

        // With no prefabs, the old pirate is already gone and nothing replaces it.
        if (piratePrefabs.Length == 0)
        {
            Debug.LogError("No pirate prefabs found!");
            return;
        }

        int randomIndex = Random.Range(0, piratePrefabs.Length);
        currentPirate = Instantiate(piratePrefabs[randomIndex], spawnPoint.position, spawnPoint.rotation, spawnPoint);
    }

    public void DestroyPirate()
    {
        if (currentPirate != null)
        {
            GameObject temp = currentPirate;
            // The field is cleared before DestroyImmediate, so currentPirate is null once this
            // returns.
            currentPirate = null;
            DestroyImmediate(temp, true);
        }
    }
}
