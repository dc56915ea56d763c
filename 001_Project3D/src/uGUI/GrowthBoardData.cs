/*
 * Loads the board asset, from the asset bundle when one is loaded and otherwise from Resources,
 * instantiates it, and returns all its boards flattened into one save array; in cheat mode it
 * first merges in live clear flags.
 */
using System.Linq;
using UnityEngine;

namespace uGUI
{
    public class GrowthBoardData : ScriptableObject
    {
        public Board[] Boards;
        public Sprite[] Sprites;
        public const string DATA_PATH = "GrowthBoard/GrowthBoardData";

        public static short[] InitData()
        {
            GrowthBoardData gD;
            if (GSYS.assetBundleResources != null)
            {
                gD = Instantiate(GSYS.assetBundleResources.LoadAsset(GSYS.getFileNameAssetBundleResources(DATA_PATH) + ".asset") as GrowthBoardData);
            }
            else
            {
                gD = Instantiate(Resources.Load<GrowthBoardData>(DATA_PATH));
            }
            if (GrowthBoardMenu.CheatMode)
            {
                // Zip pairs asset boards with live boards by index and stops at the shorter list;
                // only the clear flags of the first 120 nodes are copied before costs are
                // recomputed.
                var data = Glb.Wk.game_system.GetBoardDataALL();
                var d = gD.Boards.Zip(data, (data2, hensu2) => new { data = data2, hensu = hensu2 });
                var ret = new System.Collections.Generic.List<Board>();
                foreach (var i in d)
                {
                    var board = i.data;
                    for (int index = 0; index < 120; index++)
                    {
                        board.Nodes[index].ClearFlag = i.hensu.Nodes[index].ClearFlag;
                    }
                    board.SetCost();
                    ret.Add(board);
                }
                return ret.SelectMany(x => x.GetSaveData).ToArray();
            }
            return gD.Boards.SelectMany(x => x.GetSaveData).ToArray();
        }
    }
}
