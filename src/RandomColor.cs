/*
 * At start, gives each direct child's mesh renderer one random color. The color is set on two
 * properties through a per-renderer property block, so the shared material is left unchanged.
 */
using UnityEngine;

public class RandomColor : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{	
		foreach(Transform child in transform)
		{
			MeshRenderer actorRend =child.GetComponent<MeshRenderer>();
			Color tempCol = new Color(Random.Range(0.0f,1.0f), Random.Range(0.0f,1.0f),Random.Range(0.0f,1.0f));
			MaterialPropertyBlock propBlock = new MaterialPropertyBlock();
			propBlock.SetColor("_MainColor", tempCol);
			propBlock.SetColor("_AmbinetColor", tempCol);
			actorRend.SetPropertyBlock(propBlock);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
}
