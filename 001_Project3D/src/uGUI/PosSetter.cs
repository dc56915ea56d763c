/*
 * Asset holding layout records looked up by id. The first Get loads it from Resources at
 * "GrowthBoard/PosSetter" and caches it in a static field.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace uGUI
{
    public class PosSetter : ScriptableObject
    {
        static PosSetter main;

        public List<PosData> List;

        public static PosData Get(int id)
        {
            if (main == null)
            {
                main = Resources.Load<PosSetter>("GrowthBoard/PosSetter");
            }
            return main.List[id];
        }
    }

    [Serializable]
    public struct PosData
    {
        public Vector2 pos;
        public Vector2 size;
        public Vector2 add;

        /// <summary>
        /// These integer views cast the float fields, which truncates toward zero: a pos.x of 12.7
        /// gives 12, and -3.5 gives -3.
        /// </summary>
        public int x { get { return (int)pos.x; } }
        public int y { get { return (int)pos.y; } }
        public int w { get { return (int)size.x; } }
        public int h { get { return (int)size.y; } }

        public int ax { get { return (int)add.x; } }
        public int ay { get { return (int)add.y; } }
    }
}
