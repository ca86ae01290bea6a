// Harness helpers for the social screens: typing into a field, and tapping a button of the card that shows a text.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public sealed partial class GameRun
{
    /// <summary>Types text into the shown input field of that name.</summary>
    public void Type(string field, string text) { Assert.True(Until(() => Program.Type(field, text))); }

    /// <summary>Taps the button of that name nearest to the shown text (the one of its card or row), as soon as it can be tapped.</summary>
    public bool ClickIn(string text, string name)
    {
        return TapWhenInputOn(() => TapNear(text, name));
    }
    bool TapNear(string text, string name)
    {
        Text label = Engine.AllObjects().Select(o => o.GetComponent<Text>()).FirstOrDefault(t => t != null && t.text == text && t.gameObject.activeInHierarchy);
        for (Transform t = label?.transform; t != null; t = t.parent)
            foreach (Button b in t.GetComponentsInChildren<Button>())
                if (b.name == name) { b.onClick.Invoke(); return true; }
        return false;
    }
}
