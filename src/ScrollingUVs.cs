/*
 * Scrolls a texture offset on one material of the renderer by uvAnimationRate per second.
 */
using UnityEngine;
 
public class ScrollingUVs : MonoBehaviour {
	public int materialIndex = 0;
	public Vector2 uvAnimationRate = new Vector2( 1.0f, 0.0f );
	public string textureName = "_MainTex";
	
	Vector2 uvOffset = Vector2.zero;

	void LateUpdate() 
	{
	    // The offset keeps advancing while the renderer is disabled.
	    uvOffset += ( uvAnimationRate * Time.deltaTime );
	    if(renderer.enabled)
	    {
		    renderer.materials[ materialIndex ].SetTextureOffset( textureName, uvOffset );
	    }
	}
}
