/*
 * On Start, fills this object's Text with the entry for TextNumber, turning literal \n into line
 * breaks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using XLua;

[XLua.Hotfix ( HotfixFlag.Stateless)]
public class SetText : MonoBehaviour
{
    public int TextNumber;


    void Start()
    {
        GetComponent<Text>().text = TextContentMeta.GetText(TextNumber).Replace("\\n", "\n");
    }

}
