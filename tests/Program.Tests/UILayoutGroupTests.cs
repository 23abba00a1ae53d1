using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UILayoutGroupTests
{
    static GameObject Item()
    {
        GameObject item = new GameObject("item");
        item.AddComponent<LayoutElement>();
        return item;
    }

    [Fact]
    public void ItemsAreAddedSizedDeletedAndCleared()
    {
        EngineHost.Reset();
        UILayoutGroup group = new GameObject("list").AddComponent<UILayoutGroup>();
        group.item = Item();

        GameObject a = group.AddItem(120);
        GameObject b = group.AddItem();
        Assert.Equal(120, a.GetComponent<LayoutElement>().minWidth);
        Assert.Equal(-1, b.GetComponent<LayoutElement>().minWidth);
        Assert.Same(group.transform, a.transform.parent);

        group.DelItem(0);
        group.DelItem(5);
        Assert.Equal(new[] { b }, group.AllItem);
        EngineHost.Frame();
        Assert.True(a == null);

        group.ClearAllItem();
        Assert.Empty(group.AllItem);
        Assert.Equal(0, group.transform.childCount);
    }

    [Fact]
    public void FixedGroupBuildsItsItemsOnceAndIgnoresAddAndClear()
    {
        EngineHost.Reset();
        GameObject list = new GameObject("list");
        list.SetActive(false);
        UILayoutGroup group = list.AddComponent<UILayoutGroup>();
        group.item = Item();
        group.isFixed = true;
        group.Count = 3;
        list.SetActive(true);

        Assert.Equal(3, group.AllItem.Length);
        Assert.Null(group.AddItem());
        group.ClearAllItem();
        Assert.Equal(3, group.transform.childCount);
    }
}
