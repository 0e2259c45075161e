using UnityEngine;

// picks a random enemy prefab and spawns it at this position
public class EnemySpawner : MonoBehaviour
{
    public GameObject[] itemsToPickFrom;
    public PreLoader p;

    private void Awake()
    {
        p = GameObject.Find("Preloader").GetComponent<PreLoader>();
        Pick();
    }

    void Pick()
    {
        int rand = Random.Range(0, itemsToPickFrom.Length);
        // Enemies are rotated -90 on x, which matches prefabs built lying flat.
        GameObject spawnedEnemy = Instantiate(itemsToPickFrom[rand], transform.position, Quaternion.Euler(-90, 0, 0));

        // Listed in p.curgame with the other level objects.
        p.curgame.Add(spawnedEnemy);
    }
}
