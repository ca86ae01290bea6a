/*
 * Holds the cover texture that CoverImg sets and CoverMainPage displays.
 */
using UnityEngine;

public class CatchPicture : MonoBehaviour
{
    public static Texture CoverPic;
}
