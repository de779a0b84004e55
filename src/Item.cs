/*
 * A server-side pickup that heals the player who touches it, or removes itself when it overlaps
 * another item. Every time it is destroyed it lowers the shared item count that ItemSpawner uses
 * to decide when to spawn more.
 */
using Mirror;
using UnityEngine;

public class Item : NetworkBehaviour {
    public ItemType type;

    public enum ItemType
    {
        heal,
    }

    public int ValueStrenthInt;
    public float ValueStrengthFloat;

    void OnTriggerEnter2D(Collider2D collision) {
        // Collisions are handled only on the server, so each pickup is destroyed and counted once.
        if (isServer == false)
            return;

        if(type == ItemType.heal && collision.gameObject.CompareTag("Player"))
            {
            // The heal is sent as negative damage, for example ValueStrenthInt 20 becomes -20.
            collision.gameObject.GetComponent<PlayerData>().RpcDamage(-ValueStrenthInt, Vector2.zero, "Heal");
            NetworkServer.Destroy(gameObject);
            ItemSpawner.totalItems--;
        }
        else
        {
            // Two items that overlap remove each other, and each one lowers the count.
            if (collision.gameObject.CompareTag("Item"))
            {
                NetworkServer.Destroy(gameObject);
                ItemSpawner.totalItems--;
            }
        }
    }

}
