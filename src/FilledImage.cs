/*
 * A UI Image subclass with no members of its own, marked as a stateless XLua hotfix target.
 */
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class FilledImage : Image
{
}
