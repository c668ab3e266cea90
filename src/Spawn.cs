/*
 * Instantiates the item prefab at a position and suffixes each instance's name with a running
 * count starting at 0.
 */
using UnityEngine;

public class Spawn : MonoBehaviour
{
    public GameObject itemPrefab;

    private int count;

    public Item SpawnItem(Vector3 position)
    {
        GameObject spawn = Instantiate(itemPrefab, position, itemPrefab.transform.rotation);
        Item item = spawn.GetComponent<Item>();
        item.name += " " + count;
        count++;

        return item;
    }
}
