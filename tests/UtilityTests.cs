/*
 * Checks three helpers with xunit facts: a pool filled by a factory that makes a fresh batch when
 * drained, a keyed store that drops null values on demand, and singleton accessors, including one
 * whose instance must survive scene loads through the inherited host.
 */
using System.Collections.Generic;
using Stubs;
using UnityEngine;
using Xunit;

public class UtilityTests : GameTest
{
    class Item { }

    [Fact]
    public void ObjectPoolPreFillsPopsPushesAndRefillsWhenEmpty()
    {
        int made = 0;
        var pool = new ObjectPool<Item>(2, () => { made++; return new Item(); });
        Assert.Equal(2, made);

        var first = pool.pop();
        pool.pop();
        Assert.Equal(2, made);
        // This is the third pop from a pool of two, so the pool is empty and makes two more,
        // taking made from 2 to 4.
        pool.pop();
        Assert.Equal(4, made);

        pool.push(first);
        // The next pop returns the item just pushed, not the one left from the refill.
        Assert.Same(first, pool.pop());
    }

    [Fact]
    public void ObjectPoolDictionaryFindsRemovesAndRefinesNulls()
    {
        var items = new ObjectPoolDictionary<int, Item>();
        var item = new Item();
        items.Add(1, item);
        items.Add(2, null);
        items.Add(3, new Item());

        Assert.Same(item, items.Find(1));
        Assert.Null(items.Find(9));
        Assert.True(items.Contains(2));
        Assert.True(items.ContainsObject(item));

        // This drops only key 2, whose value is null, so Count goes from 3 to 2.
        items.RefineNull();
        Assert.False(items.Contains(2));
        Assert.Equal(2, items.Count);

        items.Remove(1);
        // Removing the absent key 9 must not throw or change Count.
        items.Remove(9);
        Assert.False(items.ContainsObject(item));
        Assert.Equal(1, items.Count);
    }

    [Fact]
    public void SingletonGivesOneInstance()
    {
        Assert.Same(Singleton<List<int>>.instance, Singleton<List<int>>.instance);

        // Found in a scene before its own Awake ran: still set up, so it outlives the next load.
        UserDataManager found = null;
        Host.Scenes.Add(() =>
        {
            new GameObject("Progress", typeof(UserDataManager));
            found = Immortal<UserDataManager>.instance;
        });
        Host.LoadScene(2);
        Host.LoadScene(1);
        Assert.Same(found, Immortal<UserDataManager>.instance);
    }
}
