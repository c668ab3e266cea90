/*
 * Unit tests for the ritual rules: State equality, which items may combine, item codes as bit
 * flags, the deep copy helper, and that each generated ritual step is one legal act from the one
 * before. Next lists every state one act away by cloning the state and trying every add, move and
 * combine, and the ritual test looks for each step among them. Only the ItemCombiner test starts
 * the game through Play, so that it can make real items from the scene's Spawn objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;
using Object = UnityEngine.Object;

public class RuleTests {
    /// <summary>
    /// The four basic codes, one bit each; a combined item carries the OR of two of them.
    /// </summary>
    static readonly int[] basic = { 1, 2, 4, 8 };

    /// <summary>
    /// Adds the pairs in order, so a pair listed twice gives two items.
    /// </summary>
    static State With(params (int code, int quadrant)[] items) {
        var state = new State();
        foreach (var (code, quadrant) in items) {
            state.AddItem(code, quadrant);
        }
        return state;
    }

    [Fact]
    public void StatesAreEqualWithTheSameCodesPerQuadrantInAnyOrder() {
        Assert.True(With((1, 0), (8, 0), (2, 3)).Equals(With((2, 3), (8, 0), (1, 0))));
        Assert.False(With((1, 0)).Equals(With((1, 1))));
        Assert.False(With((1, 0)).Equals(With((1, 0), (1, 0))));
    }

    [Fact]
    public void OnlyTwoDifferentBasicItemsCombine() {
        Assert.True(State.ValidCombine(1, 8));
        Assert.False(State.ValidCombine(4, 4));
        // 3 is already a combined code, so combining it again is refused.
        Assert.False(State.ValidCombine(3, 4));
    }

    // Every state one legal act away: a new basic item, a move to another quadrant, or a combine of two
    // different basic items into the first one's quadrant.
    static IEnumerable<State> Next(State from) {
        for (int q = 0; q < 4; q++) {
            foreach (var code in basic) {
                // Each candidate starts from its own clone, so from is never changed between
                // yields.
                var added = DeepClone.Clone(from);
                added.AddItem(code, q);
                yield return added;
            }
            // Every code from 1 to 15 is tried, basic or combined. RemoveItem fails where that
            // code is not in q, and a move to the same quadrant is skipped.
            for (int code = 1; code < 16; code++) {
                for (int to = 0; to < 4; to++) {
                    var moved = DeepClone.Clone(from);
                    if (to != q && moved.RemoveItem(code, q)) {
                        moved.AddItem(code, to);
                        yield return moved;
                    }
                }
            }
            foreach (var a in basic) {
                foreach (var b in basic.Where(b => b != a)) {
                    for (int qb = 0; qb < 4; qb++) {
                        var combined = DeepClone.Clone(from);
                        if (combined.RemoveItem(a, q) && combined.RemoveItem(b, qb)) {
                            // For example, codes 1 and 8 become one item with code 9, placed in q.
                            combined.AddItem(a | b, q);
                            yield return combined;
                        }
                    }
                }
            }
        }
    }

    [Fact]
    public void EachRitualStepIsANewItemAMoveOrACombine() {
        Capture(() => {
            for (int seed = 0; seed < 12; seed++) {
                // Seeding before CreateRitual(6) makes each of the twelve rituals repeatable; six
                // steps give seven states, starting from the empty table.
                UnityEngine.Random.InitState(seed);
                var ritual = State.CreateRitual(6);
                Assert.Equal(7, ritual.Count);
                Assert.True(ritual[0].Empty);
                for (int i = 1; i < ritual.Count; i++) {
                    Assert.True(Next(ritual[i - 1]).Any(s => s.Equals(ritual[i])), $"seed {seed}, step {i}");
                }
            }
        });
    }

    [Fact]
    public void ItemCodesAreTheFlagsOfTheirTypes() {
        Assert.Equal(9, Item.GetItemCode(Item.Type.Lizard, Item.Type.Book));
        Assert.Equal(4, Item.GetItemCode(Item.Type.Poison, Item.Type.Poison));
        Assert.Equal(0, Item.GetItemCode());
    }

    [Fact]
    public void ItemCombinerMakesEachOfTheSixPairsAndNothingForABadPair() {
        Main();
        var combiner = Object.FindObjectOfType<ItemCombiner>();
        var items = Object.FindObjectsOfType<Spawn>().Select(s => s.SpawnItem(new Vector3(0, 5, 0))).ToArray();
        Engine.Frame();
        var made = new List<Item>();
        for (int i = 0; i < 4; i++) {
            for (int j = i + 1; j < 4; j++) {
                // Each pair is passed as (j, i). The expected codes follow the spawns' order:
                // 1|2=3, 1|4=5, 1|8=9, 2|4=6, 2|8=10, 4|8=12.
                var item = combiner.CreateCombinedItem(items[j], items[i], new Vector3(1, 2, 1));
                Assert.Equal(new Vector3(1, 2, 1), item.AttachmentPoint);
                made.Add(item);
            }
        }
        Engine.Frame();
        Assert.Equal(new[] { 3, 5, 9, 6, 10, 12 }, made.Select(m => m.Code));
        Assert.Equal(6, made.Select(m => m.name).Distinct().Count());

        var output = Capture(() => {
            Assert.Null(combiner.CreateCombinedItem(items[1], items[1], Vector3.zero));
            // Both bad pairs give null and one error line each: the same item twice, and a
            // combined item (code 3) with a basic one.
            Assert.Null(combiner.CreateCombinedItem(made[0], items[2], Vector3.zero));
        });
        Assert.Equal(2, Count(output, "error: No combination found for items!"));
    }

    [Serializable]
    class Holder {
        public List<int> values = new List<int> { 1 };
    }

    class NotSerializable { }

    [Fact]
    public void DeepCloneCopiesDeeplyAndRefusesTypesThatCannotBeSerialized() {
        var original = new Holder();
        var copy = DeepClone.Clone(original);
        copy.values.Add(2);
        Assert.Equal(new[] { 1 }, original.values);
        Assert.Null(DeepClone.Clone<Holder>(null));
        Assert.Throws<ArgumentException>(() => DeepClone.Clone(new NotSerializable()));
    }
}
