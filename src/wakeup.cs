/*
 * On Awake, wakes every Rigidbody on any descendant so sleeping bodies start simulating at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class wakeup : MonoBehaviour
{
    void Start()
    {
        
    }
    void Awake()
    {
		List<GameObject> descendants = new List<GameObject>();
		// Passing true includes inactive children; the array also holds this object's own
		// transform, which the check below leaves out.
		Transform[] allChildren = GetComponentsInChildren<Transform>(true);
		foreach (Transform child in allChildren)
		{
			if (child != transform)
			{
				descendants.Add(child.gameObject);
			}
		}

		for(int i = 0; i < descendants.Count; i++)
		{
			// Descendants without a Rigidbody, such as plain meshes, are passed over.
			Rigidbody rb = descendants[i].GetComponent<Rigidbody>();
			if (rb != null)
			rb.WakeUp();
		}
    }     
}
