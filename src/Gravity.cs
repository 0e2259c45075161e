/*
 * Turns a mesh into a set of gravity points. Awake averages groups of frequency world-space
 * vertices into origins. Update then adds each origin to, or removes it from, every being in
 * p.allbeings, depending on whether the being lies within that origin's radius. Beings hold the
 * origins and matching multiplier values in parallel lists. With fixedDirection set, no origins
 * are built; instead, beings within dradius of this object get fixedDir.
 */
using System.Collections.Generic;
using UnityEngine;

// vertex based gravity: groups the mesh's vertices into origins that pull nearby beings, including the players
public class Gravity : MonoBehaviour
{
    public MeshFilter filter;

    public Vector3[] vertices;
    public Vector3[] normals;
    public Vector3[] origins;
    public PreLoader p;

    public Collider[][] col;
    public float[] radius;
    public int count;
    public int bigcount;
    public int frequency;
    public float multiplier;
    public float dradius;

    public bool fixedDirection;
    public bool localdir;
    public Vector3 fixedDir;
    public bool visualize;
    public GameObject gravprefab;
    public bool isWater;
    public void Awake()
    {
        p = GameObject.Find("Preloader").GetComponent<PreLoader>();
        // Origins are computed once here, in world space, so they do not follow the object if it
        // moves later.
        if(!fixedDirection)
        {
            vertices = filter.sharedMesh.vertices;
            // This is integer division: 10 vertices with frequency 4 make 2 origins, each given
            // dradius as its radius.
            radius = new float[filter.sharedMesh.vertexCount / frequency];
            origins = new Vector3[filter.sharedMesh.vertexCount / frequency];
            // The loop runs one step past the last vertex so that the final group is averaged. The
            // break below stops it before it reads past the array.
            for(int i = 0; i <= filter.sharedMesh.vertexCount; i++)
            {
                if(count >= frequency && bigcount < origins.Length - 1 || i == filter.sharedMesh.vertexCount)
                {
                    radius[bigcount] = dradius;
                    // An origin is averaged when the next group starts, and the last one, which
                    // also takes the leftover vertices, once every vertex is added. For example,
                    // 10 vertices with frequency 4 give 2 origins: an average of four, and of six.
                    origins[bigcount] /= count;
                    if(visualize == true)
                    {
                        var inst = Instantiate(gravprefab, origins[bigcount], Quaternion.identity).transform;
                        inst.localScale *= radius[bigcount];
                        inst.SetParent(transform);
                    }
                    
                    
                    bigcount++;
                    count = 0;
                    
                    
                    
                    
                }
                if(i == filter.sharedMesh.vertexCount) break;
                // Vertices are moved to world space before summing, so origins are world
                // positions.
                vertices[i] = gameObject.transform.TransformPoint(vertices[i]);
                origins[Mathf.Clamp(bigcount, 0, origins.Length - 1)] += vertices[i];
                count++;
            }
           

            
           
            
        }
        
        if(localdir == true)
        {
            // fixedDir is given in local axes and turned into world space once, so (0, -1, 0)
            // becomes -transform.up.
            fixedDir = transform.right * fixedDir.x + transform.up * fixedDir.y + transform.forward * fixedDir.z;
        }
    }
private void Update() 
{   
    if(!fixedDirection)
    {
        for(int i = 0; i < origins.Length; i++)
        {

            
            for(int x = 0; x < p.allbeings.Count; x++)
            {
                if(p.allbeings[x])
                {
                    // A being beyond an origin's radius loses that origin. A being inside gains it
                    // only once, because Contains prevents duplicates.
                    if(Vector3.Distance(p.allbeings[x].transform.position, origins[i]) > radius[i])
                    {
                        if(p.allbeings[x].origins.Contains(origins[i]))
                        {
                            p.allbeings[x].origins.Remove(origins[i]);
                            // The tiny offset per origin index makes each origin's multiplier
                            // value distinct, so Remove by value takes out the entry added for
                            // this origin. For example, multiplier 2 at origin 3 is stored as
                            // 2.00003.
                            p.allbeings[x].multiplier.Remove(multiplier + 0.00001f * i);
                        }
                    }
                    else
                    {
                        if(!p.allbeings[x].origins.Contains(origins[i]))
                        {
                            p.allbeings[x].origins.Add(origins[i]);
                            p.allbeings[x].multiplier.Add(multiplier + 0.00001f * i);
                        }
                    }
                }
            }

        
        }
    }
    else
    {
        for(int x = 0; x < p.allbeings.Count; x++)
        {
            if(p.allbeings[x])
            {
                // The object itself is skipped, and any being within dradius gets this fixedDir
                // every frame.
                if(p.allbeings[x].gameObject != this.gameObject)
                {
                    if(Vector3.Distance(p.allbeings[x].transform.position, transform.position) < dradius)
                    {
                        p.allbeings[x].fixedDir = fixedDir;
                    }
                }
            }
            
        }
    }
    
    
    
        

}
    private void OnDrawGizmosSelected() 
    {
        if(!fixedDirection)
        {
            for(int i = 0; i < origins.Length; i++)
            {
                Vector3[] vertices = filter.sharedMesh.vertices;
                float[] radius = new float[filter.sharedMesh.vertexCount / frequency];
                Vector3[] origins = new Vector3[filter.sharedMesh.vertexCount / frequency];
                int count = 0, bigcount = 0;
                for(int x = 0; x < filter.sharedMesh.vertexCount; x++)
                {
                    
                    if(count >= frequency)
                    {
                        
                        radius[bigcount] = dradius;
                        origins[bigcount] /= count;
                        
                        bigcount++;
                        count = 0;
                        
                        
                        
                        
                    }
                    vertices[x] = gameObject.transform.TransformPoint(vertices[x]);
                    origins[Mathf.Clamp(bigcount, 0, origins.Length - 1)] += vertices[x];
                    count++;
                }
            }
        }
        else
        {
            // Fixed-direction zones show their dradius as a red wire sphere.
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(transform.position, dradius);
        }
        
    }

}
