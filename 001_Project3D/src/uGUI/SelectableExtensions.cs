/*
 * Extension methods that read or write one direction of a Selectable's navigation. Navigation is a
 * struct, so each setter copies it, changes one target and assigns it back. GetUp and GetDown
 * follow the chain of targets in one direction and skip inactive objects.
 */
using UnityEngine;
using UnityEngine.UI;

/*----------------------------------------------------------------------
		uGUI
----------------------------------------------------------------------*/
namespace uGUI
{
	//----------------------------------------------------------------------
	// Selectable拡張メソッド
	//----------------------------------------------------------------------
    public static class SelectableExtensions
    {
        public static void SetLeft(this Selectable self, Selectable next)
        {
	        // Changing self.navigation in place would change only a copy; the write-back is what
	        // applies it.
	        var navigation = self.navigation;
	        navigation.selectOnLeft = next;
            self.navigation = navigation;
        }
        public static void SetRight(this Selectable self, Selectable next)
        {
	        var navigation = self.navigation;
	        navigation.selectOnRight = next;
            self.navigation = navigation;
        }
        public static void SetUp(this Selectable self, Selectable next)
        {
	        var navigation = self.navigation;
	        navigation.selectOnUp = next;
            self.navigation = navigation;
        }
        public static void SetDown(this Selectable self, Selectable next)
        {
	        var navigation = self.navigation;
	        navigation.selectOnDown = next;
            self.navigation = navigation;
        }

        public static Selectable GetUp(this Selectable self)
        {
	        Selectable next;
	        var navigation = self.navigation;
	        next = navigation.selectOnUp;

	        // Follows at most 10 links, which also ends a loop in the chain; returns null on a
	        // missing link or when no active target is found within that limit.
	        for (var i = 0; i < 10; i++)
	        {
		        if(next == null)
		        {
			        break;
		        }

		        // activeSelf checks only this object's own flag, not the flags of its parents.
		        if(next.gameObject.activeSelf)
		        {
			        return next;
		        }
		        next = next.navigation.selectOnUp;
	        }

	        return null;
        }
        public static Selectable GetDown(this Selectable self)
        {
	        Selectable next;
	        var navigation = self.navigation;
	        next = navigation.selectOnDown;

	        for (var i = 0; i < 10; i++)
	        {
		        if(next == null)
		        {
			        break;
		        }
		        if(next.gameObject.activeSelf)
		        {
			        return next;
		        }
		        next = next.navigation.selectOnDown;
	        }

	        return null;
        }
    }
}
