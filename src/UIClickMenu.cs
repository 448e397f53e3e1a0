/*
 * A pop-up menu whose Refresh call toggles it on or off, then sizes a background sprite and a
 * BoxCollider to fit the grid's children and an optional label row. It places itself at the mouse
 * height and at a fixed horizontal spot worked out from the width of the CloseFromObj button.
 * Clicking that button hides the menu again.
 */
using UnityEngine;

public class UIClickMenu : MonoBehaviour
{
    public GameObject CloseFromObj;
    public UIGrid Grid;
    public UISprite sprite;
    public bool useLabel = false;
    public UILabel Label;

    public int EdgeWidth = 8;
    public int EdgeHeight = 8;

    public void Awake()
    {
        if (CloseFromObj != null)
        {
            UIEventListener.Get(CloseFromObj).onClick = OnCloseClick;
        }
    }

    /// <summary>
    /// Uses one uniform factor from screen height over a 640-pixel base, so a 1280-high screen
    /// gives (2, 2); only x is read below.
    /// </summary>
    private Vector2 GetRate()
    {
        float rate = Screen.height / 640f;

        return new Vector2(rate, rate);
    }

    /// <summary>
    /// Needs Grid, CloseFromObj with a UIWidget, and a BoxCollider on this object; the sizing and
    /// placing below run on both the show and the hide branch of the toggle.
    /// </summary>
    public void Refresh()
    {
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
        }



        //Background size

        int iCount = Grid.transform.childCount;

        int cellWidth = (int)Grid.cellWidth;
        int cellHeight = (int)Grid.cellHeight;
        // The label row is half a cell tall, with integer division, so a cell height of 41 gives
        // 20.
        int labelHeight = cellHeight / 2;

        if(useLabel && Label)
        {
            Label.SetDimensions(cellWidth, labelHeight);
            // With 3 children, 100x40 cells and edges of 8, the sprite is 116 wide and 136 + 20 =
            // 156 high.
            if (sprite)
                sprite.GetComponent<UIWidget>().SetDimensions(cellWidth + EdgeWidth * 2, cellHeight * iCount + EdgeHeight * 2 + labelHeight);
        }
        else
        {
            if (Label)
            {
                Label.enabled=false;
            }
            if(sprite)
                sprite.GetComponent<UIWidget>().SetDimensions(cellWidth + EdgeWidth * 2, cellHeight * iCount + EdgeHeight * 2);
        }


        Vector3 boxSize;

        if(useLabel && Label)
        {
            //Grid std
            Vector3 gridpos = Grid.transform.localPosition;
            // The grid is pushed down by half the label row, for example to -10 when labelHeight
            // is 20; -labelHeight / 2 is integer division.
            gridpos.y = -labelHeight / 2;
            Grid.transform.localPosition = gridpos;

            //label pos
            gridpos.y = (cellHeight * iCount) / 2;
            Label.transform.localPosition = gridpos;

            boxSize = new Vector3(cellWidth + EdgeWidth * 2, cellHeight * iCount + EdgeHeight * 2 + labelHeight, 1);
        }
        else
        {
            boxSize = new Vector3(cellWidth + EdgeWidth * 2, cellHeight * iCount + EdgeHeight * 2, 1);
        }
        
        gameObject.GetComponent<BoxCollider>().size = boxSize;

        //Position
        int fromBtnWidth = CloseFromObj.GetComponent<UIWidget>().width;
        Vector2 reScale = GetRate();

        // The x lands three quarters of the way across the button if the button is centred; with a
        // width of 1920, a button of 100 and a rate of 2, (1920 - 200) / 2 + 150 gives 1010.
        float widthScreen = (Screen.width - fromBtnWidth * reScale.x) / 2 + fromBtnWidth * reScale.x * 0.75f;


        Vector3 mouse = Input.mousePosition;
        Vector3 menuPosition = UICamera.currentCamera.ScreenToWorldPoint(mouse);
        // Only x is replaced, so the menu keeps the mouse's world y.
        menuPosition.x = UICamera.currentCamera.ScreenToWorldPoint(new Vector3(widthScreen, 0)).x;

        gameObject.transform.position = menuPosition;

        Grid.Reposition();
    }

    protected virtual void OnCloseClick(GameObject go)
    {
        if (CloseFromObj != null)
        {
            if (gameObject.activeSelf)
            {
                gameObject.SetActive(false);
            }
        }

    }
}
