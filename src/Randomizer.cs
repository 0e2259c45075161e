using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns copies of a prefab around this object or on a mesh, and registers each copy and its
/// children with the preloader.
/// </summary>
public class Randomizer : MonoBehaviour
{
    public GameObject itemToSpread; // Item prefab you want to spread.
    public int numItemsToSpawn = 10; // Number of items to spawn, duh.
    public float itemXSpread = 10f; // Horizontal distance to spread items.
    public float itemZSpread = 10f; // Vertical distance to spread items.
    public bool isspawned; // Spawned?
    public bool parent; // Parents these to whatever this game object is attached to??
    public bool alongmesh;
    public MeshFilter filter;
    public float normalweight;
    public bool randomrot;
    public float itemYSpread;
    public PreLoader p;
    public bool callonstart;
    void Awake()
    {
        // Needs an object named "Preloader" in the scene before Awake runs, otherwise this throws.
        p = GameObject.Find("Preloader").GetComponent<PreLoader>();
        if (callonstart)
        {
            SpreadItems();
        }
        
    }

    // Don't start until we're called...
    public void SpreadItems()
    {
        for (int i = 0; i < numItemsToSpawn; i++)
        {
            Vector3 spawnPos = Vector3.zero;
            if (alongmesh)
            {
                Vector3[] vertices = filter.sharedMesh.vertices;
                Vector3[] normals = filter.sharedMesh.normals;
                // Picks a random vertex. An empty mesh gives an index of 0 into an empty array and
                // throws.
                var vertexindex = UnityEngine.Random.Range(0, vertices.Length);
                // The vertex is pushed out along its normal by normalweight, then moved into world
                // space.
                spawnPos = filter.gameObject.transform.TransformPoint(vertices[vertexindex] + normals[vertexindex] * normalweight);
            }
            else
            {
                // Spawns 13 units below this object.
                spawnPos = new Vector3(Random.Range(-itemXSpread, itemXSpread) + transform.position.x, transform.position.y - 13f, transform.position.z + Random.Range(-itemZSpread, itemZSpread)); // Positions to spawn.
            }
            Quaternion newrot;
            if (!randomrot)
            {
                newrot = Quaternion.Euler(itemToSpread.transform.rotation.eulerAngles + spawnPos);
            }
            // Uses the prefab's own rotation; newrot and randomrot have no effect on the result.
            GameObject go = Instantiate(itemToSpread, spawnPos, itemToSpread.transform.rotation); // Make instantiations.
            if (parent)
            {
                go.transform.SetParent(this.transform);
            }
            // Every spawned object and all of its children are tracked in curgame.
            p.curgame.Add(go);
            List<Transform> ts = p.FindAllChildren(go.transform);
            for (int i2 = 0; i2 < ts.Count; i2++)
            {
                p.curgame.Add(ts[i2].gameObject);
            }
        }
        // Cleared after spawning, never set to true here.
        isspawned = false; // Only one ok!
    }
}
