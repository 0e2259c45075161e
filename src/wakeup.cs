using System.Collections.Generic;
using UnityEngine;

public class wakeup : MonoBehaviour
{
    void Start()
    {
        
    }
    void Awake()
    {
		List<GameObject> shit = new List<GameObject>();
		Transform[] allChildren = GetComponentsInChildren<Transform>(true);
		foreach (Transform child in allChildren)
		{
			if (child != transform)
			{
				shit.Add(child.gameObject);
			}
		}

		for(int i = 0; i < shit.Count; i++)
		{
			// Every descendant, inactive ones included, needs a Rigidbody, or this throws and
			// later children stay asleep.
			shit[i].GetComponent<Rigidbody>().WakeUp();
		}
    }     
}
