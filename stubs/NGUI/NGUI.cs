// Stand-in for the NGUI types that the game uses (global namespace, as NGUI has it). They keep
// state only: nothing is drawn. A click is OnClick sent to the object, as UICamera does.
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text = "";
}

public class UISprite : MonoBehaviour
{
    public string spriteName = "";
}

public class UIImageButton : MonoBehaviour
{
    public string normalSprite = "";
    public string hoverSprite = "";
    public string pressedSprite = "";
}

public class UIDraggablePanel : MonoBehaviour { }

public class UIDragPanelContents : MonoBehaviour
{
    public UIDraggablePanel draggablePanel;
}

public class UIGrid : MonoBehaviour
{
    public int maxPerLine = 1;
    public float cellWidth = 200;
    public float cellHeight = 100;

    // Lays the active children out in rows of maxPerLine, top to bottom.
    public void Reposition()
    {
        int i = 0;
        for (int c = 0; c < transform.childCount; c++)
        {
            Transform child = transform.GetChild(c);
            if (!child.gameObject.activeSelf) continue;
            child.localPosition = new Vector3(i % maxPerLine * cellWidth, -(i / maxPerLine) * cellHeight, 0);
            i++;
        }
    }
}

public class UICamera : MonoBehaviour
{
    // -1 a left click, -2 a right click.
    public static int currentTouchID = -1;
}
