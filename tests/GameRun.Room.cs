// Harness helpers for the room editor: the room panel, and taps on one of several same-named objects (a slot's bubble, a tile).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public sealed partial class GameRun
{
    public MainUI Main => UnityEngine.Object.FindObjectOfType<MainUI>();
    public HouseView House => Main.m_HouseView;

    /// <summary>Taps the shown object of that name (or a clone of it) whose T matches, as a person taps one of several alike.</summary>
    public bool Tap<T>(string name, Func<T, bool> which) where T : Component
    {
        return TapWhenInputOn(() => TapFirst(name, which));
    }
    /// <summary>Taps at once, in this frame, as a tap quicker than a download lands.</summary>
    public static bool TapFirst<T>(string name, Func<T, bool> which) where T : Component
    {
        GameObject g = Engine.AllObjects().FirstOrDefault(o => (o.name == name || o.name == name + "(Clone)") && o.activeInHierarchy && o.GetComponent<T>() is T c && which(c));
        if (g == null) return false;
        g.GetComponent<Button>().onClick.Invoke();
        return true;
    }
    public GameObject Bubble(int slot) => Engine.AllObjects().First(o => o.name == "Bubble(Clone)" && o.GetComponent<HouseViewBubble>().m_index == slot);
    public bool TapBubble(int slot) => Tap<HouseViewBubble>("Bubble(Clone)", b => b.m_index == slot);
    public bool TapTile(string list, int id) => Tap<FurnitureGrid>(list + "Tile", g => g.m_id == id);

    /// <summary>Enters a mission's room as the mission info's button does, and waits until it shows.</summary>
    public void EnterRoom(int missionId)
    {
        Main.EnterMission(missionId);
        Assert.True(Until(() => House.transform.localScale == Vector3.one && Screen().Contains("Bubble(Clone)")));
    }

    /// <summary>Selects the slot (unless selected), taps the furniture's tile in the "Owned" or "Shop" list, waits until it stands there.</summary>
    public void Place(int slot, string list, int id)
    {
        if (House.CurrentSlot != slot) Assert.True(TapBubble(slot));
        Assert.True(TapTile(list, id));
        Assert.True(Until(() => !Bubble(slot).activeSelf));
    }
}
