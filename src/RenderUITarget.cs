/*
 * Shows a model's render from the scene's IconGenerator on this object's UITexture. Ships are
 * rendered once as static images, and other types keep rendering as animated.
 */
using UnityEngine;
public class RenderUITarget : MonoBehaviour {

  private IconGenerator iconGenerator;
  private UITexture texture;
  public Rect UV = new Rect(0,0.125f,1,0.75f);
	void Start ()
	{
	}

  public void addGameObject(ref GameObject go, string objname, string type) {
    if (!iconGenerator) 
    {
      iconGenerator = GameObject.Find("IconGenerator").GetComponent<IconGenerator>();
    }
    
    texture = GetComponent<UITexture> ();
    if (texture)
    {
      texture.enabled = true;
      iconGenerator.setTexture (ref texture, objname, ref go, type, type != "ship");
      if(type != "building")
        texture.uvRect = UV;
    }
  }
  public void releaseTexture(string name) {
    // Only lowers the shared count and hides the texture. IconGenerator frees the texture in a
    // later FixedUpdate.
    iconGenerator.releaseTexture(name);
    texture.enabled = false;
  }

  void OnGUI() {
  }
}
