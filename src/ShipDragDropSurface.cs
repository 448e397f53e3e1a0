/*
 * A numbered drop slot. Index 0 counts as unset, so Awake throws for it.
 */
using UnityEngine;

public class ShipDragDropSurface : MonoBehaviour {
  public int index;

  void Awake() {
    if(index == 0)//没有设置索引号
        throw new System.Exception("ShipDragDropSurface:  index error!  index:" + index);

  }
}
