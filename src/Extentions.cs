/*
 * Unity helper extensions: converting vectors by adding or dropping z, a ground check that casts
 * rays down from colliders, and searches by name or tag over an object and its active descendants.
 * Component lookups take an includeInactive flag, and sibling lookups search the whole subtree of
 * the parent, which also contains the parent and the calling object. Each sibling lookup returns
 * null when the object has no parent.
 */
using UnityEngine;
using System.Collections.Generic;

public static class Extentions
{
	public static Vector3 ToVector3(this Vector2 obj)
	{
		return new Vector3(obj.x, obj.y, 0.0f);
	}
	
	public static Vector2 ToVector2(this Vector3 obj)
	{
		return new Vector2(obj.x, obj.y);
	}

	/// <summary>
	/// Trigger colliders are skipped. Each remaining collider casts a ray from its bounds centre
	/// for half its height plus 0.1, so a collider 2 units tall casts 1.1 units and reaches 0.1
	/// below its bottom. The first hit returns true.
	/// </summary>
	public static bool IsGrounded(this Rigidbody obj)
    {
        Collider[] obCols = obj.GetComponentsInChildren<Collider>();

        foreach (Collider col in obCols)
        {
            if (col.isTrigger)  //if it is a trigger it shouldn't stop you
                continue;

            float colliderHeight = col.bounds.extents.y;
            bool grounded = Physics.Raycast(col.bounds.center, Vector3.down, colliderHeight + 0.1f);

            if (grounded)
                return true;
        }

        return false;
    }
	
	#region FindChildrens
	/// <summary>
	/// GetComponentsInChildren lists the object itself first and skips inactive descendants, so the
	/// search can match the object's own name. It returns the first match in hierarchy order, or
	/// null when nothing matches.
	/// </summary>
	public static GameObject FindChild(this GameObject obj, string name)
	{
		List<Transform> list = new List<Transform>(obj.GetComponentsInChildren<Transform>());
		foreach(Transform trans in list)
		{
			if(trans.name == name)
			{
				return trans.gameObject;
			}
		}
		return null;
	}
	
	public static GameObject FindChildByTag(this GameObject obj, string tag)
	{
		List<Transform> list = new List<Transform>(obj.GetComponentsInChildren<Transform>());
		foreach(Transform trans in list)
		{
			if(trans.tag == tag)
			{
				return trans.gameObject;
			}
		}
		return null;
	}
	
	public static GameObject[] FindChildrenByTag(this GameObject obj, string tag)
	{
		List<GameObject> go = new List<GameObject>();
		List<Transform> list = new List<Transform>(obj.GetComponentsInChildren<Transform>());
		foreach(Transform trans in list)
		{
			if(trans.tag == tag)
			{
				go.Add(trans.gameObject);
			}
		}
		return go.ToArray();
	}
	#endregion
	
	#region GetComponentInChildren
	/// <summary>
	/// With includeInactive the first element of the inactive-inclusive array is returned, or null
	/// if the array is empty. Without it, the one-argument Unity call is used, and that call
	/// ignores inactive objects.
	/// </summary>
	public static T GetComponentInChildren<T>(this GameObject gameObject, bool includeInactive) where T : Component
	{
		if(includeInactive)
		{
			T[] collection = gameObject.GetComponentsInChildren<T>(true);
			if(collection.Length > 0)
			{
				return gameObject.GetComponentsInChildren<T>(true)[0];
			}
			return null;
		}
		
		return gameObject.GetComponentInChildren<T>();
	}
	
	public static T GetComponentInSiblings<T>(this GameObject gameObject, bool includeInactive) where T : Component
	{
		return GetComponentInSiblings<T>(gameObject.transform, includeInactive);
	}
	
	public static T[] GetComponentsInSiblings<T>(this GameObject gameObject, bool includeInactive) where T : Component
	{
		return GetComponentsInSiblings<T>(gameObject.transform, includeInactive);
	}
	
	public static T GetComponentInChildren<T>(this Transform transform, bool includeInactive) where T : Component
	{
		if(includeInactive)
		{
			T[] collection = transform.GetComponentsInChildren<T>(true);
			if(collection.Length > 0)
			{
				return transform.GetComponentsInChildren<T>(true)[0];
			}
			return null;
		}
		
		return transform.GetComponentInChildren<T>();
	}
	
	/// <summary>
	/// Searching from the parent means the result can be the parent's own component or the
	/// caller's, not only a true sibling's.
	/// </summary>
	public static T GetComponentInSiblings<T>(this Transform transform, bool includeInactive) where T : Component
	{
		Transform parent = transform.parent;
		if(parent == null)
		{
			return null;
		}
		else
		{
			return GetComponentInChildren<T>(parent, includeInactive);
		}
	}
	
	public static T[] GetComponentsInSiblings<T>(this Transform transform, bool includeInactive) where T : Component
	{
		Transform parent = transform.parent;
		if(parent == null)
		{
			return null;
		}
		else
		{
			return parent.GetComponentsInChildren<T>(includeInactive);
		}
	}
	
	public static T GetComponentInChildren<T>(this Component component, bool includeInactive) where T : Component
	{
		if(includeInactive)
		{
			T[] collection = component.GetComponentsInChildren<T>(true);
			if(collection.Length > 0)
			{
				return component.GetComponentsInChildren<T>(true)[0];
			}
			return null;
		}
		
		return component.GetComponentInChildren<T>();
	}
	
	public static T GetComponentInSiblings<T>(this Component component, bool includeInactive) where T : Component
	{
		Transform parent = component.transform.parent;
		if(parent == null)
		{
			return null;
		}
		else
		{
			return GetComponentInChildren<T>(parent, includeInactive);
		}
	}
	
	public static T[] GetComponentsInSiblings<T>(this Component component, bool includeInactive) where T : Component
	{
		Transform parent = component.transform.parent;
		if(parent == null)
		{
			return null;
		}
		else
		{
			return parent.GetComponentsInChildren<T>(includeInactive);
		}
	}
	#endregion
}
