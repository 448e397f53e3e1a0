/*
 * While enabled, registers this object as NGUI's UICamera fall-through target so clicks and drags
 * nothing else handles reach it; clicks fire "Event.BattleClickBlank", drags pan the battle
 * camera's map.
 */
using UnityEngine;


public class BattleBackGround : MonoBehaviour
{

    void OnEnable()
    {
        UICamera.fallThrough = gameObject;
    }

    void OnDisable()
    {
        UICamera.fallThrough = null;
    }

    void OnClick()
    {
        EventManager.Fire("Event.BattleClickBlank", new object[0]);
        OnClickBackground();
    }


    static void ProgramQuit(bool response, bool isCancel)
    {
        Application.Quit();
    }

    void OnDestroy()
    {
    }
    void OnClickBackground()
    {
    }

    void OnDrag()
    {
        if (BattleCamera.lastInst)
            BattleCamera.lastInst.OnMapDrag();
    }
}
