/*
 * On Awake, scatters a random number of random prefabs around this object and registers every
 * spawned object and each of its children in the Preloader's curgame list.
 */
using System.Collections.Generic;
using UnityEngine;

public class detach : MonoBehaviour
{
    public float y;

    public GameObject[] itemsToSpread;

    public int numItemsToSpawn;

    public int max;

    public float itemYSpread;

    public float itemXSpread = 10.0f;
    public float itemZSpread = 10.0f;

    public PreLoader p;
     void Awake()
    {
        p = GameObject.Find("Preloader").GetComponent<PreLoader>();
        // The integer range excludes max, so 0 to max minus 1 items are spawned.
        numItemsToSpawn = Random.Range(0,max);
        for (int i = 0; i < numItemsToSpawn; i++)
        {
            SpreadItems();
        }
    }
    void SpreadItems()
    {
        int itemIndexToSpawn = Random.Range(0, itemsToSpread.Length);
        // Items keep this object's height and are offset only on x and z, within their spread.
        Vector3 itemSpawnPosition = new Vector3(Random.Range(-itemXSpread, itemXSpread) + transform.position.x, transform.position.y, transform.position.z+ Random.Range(-itemZSpread, itemZSpread));
        var item = Instantiate(
            itemsToSpread[itemIndexToSpawn],
            itemSpawnPosition,
            Quaternion.Euler(-90f,0,0)
        );
        p.curgame.Add(item);
        // Children are added too, so that every object under the item is listed.
        List<Transform> itemchildren = p.FindAllChildren(item.transform);
        for (int s = 0; s < itemchildren.Count; s++) {
        p.curgame.Add(itemchildren[s].gameObject);
        }
    }
}
