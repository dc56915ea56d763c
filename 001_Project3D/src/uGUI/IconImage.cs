/*
 * Image that shows an icon from PrefabData chosen by id, where -1 hides the GameObject instead. A
 * hidden icon keeps its previous sprite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace uGUI
{
    public class IconImage : Image
    {
        public int ID = 0;
        public void Set(int id)
        {
            ID = id;
            if (ID == -1)
            {
                gameObject.SetActive(false);
                return;

            }
            else
            {
                sprite = PrefabData.GetIcon(id);
                gameObject.SetActive(true);
            }
        }
    }
}
