/*
 * Builds a fading copy of a hierarchy's meshes. Init clones each source MeshFilter with
 * alpha-capable material copies, Update lowers the shared alpha until the ghost destroys itself,
 * and OnDestroy frees the materials it made.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TrailGhost : MonoBehaviour 
{
	private int alphaId;
	private float alpha = 0.8f;
	private List<Material> mMats 	= new List<Material>();
	
	void Start()
	{
		alphaId 				= Shader.PropertyToID("_Alpha");
	}
	
	public void Init(Transform ghostParent)
	{
		transform.position 		= ghostParent.position;
		transform.eulerAngles 	= ghostParent.eulerAngles;
		transform.localScale 	= Vector3.one;
		MeshFilter[] mfs 		= ghostParent.GetComponentsInChildren<MeshFilter>();
		List<Material> realMats = new List<Material>();
		for (int i = 0; i < mfs.Length; i++)
		{
			GameObject go 		= new GameObject();
			go.transform.parent = transform;
			go.transform.position = mfs[i].gameObject.transform.position;
			go.transform.eulerAngles = mfs[i].gameObject.transform.eulerAngles;
			go.transform.localScale = mfs[i].gameObject.transform.lossyScale;
			MeshFilter mf 		= go.AddComponent<MeshFilter>();
			mf.sharedMesh 		= mfs[i].sharedMesh;
			MeshRenderer mr 	= mfs[i].GetComponent<MeshRenderer>();
			Material mat 		= null;
			// realMats and mMats stay parallel, so sources sharing a material share one copy;
			// three meshes on one material make one copy.
			int index 			= realMats.IndexOf(mr.sharedMaterial);
			if(index < 0)
			{
				realMats.Add(mr.sharedMaterial);
				mat 			= new Material(Shader.Find("Vector/Shadow-Alpha"));
				mat.CopyPropertiesFromMaterial(mr.sharedMaterial);
				mMats.Add(mat);
			}else
				mat 			= mMats[index];
			MeshRenderer newmr 	= go.AddComponent<MeshRenderer>();
			newmr.sharedMaterial = mat;
			newmr.receiveShadows = false;
			newmr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		}
	}
	
	void Update()
	{
		for (int i = 0; i < mMats.Count; i++)
		{
			mMats[i].SetFloat(alphaId, alpha);
		}
		// Alpha is applied before the decrease, so the first frame shows 0.8; at 2.4 per second
		// the ghost lasts about 0.33 s.
		alpha -= Time.deltaTime * 2.4f;
		if (alpha <= 0)
		{
			DestroyObject(gameObject);
		}
	}

	void OnDestroy()
	{
		// Materials made with new Material are not destroyed with the GameObject, so each copy is
		// destroyed here.
		for (int i = 0; i < mMats.Count; i++)
		{
			Destroy(mMats[i]);
		}
	}
}
