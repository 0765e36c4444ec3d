/*
 * Reacts to mouse clicks on a unit's child collider by ignoring clicks over UI elements, or else
 * playing a selection sound, playing a voice line when the unit belongs to the current player and
 * is raised, and showing the unit's info. Start caches the parent Unit and the handlers found by
 * tag, which OnMouseDown relies on.
 */
using UnityEngine;

public class UnitOnClick : MonoBehaviour
{
    private Unit parentUnit;
    private UiHandler ui;
    private GameHandler gameHandler;
    private VoiceHandler voiceHandler;
    private GameObject centerWindow;
    private SfxHandler sfxHandler;

    void Start()
    {
        parentUnit = transform.parent.gameObject.GetComponent<Unit>();
        ui = GameObject.FindWithTag("UiHandler").GetComponent<UiHandler>();
        gameHandler = GameObject.FindWithTag("GameHandler").GetComponent<GameHandler>();
        voiceHandler = GameObject.FindWithTag("VoiceHandler").GetComponent<VoiceHandler>();
        centerWindow = GameObject.FindWithTag("CenterWindow");
        sfxHandler = GameObject.FindWithTag("SfxHandler").GetComponent<SfxHandler>();
    }

    void OnMouseDown()
    {
        // A click that lands on a UI element returns early, so no sound plays and the unit panel
        // is not opened.
        if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
        {
            Debug.Log("Clicked on the UI");
            return;
        }

        sfxHandler.PlaySound("unitselected");
        // Voice lines play only for raised units of the current player, while the info panel opens
        // for any unit.
        if (parentUnit.GetOwner() == this.gameHandler.GetCurrentPlayer() && parentUnit.raised == true)
        {
            if (parentUnit.GetCenterOfficer() != null)
            {
                // The voice line depends on whether the unit has a target node.
                if (parentUnit.GetTargetNode() == null)
                {
                    this.voiceHandler.PlayUnitIdle(parentUnit.GetCenterOfficer().GetId());
                }
                else
                {
                    this.voiceHandler.PlayUnitHasTarget(parentUnit.GetCenterOfficer().GetId());
                }
            }
            else
            {
                if (parentUnit.GetTargetNode() == null)
                {
                    // Without a center officer, the fixed id 123456789 is passed to the voice
                    // calls in place of an officer id.
                    this.voiceHandler.PlayUnitIdle(123456789);
                }
                else
                {
                    this.voiceHandler.PlayUnitHasTarget(123456789);
                }

            }
        }

        ui.DisplayUnitInfo(parentUnit);
    }
}
