/*
 * Spawns random items at this spawner's position on the server, keeping the shared count below
 * MaxItems.
 */
using Mirror;
using System.Collections;
using UnityEngine;
public class ItemSpawner : NetworkBehaviour {

    public float spawnrate = 6f;
    public int MaxItems = 7;
    public GameObject[] spawnableItems;

    /// <summary>
    /// This count is static, so all spawners share it. Item lowers it when an item is destroyed.
    /// </summary>
    public static int totalItems;

    private void Update()
    {
        if (isServer == false)
            return;

        if(totalItems < MaxItems)
        {
            // The count goes up before the delayed spawn, so a pending spawn holds its slot and
            // Update doesn't start another coroutine every frame.
            totalItems++;
            StartCoroutine(WaitSpawn());
        }
    }

    IEnumerator WaitSpawn()
    {
        yield return new WaitForSeconds(spawnrate);
        Spawn(spawnableItems[Random.Range(0, spawnableItems.Length)]);
    }

    public void Spawn(GameObject Item) {
        NetworkServer.Spawn(Instantiate(Item, this.transform.position, Quaternion.Euler(Vector3.zero)));
    }
}
