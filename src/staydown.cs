using UnityEngine;

/// <summary>
/// Pins itself to height y, then scatters random prefabs around itself once.
/// </summary>
public class staydown : MonoBehaviour
{
    public int numItemsToSpawn = 10; // Number of items to spawn, duh.
    public float itemXSpread = 10f; // Horizontal distance to spread items.
    public float itemZSpread = 10f; // Vertical distance to spread items.
    public float y;
    public GameObject[] itemsToSpread; // Item prefab you want to spread.
    public float itemYSpread;
    void Awake()
    {
        transform.position = new Vector3(transform.position.x, y, transform.position.z);
        for (int i = 0; i < numItemsToSpawn; i++)
        {
            SpreadItems();
        }
    }
    // Update is called once per frame
    void Update()
    {
       
    }

    // Don't start until we're called...
    void SpreadItems()
    {
        // An empty array throws here.
        int rand = Random.Range(0, itemsToSpread.Length);
        Vector3 spawnPos = new Vector3(Random.Range(-itemXSpread, itemXSpread) + transform.position.x, transform.position.y,transform.position.z + Random.Range(-itemZSpread, itemZSpread)); // Positions to spawn.
        // Tilted -90 on x.
        Instantiate(itemsToSpread[rand], spawnPos, Quaternion.Euler(
            -90, 0, 0)); // Make instantiations.
    }
}
