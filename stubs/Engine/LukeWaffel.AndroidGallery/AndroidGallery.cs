// Stand-in for the LukeWaffel AndroidGallery plugin (device photo picker): the picked photo is a blank texture.
using System;
using UnityEngine;

namespace LukeWaffel.AndroidGallery
{
    public class AndroidGallery
    {
        static readonly AndroidGallery instance = new AndroidGallery();
        public static AndroidGallery Instance { get { return instance; } }

        /// <summary>Opens the picker; the callback receives the chosen photo (here a blank 256x256 texture).</summary>
        public void AndroidRequire(Action<Texture2D> callback)
        {
            callback?.Invoke(new Texture2D(256, 256));
        }
    }
}
