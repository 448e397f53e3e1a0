/*
 * Tints an object's renderers on a highlight event and undoes the tint on cancel or destruction. A
 * highlight first cancels any previous one, then gives each qualifying child renderer a new blink
 * material that carries the original main texture, storing each original per renderer. Cancelling
 * destroys the created materials and restores the originals.
 */
using UnityEngine;
using System.Collections.Generic;

public class HighLighter : MonoBehaviour
{
	private GameObject 						mHighlighted_obj;
	private Dictionary<Renderer, Material> 	mHighlighted_mat = new Dictionary<Renderer, Material>();
	private string							mExcludeMatName;

	// Use this for initialization
	void Awake()
	{
	}
	
	void Start()
	{
		EventManager.Subscribe("Event.City.Highlight",      cbHighLight, false);
		EventManager.Subscribe("Event.City.CancelHighlight", cbCancelHighLight, false);
	}

	void Update()
	{
	}
	
	void OnDestroy()
	{
		EventManager.Unsubscribe("Event.City.Highlight", cbHighLight);
		EventManager.Unsubscribe("Event.City.CancelHighlight", cbCancelHighLight);
		// Restores the originals on destruction; the cancel handler does not use its argument.
		cbCancelHighLight(null);
	}

	void Callback(bool response, bool isCancel)
	{
	}

	void cbCancelHighLight(EventManager.ResponseData res)
	{
		if (mHighlighted_obj)
		{
			Renderer[] tRenderers = mHighlighted_obj.GetComponentsInChildren<Renderer>();
			foreach(Renderer tRenderer in tRenderers)
			{
				if (mHighlighted_mat.ContainsKey(tRenderer))
				{
					Destroy(tRenderer.sharedMaterial);
					tRenderer.sharedMaterial = mHighlighted_mat[tRenderer];
				}
			}
			mHighlighted_mat.Clear();
			mHighlighted_obj = null;
		}
	}

	void cbHighLight(EventManager.ResponseData res)
	{
		cbCancelHighLight(res);
		if (mExcludeMatName == null)
		{
			// Looked up once from the first GlowFlash found and then cached; renderers using that
			// material name are skipped.
			mExcludeMatName = Object.FindObjectOfType<GlowFlash>().glowMaterial.name;
		}

		// The target object comes from the second event data slot.
		GameObject tObj = res.data[1] as GameObject;
		Renderer[] tRenderers = tObj.GetComponentsInChildren<Renderer>();
		foreach(Renderer tRenderer in tRenderers)
		{
			Material tOrig = tRenderer.renderer.sharedMaterial;
			string tName = tOrig.shader.name;
			if (tOrig.name != mExcludeMatName &&
				!tName.Contains("/Tree ") &&
				!tName.Contains("/Water") &&
				!tName.Contains("/Additive ") &&
				!tName.Contains("/Transparent/"))
			{
				mHighlighted_mat[tRenderer] = tOrig;
				Material tMat = new Material(Shader.Find("SSW2/Blink2"));
				tMat.SetTexture("_MainTex", tOrig.GetTexture("_MainTex"));
				tRenderer.renderer.sharedMaterial = tMat;
			}
		}
		mHighlighted_obj = tObj;
	}
}
