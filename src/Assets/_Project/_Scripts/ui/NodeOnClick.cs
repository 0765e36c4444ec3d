/*
 * Shows the parent Node's info in the UI and plays a selection sound when this object's collider
 * is clicked, unless the pointer is over UI.
 */
using UnityEngine;
using UnityEngine.UI;

public class NodeOnClick : MonoBehaviour
{

    Node parentNode;
    UiHandler ui;
    
    SfxHandler sfxHandler;

    // Start is called before the first frame update
    void Start()
    {
        // Expects the direct parent to hold the Node.
        parentNode = transform.parent.gameObject.GetComponent<Node>();
        ui = GameObject.FindWithTag("UiHandler").GetComponent<UiHandler>();
        sfxHandler = GameObject.FindWithTag("SfxHandler").GetComponent<SfxHandler>();
    }

    void OnMouseDown()
    {
        // Skips clicks that land on a UI element, so a node behind a panel isn't selected.
        if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
        {
            Debug.Log("Clicked on the UI");
            return;
        }
        sfxHandler.PlaySound("nodeselected");
        ui.DisplayNodeInfo(parentNode);
    }

}
