/*
 * Subclass of Unity's Scrollbar in the uGUI namespace that adds no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace uGUI
{
    public class ScrollBar : Scrollbar
    {
    }
}
