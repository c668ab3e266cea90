/*
 * Tracks which item codes lie in which of four floor quadrants as the player spawns, picks up,
 * drops and combines items, and sends "PlayerActed" when the settled arrangement changes.
 * CurrentState holds only items at rest. previousState is the snapshot that a change is measured
 * against, and ProspectiveState is a throwaway preview copy for a move or combination under
 * consideration. A dropped item joins CurrentState only when its landing coroutine, kept in
 * landings, sees its rigidbody sleep. Start must run before Reset, because Reset uses the items
 * list that Start creates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerState : MonoBehaviour
{
    public State CurrentState { get; private set; }

    public State ProspectiveState { get; private set; }

    public bool IsHoldingItem { get; private set; }

    public ParticleSystem combineEffect;

    public ParticleSystem resetEffect;

    private State previousState;

    private List<Item> items;

    private ItemCombiner combiner;

    private Dictionary<Item, Coroutine> landings;

    private void Start()
    {
        // Every spawned or combined item goes here so that Reset can destroy it later.
        items = new List<Item>();
        landings = new Dictionary<Item, Coroutine>();
        combiner = GetComponent<ItemCombiner>();
        Reset();
    }

    public void Reset()
    {
        CurrentState = new State();
        previousState = new State();

        items.ForEach(i =>
        {
            // Unity's bool conversion is false for destroyed objects, so items already destroyed
            // by a combination are skipped.
            if (i)
            {
                SpawnParticleEffect(i.AttachmentPoint, resetEffect);
                Destroy(i.gameObject);
            }
        });

        items.Clear();
    }

    private void ItemSpawned(Item item)
    {
        // A spawned item counts as held and stays out of CurrentState until it is dropped and
        // lands.
        items.Add(item);
        IsHoldingItem = true;
        item.PickedUp();
    }

    private void ItemPickedUp(Item item)
    {
        IsHoldingItem = true;

        // An item caught again before it landed is not in CurrentState yet: only its landing
        // stops, and previousState stays as it was.
        if (landings.Remove(item, out Coroutine landing))
        {
            StopCoroutine(landing);
            item.PickedUp();
            return;
        }

        // The snapshot is taken before removal, so dropping the item back into the same quadrant
        // compares equal and sends no message.
        previousState = DeepClone.Clone(CurrentState);

        int quadrant = GetQuadrant(item.AttachmentPoint);
        CurrentState.RemoveItem(item.Code, quadrant);

        item.PickedUp();
    }

    private void ItemMoved(Item item)
    {
        ProspectiveState = DeepClone.Clone(CurrentState);

        int quadrant = GetQuadrant(item.AttachmentPoint);
        // ProspectiveState previews the item at its current position without changing
        // CurrentState.
        ProspectiveState.AddItem(item.Code, quadrant);
    }

    private void ItemDropped(Item item)
    {
        IsHoldingItem = false;
        // The coroutine is stored so that ItemPickedUp can cancel it if the item is caught again
        // in mid-air.
        landings[item] = StartCoroutine(WaitForLandingCoroutine(item));
    }

    private IEnumerator WaitForLandingCoroutine(Item item)
    {
        Rigidbody body = item.GetComponent<Rigidbody>();

        while (!body.IsSleeping())
        {
            // An item below y = 0 has fallen off. It is destroyed rather than added, but if its
            // pick-up already changed CurrentState, that change is still reported.
            if (item.AttachmentPoint.y < 0)
            {
                landings.Remove(item);
                if (!CurrentState.Equals(previousState))
                {
                    SendMessage("PlayerActed");
                    previousState = DeepClone.Clone(CurrentState);
                }

                Destroy(item.gameObject);
                yield break;
            }

            yield return null;
        }

        // The loop exits only once the rigidbody sleeps, so the item is recorded where it came to
        // rest.
        landings.Remove(item);
        int quadrant = GetQuadrant(item.AttachmentPoint);
        CurrentState.AddItem(item.Code, quadrant);

        if (!CurrentState.Equals(previousState))
        {
            SendMessage("PlayerActed");
            previousState = DeepClone.Clone(CurrentState);
        }
    }

    private void CombineConsidered(List<Item> pair)
    {
        ProspectiveState = DeepClone.Clone(CurrentState);

        // pair holds exactly two items; the combined item takes item2's quadrant.
        var item1 = pair[0];
        var item2 = pair[1];

        int quadrant = GetQuadrant(item2.AttachmentPoint);
        ProspectiveState.RemoveItem(item2.Code, quadrant);

        // Codes merge by bitwise OR, so codes 1 and 4 would give 5.
        var newCode = item1.Code | item2.Code;
        ProspectiveState.AddItem(newCode, quadrant);
    }

    private void CombineAttempted(List<Item> pair)
    {
        var item1 = pair[0];
        var item2 = pair[1];
        IsHoldingItem = false;

        int quadrant = GetQuadrant(item2.AttachmentPoint);
        // The old code must be removed before AddType changes item2's code; afterwards item2.Code
        // is the combined code added back.
        CurrentState.RemoveItem(item2.Code, quadrant);

        item2.AddType(item1.type);
        CurrentState.AddItem(item2.Code, quadrant);

        // The combined item is placed at item2's position and tracked for Reset.
        items.Add(combiner.CreateCombinedItem(item1, item2, item2.AttachmentPoint));
        SpawnParticleEffect(item2.AttachmentPoint, combineEffect);

        // No equality check is made here, and previousState is left unchanged.
        SendMessage("PlayerActed");

        Destroy(item1.gameObject);
        Destroy(item2.gameObject);
    }

    private int GetQuadrant(Vector3 position)
    {
        // Quadrants: x<0 and z<0 give 0, x<0 and z>=0 give 1, x>=0 and z<0 give 2, otherwise 3.
        // For example, (1, 0, -2) gives 2.
        if (position.x < 0)
        {
            return position.z < 0 ? 0 : 1;
        }

        return position.z < 0 ? 2 : 3;
    }

    private void SpawnParticleEffect(Vector3 position, ParticleSystem prefab)
    {
        Instantiate(prefab.gameObject, position, prefab.transform.rotation);
    }
}
