// Harness help for the shop tests: tapping one of several same-named objects (list cells) by the text it shows.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public sealed partial class GameRun
{
    /// <summary>Taps the shown button or toggle named name whose own or parent's texts include text.</summary>
    public bool ClickWith(string name, string text)
    {
        return TapWhenInputOn(() => TapWith(name, text));
    }
    bool TapWith(string name, string text)
    {
        GameObject[] named = Engine.AllObjects().Where(o => o.name == name && o.activeInHierarchy).ToArray();
        GameObject g = named.FirstOrDefault(o => Shows(o.transform, text)) ?? named.FirstOrDefault(o => Shows(o.transform.parent, text));
        if (g == null) return false;
        if (g.GetComponent<Button>() is Button b && b.interactable) b.onClick.Invoke();
        else if (g.GetComponent<Toggle>() is Toggle t && t.interactable) t.isOn = !t.isOn;
        else return false;
        return true;
    }
    static bool Shows(Transform t, string text) { return t.GetComponentsInChildren<Text>().Any(x => x.text == text); }
}
