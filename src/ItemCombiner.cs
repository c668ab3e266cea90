/*
 * Maps the union of two items' type flags to one of six two-type prefabs and spawns it. The static
 * import lets Type and GetItemCode appear unqualified.
 */
using UnityEngine;
using static Item;

public class ItemCombiner : MonoBehaviour {
    public Item BookNewt;
    public Item BookPoison;
    public Item PoisonNewt;
    public Item SaltBook;
    public Item SaltNewt;
    public Item SaltPoison;

    public Item CreateCombinedItem(Item item1, Item item2, Vector3 position) {
        // Salt (2) with Poison (4) gives 6 and matches SaltPoison. Two items of one type give a
        // single bit and match nothing.
        int code = item1.Code | item2.Code;

        Item newPrefab = null;

        if(code == GetItemCode(Type.Book, Type.Lizard)) {
            newPrefab = BookNewt;
        } else if(code == GetItemCode(Type.Book, Type.Poison)) {
            newPrefab = BookPoison;
        } else if(code == GetItemCode(Type.Poison, Type.Lizard)) {
            newPrefab = PoisonNewt;
        } else if(code == GetItemCode(Type.Salt, Type.Book)) {
            newPrefab = SaltBook;
        } else if(code == GetItemCode(Type.Salt, Type.Lizard)) {
            newPrefab = SaltNewt;
        } else if(code == GetItemCode(Type.Salt, Type.Poison)) {
            newPrefab = SaltPoison;
        }
        
        if(newPrefab == null) {
            Debug.LogError("No combination found for items!");
            return null;
        }

        GameObject newObj = Instantiate(newPrefab.gameObject, position, newPrefab.transform.rotation);
        Item item = newObj.GetComponent<Item>();
        // Spawning puts the pivot at position, so this shifts the item until its centre of mass
        // sits there instead.
        item.SetPosition(position);
        return item;
    }
}
