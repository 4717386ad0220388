/*
 * Serializable record holding a banner's name, URL and Sprite.
 */
using System;
using UnityEngine;

namespace Assets.SimpleSlider.Scripts
{
    [Serializable]
    public class Banner
    {
        public string Name;
        public string Url;
        public Sprite Sprite;
    }
}
