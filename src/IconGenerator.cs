/*
 * Renders 3D models into temporary render textures that are shown on NGUI UITextures, and caches
 * one texture per key. setTexture either reuses a cached texture and raises its use count, or
 * builds a new stage. A stage is a camera under this object that draws only layer 9 into a fresh
 * temporary texture, with the model placed in front of it. FixedUpdate renders each flagged stage,
 * destroys the stages of static models after their render while keeping the texture, and frees any
 * texture whose count has dropped below one through releaseTexture. The textures, stages, counts,
 * is_render and is_animated dictionaries all share the same key.
 */
using UnityEngine;
using System.Collections.Generic;

public class IconGenerator : MonoBehaviour {
  public int targetTextureWidth = 256;
  public int targetTextureHeight = 256;
  public int targetTextureDepth = 8;
  public int targetTextureAntiAliasing = 1;
  public Vector3 buildingLocalRotation = Vector3.zero;
  Vector3 startPosition = Vector3.zero;
  /// <summary>
  /// Distance along x between successive stages. Every staged model sits on the same layer, so this
  /// spacing keeps other stages' models out of each camera's view.
  /// </summary>
  float gap = 2000f;
  int layer = 9;

  Dictionary<string, RenderTexture> textures = new Dictionary<string, RenderTexture>();

  Dictionary<string, Camera> stages = new Dictionary<string, Camera>();
  Dictionary<string, int> counts = new Dictionary<string, int>();
  Dictionary<string, bool> is_render = new Dictionary<string, bool>();
  Dictionary<string, bool> is_animated = new Dictionary<string, bool>();
  private List<string> temp_list = new List<string>();

  void Start() {
  }

  /// <summary>
  /// Releases every cached texture when this component goes away, whatever its count.
  /// </summary>
  void OnDestroy() {
    foreach(var pair in textures) {
      RenderTexture.ReleaseTemporary(pair.Value);
    }
  }

  void Update() {
  }

  void FixedUpdate () {

    // Keys are gathered in temp_list and removed after the loop, because a Dictionary cannot be
    // changed while it is being enumerated.
    temp_list.Clear();
    foreach(var pair in is_render) {
      if (pair.Value) {
        stages[pair.Key].Render();
        // A static model needs just this one render. Its camera object, and the model parented
        // under it, are destroyed, while the texture stays cached for reuse.
        if(!is_animated[pair.Key]) {
          temp_list.Add(pair.Key);
        }
      }
    }
    foreach(var key in temp_list) {
      Destroy(stages[key].gameObject);
      stages.Remove(key);
      is_render.Remove(key);
    }

    temp_list.Clear();
    // A count below one means every user has released the texture. For example, two setTexture
    // calls for one key give a count of 2, two releaseTexture calls bring it to 0, and the texture
    // is freed here on the next fixed step.
    foreach(var pair in counts) {
      if(pair.Value < 1) {
        temp_list.Add(pair.Key);
      }
    }

    foreach(var key in temp_list) {
      RenderTexture.ReleaseTemporary(textures[key]);
      textures.Remove(key);
      // Only animated stages can still exist here, because static ones were destroyed after their
      // render.
      if(stages.ContainsKey(key)) {
        Destroy(stages[key].gameObject);
        stages.Remove(key);
      }
      is_render.Remove(key);
      counts.Remove(key);
    }
  }

  /// <summary>
  /// When the key already exists, the new model is destroyed and the cached texture is reused with
  /// its count increased. The key is the model name with "True" or "False" appended, so the same model
  /// animated and static gives two separate textures.
  /// </summary>
  public void setTexture(ref UITexture ui, string modelName, ref GameObject go, string type, bool is_animate = false) {
    if(type != "building")
      ui.uvRect = new Rect(0,0.125f,1,0.75f);
    string key = modelName + is_animate.ToString();
    if (textures.ContainsKey(key)) {
      Destroy(go);
      ui.mainTexture = textures[key];
      counts[key]++;
    } else {
      generateTexture(ref ui, key, ref go, type);
      is_animated[key] = is_animate;
    }
  }

  /// <summary>
  /// Walks the hierarchy depth-first and sets each object's layer, so every part of the model
  /// matches the stage camera's culling mask.
  /// </summary>
  private void SetLayerRecursively(GameObject obj, int newLayer)
  {
    if (null == obj)
    {
      return;
    }
    
    obj.layer = newLayer;
    
    foreach (Transform child in obj.transform)
    {
        if (null == child)
        {
            continue;
        }
      SetLayerRecursively(child.gameObject, newLayer);
    }
  }

  void generateTexture(ref UITexture ui, string key, ref GameObject go, string type = "ship") {
    var stage = new GameObject();
    stage.name = go.name;
    stage.transform.parent = this.transform;
    stage.transform.localPosition = startPosition;
    // Each stage takes the current startPosition and then moves it on by gap, so stages sit at 0,
    // 2000, 4000 and so on along x.
    startPosition.x += gap;

    var stageCamera = stage.AddComponent<Camera>();
    stageCamera.clearFlags = CameraClearFlags.SolidColor;
    stageCamera.backgroundColor = Color.clear;
    // Only bit 9 is set, so this camera draws layer 9 and nothing else. The clear background
    // leaves the area around the model transparent in the UI.
    stageCamera.cullingMask = 1 << layer;

    RenderTexture rt = RenderTexture.GetTemporary(
    targetTextureWidth,
    targetTextureHeight,
    targetTextureDepth,
    RenderTextureFormat.Default,
    RenderTextureReadWrite.Linear,
    targetTextureAntiAliasing);
    rt.filterMode = FilterMode.Point;
    
    stageCamera.targetTexture = rt;
    stageCamera.targetTexture.Create();
    ui.mainTexture = rt;

    go.transform.parent = stage.transform;
    // Buildings get a narrower field of view and a distance chosen by name prefix. Every other
    // type shares one fixed pose.
    if(type == "building") {
      stageCamera.fieldOfView = 25.0f;
      if(go.name.StartsWith("Space_")){
      go.transform.localPosition = new Vector3(0, -12, 500);
      }else if(go.name.StartsWith("CityHall_")){
      go.transform.localPosition = new Vector3(0, -13, 140);
      }else if(go.name.StartsWith("SFacilities_")){
      go.transform.localPosition = new Vector3(0, -5, 150);
      }else{
      go.transform.localPosition = new Vector3(0, -10, 90);
      }
      go.transform.localScale = Vector3.one;
      go.transform.localRotation = Quaternion.Euler(buildingLocalRotation);
      //build
      Transform clipBoard = go.transform.Find("ClipBoard");
      if(clipBoard) {
        clipBoard.gameObject.SetActive(true);
      }
    } else {
      stageCamera.fieldOfView = 52.0f;
      go.transform.localPosition = new Vector3(0, 15, 355);
      go.transform.localScale = Vector3.one;
      go.transform.localRotation = new Quaternion(-0.3f, 0.7f, -0.3f, 0.7f);
    }
    // Runs after the model is parented to the stage, so the whole hierarchy ends up on the
    // camera's layer.
    SetLayerRecursively(go, layer);

    // A new entry starts with one user and is flagged so it renders on the next FixedUpdate.
    textures[key] = rt;
    stages[key] = stageCamera;
    counts[key] = 1;
    is_render[key] = true;
  }

  /// <summary>
  /// Only lowers the count and reports whether it fell below one. The texture itself is freed later
  /// in FixedUpdate. A key that was never added throws.
  /// </summary>
  public bool releaseTexture(string name) {
    counts[name]--;
    if(counts[name] < 1) {
      return true;
    }
    return false;
  }
}
