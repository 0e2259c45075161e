/*
 * Plays a preloaded texture array as a looping flipbook on one renderer, at ten frames per second,
 * setting each frame as base, main and emission map.
 */
using UnityEngine;
using UnityEngine.UI;

public class imgchanger : MonoBehaviour
{
	public Texture2D[] nxt;
	public float ind;
	public int folder;
	public int index=1;
	public PreLoader preload;
	public Material mat;
	public Renderer rend;

	void Start()
	{

		preload = GameObject.Find("Preloader").GetComponent<PreLoader>();
		nxt=preload.folder[folder];
		// Cloned so frame swaps change only this renderer, not the shared material asset.
		mat = Instantiate(mat);
        rend.material = mat;
	}

	void Update()
	{
		if(nxt.Length!=0){
		if(index<nxt.Length-1)//Play
		{
			ind += 10.0f*Time.deltaTime;
    		index=Mathf.Min((int)ind, nxt.Length-1);
		}else{
			ind=0;
			index=0;
		}
        Texture2D frame= nxt[index];
		rend.material.SetTexture("_BaseMap",frame);
        rend.material.SetTexture("_MainTex", frame);
        rend.material.SetTexture("_EmissionMap", frame);
	}}
}
