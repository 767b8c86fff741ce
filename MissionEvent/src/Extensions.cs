using UnityEngine;
public static class Extensions {
    // Detaches and destroys all of the parent's children.
    public static void DestroyAllChildren(this Transform transform) {
        while(transform.childCount > 0) {
            Transform child = transform.GetChild(0);
            // Destroy is deferred to frame end; detaching drops childCount now, ending the loop.
            child.SetParent(null);
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }
}
