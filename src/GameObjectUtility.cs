/*
 * A lazily created singleton with helpers to instantiate prefabs, find named children and set
 * their active state, and measure an object's renderer bounds. GetBorderRect uses GetBounds and
 * projects the result through Camera.main into a rect measured from the middle of the screen.
 */
using UnityEngine;

public class GameObjectUtility
{
    static GameObjectUtility _instance;

    public static GameObjectUtility Instance {
        get {
            if (_instance == null) {
                _instance = new GameObjectUtility ();
            }
            return _instance;
        }
    }

    public GameObject CreateGameObject (string name, Transform parent = null, bool show = false)
    {
        // The prefab is loaded by Resources path. SetParent with false keeps the prefab's local
        // position, rotation and scale under the new parent, and the copy starts inactive unless
        // show is true.
        GameObject target = Object.Instantiate (Resources.Load (name)) as GameObject;
        if (parent != null && target != null) {
            target.transform.SetParent (parent, false);
        }

        if(target != null){
            target.SetActive (show);
        }
        return target;
    }

    public GameObject CreateGameObject (GameObject target, Transform parent = null, bool show = false)
    {
        GameObject go = GameObject.Instantiate (target);
        if (parent != null) {
            // This SetParent keeps the world transform. Local position and scale are then reset to
            // zero and one, so the copy sits at the parent's origin.
            go.transform.SetParent (parent);
        }
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        go.SetActive (show);
        return go;
    }

    public GameObject FindGameObjectInChildren (GameObject target, string name, bool show = false)
    {
        // Transform.Find follows only the given name or path below target, not the whole subtree.
        // The result is then shown or hidden according to show.
        GameObject child = target.transform.Find (name).gameObject;
        child.SetActive (show);
        return child;
    }

    public GameObject FindBindViewObj(ViewObjBinder binder, string name, bool show = false)
    {
        GameObject target = binder.GetBindObj(name);
        target.SetActive(show);
        return target;
    }

    public Rect GetBorderRect (GameObject obj)
    {
        Bounds bounds = GetBounds (obj, obj.transform.childCount>0);

        Vector3 maxScreen = Camera.main.WorldToScreenPoint (bounds.max);
        Vector3 minScreen = Camera.main.WorldToScreenPoint (bounds.min);

        // Example on a 1920x1080 screen: projected corners (860,440) and (1060,640) give centre
        // ((1920-1920)/2, (1080-1080)/2) = (0,0), the screen middle, and a size of 200x200.
        // Children are included only when the object has any.
        Vector3 center = (maxScreen + minScreen - new Vector3 (Screen.width, Screen.height)) / 2f;
        Vector3 size = maxScreen - minScreen;
        return new Rect (center.x, center.y, Mathf.Abs (size.x), Mathf.Abs (size.y));
    }

    public Bounds GetBounds (GameObject target, bool include_children = true)
    {

        Renderer[] renderers = target.gameObject.GetComponentsInChildren<Renderer> ();

        var target_pos = target.transform.position;
        // The box starts as a zero-size point at the object's position, so when children are
        // included the result always contains that position, even if every renderer lies
        // elsewhere.
        Bounds bounds = new Bounds (target_pos, Vector3.zero);


        if (include_children) {
            if (renderers.Length > 0) {
                foreach (Renderer renderer in renderers) {
                    if (renderer.gameObject.activeInHierarchy && renderer.enabled) {
                        if (renderer.bounds.size.magnitude < 100.0f) { //黑魔法：弄一个太大的包围盒会导致整体包围盒出问题，效果不好。
                            bounds.Encapsulate (renderer.bounds);
                        }
                    }
                }
            }
        } else {
            // Without children, the first Renderer found on the object or below it gives the box
            // on its own.
            var target_r = target.GetComponentInChildren<Renderer> ();
            if (target_r && target_r.gameObject.activeInHierarchy && target_r.enabled) {
                bounds = target_r.bounds;
            }
        }

        return bounds;
    }


}
