/*
 * Plays a gacha result reveal and keeps a cursor over the revealed items. Init builds a GameObject
 * that carries the component and stores a draw origin and an opening effect ID. SetItemList fills
 * the item list. StartAnimation runs Animation, which draws the opening effect, then one effect
 * per item, and then calls EndAnimation to remove the matching particle systems. The cursor code
 * uses the list size and a layout where indices 0–3, 4–6 and 7 onward form three rows.
 */
namespace Gatya
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using static gameSystem;
    /// <summary>
    /// ガチャ演出オブジェクト
    /// <para>上に行くと左３つ下に行くと右3つ</para>
    /// </summary>
    public class Object : MonoBehaviour
    {
        /// <summary>
        /// アイテム配置設定
        /// </summary>
        private static readonly int[] offSetX =
        {
            0, 76, -76, 152, -152, 228, -228, 304, -304, 380, -380
        };

        /// <summary>
        /// エフェクト名
        /// </summary>
        public static readonly string[] efeName =
        {
            "ef266(Clone)",
            "ef267(Clone)",
            "ef268(Clone)",
            "ef269(Clone)",
            "ef270(Clone)",
            "ef271(Clone)",
        };

        private int m_select;
        /// <summary>
        /// Public fields on a MonoBehaviour are serialized, so values set in the Inspector replace
        /// these initializers.
        /// </summary>
        public int x = -9, y = -70, row = 132 ,row2 =67, cul = 76;//調整野郎
        int X, Y;

        int efeID;
        List<Item> list;
        bool isAnimation;
        public bool endAnimation;
        IEnumerator coroutine;
        public bool endFlag;
        public int key;

        public int GetResultPosX(int index, int center)
        {
            // Example with the defaults: index 5 is in the middle row, so col = 132 + 67 = 199,
            // and the result is center - 40.
            int col = index >= 4 ? (index >= 7 ? (index - 7) * row : (index - 4) * row + row2) : index * row;
            return x + col + center - 230;
        }

        public int GetResultPosY(int index, int center)
        {
            // This local row is the row number and hides the row field; with the defaults, index 5
            // gives r = 76 and a result of center + 82.
            int row = index >= 4 ? (index >= 7 ? 2 : 1) : 0;
            int r = row * cul;
            return y + r + center + cul;
        }
        public int select
        {
            get
            {
                return this.m_select;
            }
            set
            {
                this.m_select = value;
                // Out-of-range values wrap: past the end goes to 0, and below 0 goes to the last
                // item.
                if (this.m_select >= this.list.Count)
                {
                    this.m_select = 0;
                }
                if (this.m_select < 0)
                {
                    this.m_select = this.list.Count - 1;
                }
            }
        }
        public void MoveUp()
        {
            // Goes through the setter, so a result past the list end wraps to 0; with 11 items,
            // 0–3 go to 7–10 and 7 goes to 4.
            if (this.select == 7)
            {
                this.select = 4;
            }
            else if (this.select >= 0 && this.select <= 3)
            {
                this.select += 7;
            }
            else
            {
                this.select -= 4;
            }
        }
        public void MoveDown()
        {
            // With 11 items, 3 goes to 6, 7–10 go to 0–3, and other indices add 4.
            if (this.select == 3)
            {
                this.select = 6;
            }
            else if (this.select >= 7 && this.select <= 10)
            {
                this.select -= 7;
            }
            else
            {
                this.select += 4;
            }
        }
        public static Object Init(int x, int y, int efe)
        {
            var g = new GameObject();
            Object o = g.AddComponent<Object>();
            o.X = x;
            o.Y = y;
            o.efeID = efe;
            o.list = new List<Item>();
            return o;
        }

        public void SetItemList(Item item)
        {
            this.list.Add(item);
        }

        public GameLib app
        {
            get
            {
                return Glb.Wk.game_system.gameLibWork as GameLib;
            }
        }
        public void StartAnimation()
        {
            this.key = 1;
            this.coroutine = this.Animation();
            this.endFlag = false;
            StartCoroutine(this.coroutine);
        }
        public void EndAnimation()
        {
            StopCoroutine(this.coroutine);
            this.endAnimation = true;
            var effect = Resources.FindObjectsOfTypeAll<ParticleSystem>();
            var effs = effect.Where(x => efeName.Contains(x.name));
            // endFlag is set only when no matching effect is found; if effects are found, they are
            // destroyed and endFlag stays false.
            if (effs.ToList().Count() == 0) this.endFlag = true;
            foreach (var eff in effs) Destroy(eff.gameObject);
        }
        IEnumerator Animation()
        {
            // isAnimation is private and never cleared, so only the first run on an object draws
            // anything.
            if (this.isAnimation) yield break;
            this.isAnimation = true;
            var wait = new WaitForSeconds(.1f);
            Glb.Wk.game_system.DrawInit2D(this.app);
            Glb.Wk.game_system.Draw2D(this.app, this.efeID, this.X + offSetX[0], this.Y, 0);
            yield return new WaitForSeconds(3f);
            for (int i = 0; i < this.list.Count; i++)
            {
                Debug.Log("Create" + i);
                // After EndAnimation sets endAnimation, the remaining items are not drawn, but the
                // 0.1-second waits still run.
                if (!this.endAnimation) Glb.Wk.game_system.Draw2D(this.app, 267 + this.list[i].Rarity, this.X + offSetX[i], this.Y, 0);
                yield return wait;
            }
            yield return new WaitForSeconds(1.6f);
            EndAnimation();
        }
        public List<Item> GetList()
        {
            return this.list;
        }

        public void Destroy()
        {
            Destroy(this.gameObject);
        }

    }
    /// <summary>
    /// アイテムデータ
    /// </summary>
    public class Item
    {
        public readonly int Rarity;//レアリティ
        public readonly short ItemID;
        public string text;
        public Item(int rarity, int id)
        {
            this.Rarity = rarity;
            // In the default unchecked context this cast keeps only the low 16 bits.
            this.ItemID = (short)id;
        }

        public Item()
        {
        }
    }
}
