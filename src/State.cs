/*
 * Models an arrangement as four lists of integer item codes, one per quadrant, and generates
 * rituals: sequences of states where each differs from the last by one step. A step either adds a
 * new basic item to a random quadrant, moves an existing item to a different quadrant, or ORs two
 * different basic items into one code in the first item's quadrant. States are copied with
 * DeepClone before each step, so earlier states in a ritual stay unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class State
{
    public State()
    {
        // Indices 0 to 3 match the quadrant numbers from PlayerState.GetQuadrant.
        quads = new List<int>[4];

        for (int i = 0; i < 4; i++)
        {
            quads[i] = new List<int>();
        }
    }

    private List<int>[] quads;

    /// <summary>
    /// Both states are sorted in place first, so two states with the same codes per quadrant are
    /// equal whatever order they were added in.
    /// </summary>
    public bool Equals(State other)
    {
        Sort();
        other.Sort();

        for (int i = 0; i < 4; i++)
        {
            bool result = quads[i].SequenceEqual(other.quads[i]);

            if (!result)
            {
                return false;
            }
        }

        return true;
    }

    private void Sort()
    {
        for (int i = 0; i < 4; i++)
        {
            quads[i].Sort();
        }
    }

    public bool Empty
    {
        get
        {
            return Count == 0;
        }
    }

    public int Count
    {
        get
        {
            int result = 0;

            result += quads[0].Count;
            result += quads[1].Count;
            result += quads[2].Count;
            result += quads[3].Count;

            return result;
        }
    }

    private int GetRandomItem()
    {
        int quadrant;

        return GetRandomItem(out quadrant);
    }

    /// <summary>
    /// This retries random quadrants until one is non-empty, then removes and returns a random item
    /// from it; callers must add it back if they keep it. Each non-empty quadrant is equally
    /// likely, so an item alone in a quadrant is more likely to be picked than one among several.
    /// </summary>
    private int GetRandomItem(out int quadrant)
    {
        if (Empty)
        {
            Debug.LogError("Can't get item from empty state.");
        }

        while (true)
        {
            quadrant = UnityEngine.Random.Range(0, 4);

            if (quads[quadrant].Count > 0)
            {
                return GetRandomItem(quads[quadrant]);
            }
        }
    }

    private int GetRandomItem(List<int> quadrant)
    {
        int index = UnityEngine.Random.Range(0, quadrant.Count);
        int item = quadrant[index];
        quadrant.RemoveAt(index);

        return item;
    }

    public void AddItem(int item, int quadrant)
    {
        quads[quadrant].Add(item);
    }

    public bool RemoveItem(int item, int quadrant)
    {
        // List.Remove deletes only the first matching code, so duplicates in that quadrant remain.
        var result = quads[quadrant].Remove(item);

        if (!result)
        {
            Debug.LogError("Item not found in quadrant to remove.");
        }

        return result;
    }

    /// <summary>
    /// The list holds length + 1 states starting from an empty one; for example, length 3 gives 4
    /// states.
    /// </summary>
    public static List<State> CreateRitual(int length)
    {
        var result = new List<State>();

        result.Add(new State());

        for (int i = 1; i <= length; i++)
        {
            result.Add(CreateNextState(result[i - 1]));
        }

        return result;
    }
    /// <summary>
    /// Empty or single-item states always get a new item. With two or more items, half the time
    /// there is a move, otherwise up to ten combine attempts, falling back to a move if none
    /// succeeds.
    /// </summary>
    private static State CreateNextState(State current)
    {
        State next = DeepClone.Clone(current);

        if (current.Empty)
        {
            CreateNewMove(next);
        }
        else if (current.Count >= 2)
        {
            if (UnityEngine.Random.value < 0.5f)
            {
                CreateMove(next); 
            }
            else
            {
                bool success = false;

                for (int i = 0; i < 10; i++)
                {
                    success = TryCreateCombine(next);

                    if (success)
                    {
                        break;
                    }
                }

                if (!success)
                {
                    CreateMove(next);
                }
            }
        }
        else
        {
            CreateNewMove(next);
        }

        return next;
    }

    private static void CreateMove(State next)
    {
        if (next.Empty)
        {
            CreateNewMove(next);
        }
        else if (UnityEngine.Random.value < 0.25f)
        {
            CreateNewMove(next);
        }
        else
        {
            CreateExistingMove(next);
        }
    }

    /// <summary>
    /// Both items are taken out first. An invalid pair is restored, while a valid pair is replaced
    /// by one combined code, so Count drops by one.
    /// </summary>
    private static bool TryCreateCombine(State next)
    {
        if (next.Count < 2)
        {
            Debug.LogError("Need two items to combine.");
        }

        var first = next.GetRandomItem(out int quadrant1);
        var second = next.GetRandomItem(out int quadrant2);

        if (!ValidCombine(first, second))
        {
            next.AddItem(first, quadrant1);
            next.AddItem(second, quadrant2);
            return false;
        }

        var newCode = first | second;
        next.AddItem(newCode, quadrant1);

        return true;
    }

    private static void CreateNewMove(State next)
    {
        var item = Item.GetItemCode(GetRandomType());
        var quadrant = UnityEngine.Random.Range(0, 4);

        next.AddItem(item, quadrant);
    }

    private static void CreateExistingMove(State next)
    {
        if (next.Empty)
        {
            Debug.LogError("Need one items to move.");
        }

        var item = next.GetRandomItem(out int source);
        // Adding 1 to 3 modulo 4 always lands in another quadrant; for example, source 3 plus 2
        // gives 1.
        var destination = (source + UnityEngine.Random.Range(1, 4)) % 4;

        next.AddItem(item, destination);

        if (source == destination)
        {
            Debug.LogError("Source equals destination in move.");
        }
    }

    private static Item.Type GetRandomType()
    {
        int type = UnityEngine.Random.Range(0, 4);

        if (type == 0)
        {
            return Item.Type.Book;
        }
        else if (type == 1)
        {
            return Item.Type.Lizard;
        }
        else if (type == 2)
        {
            return Item.Type.Poison;
        }
        else
        {
            return Item.Type.Salt;
        }
    }

    /// <summary>
    /// A code is basic only if it equals one of the four single types, so combined codes never
    /// combine again.
    /// </summary>
    private static bool IsBasic(int itemCode)
    {
        var book = (int)Item.Type.Book;
        var poison = (int)Item.Type.Poison;
        var lizard = (int)Item.Type.Lizard;
        var salt = (int)Item.Type.Salt;

        return itemCode == book || itemCode == poison || itemCode == lizard || itemCode == salt;
    }

    public static bool ValidCombine(int item1, int item2)
    {
        var bothBasic = IsBasic(item1) && IsBasic(item2);
        var differentItems = item1 != item2;

        return bothBasic && differentItems;
    }
}
