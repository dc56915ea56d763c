/*
 * Serializable plain data with an ID, a POINT type, a flag, counts, an icon ID, a title and a
 * text; it has no behavior of its own.
 */
using System;
using Boomlagoon.TextFx.JSON;
using static gameSystem;
using UnityEngine;
using UnityEngine.UI;
namespace uGUI
{

    [Serializable]
    public struct RebornData
    {
        public int ID;
        public POINT Type;
        public bool Kakin;
        public int Num;
        public int iconID;
        public string title;
        public string text;
        public int PosNum;
    }
}
