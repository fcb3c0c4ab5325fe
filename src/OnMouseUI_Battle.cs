/*
 * Carries the card being dragged. On DragCard it parents the card to itself and follows the mouse
 * every frame. A left-button release while isMouseHovered is false sends DragCardCancel with the
 * card, which the hand answers by taking it back. DragCardCompleted and DragCardCancel both return
 * operMode to Normal and clear the static dragedCard.
 */
using System;
using UnityEngine;

public class OnMouseUI_Battle : MonoBase
{
    public bool isOnTarget;

    public static SingleCard dragedCard = null;

    Action UpdateAct;

    SharedInfoInBattle sharedInfoInBattle;

    public void Init(SharedInfoInBattle _shareinfo)
    {
        base.Init();
        UpdateAct = null;
        RegisterEvent(EventCode.DragCard);
        RegisterEvent(EventCode.DragCardCompleted);
        RegisterEvent(EventCode.DragCardCancel);
        sharedInfoInBattle = _shareinfo;
    }

    // Update is called once per frame
    void Update()
    {
        if (UpdateAct != null)
        {
            UpdateAct();
        }
    }

    void DragMode()
    {
        UpdateAct = DragingUpdate;
    }

    void NormalMode()
    {
        BattleSceneUI.operMode = OperMode.Normal;
        UpdateAct = null;
    }

    void DragingUpdate()
    {
        // The viewport offset runs from -0.5 to 0.5 around the screen centre and is scaled to 750
        // units of height, with x widened by the aspect ratio: at 1920x1080 the right edge lands
        // at 0.5 * 1.778 * 750 ≈ 667.
        Vector2 viewportOffset = Camera.main.ScreenToViewportPoint(Input.mousePosition) - Vector3.one * 0.5f;
        transform.localPosition = new Vector2(viewportOffset.x * Screen.width / Screen.height * 750, viewportOffset.y * 750);
        if (Input.GetMouseButtonUp(0) && !sharedInfoInBattle.isMouseHovered)
        {
            SendEvent(EventCode.DragCardCancel, dragedCard);
            NormalMode();
            dragedCard = null;
        }
    }

    void SetCard(SingleCard card)
    {
        card.transform.SetParent(transform);
        card.transform.localPosition = Vector3.zero;
        card.transform.localScale = Vector3.one;
        card.transform.localRotation = Quaternion.Euler(Vector3.zero);
        dragedCard = card;
        DragMode();
    }

    public override void Execute(string eventcode, object args)
    {
        switch (eventcode)
        {
            case (EventCode.DragCard):
                SetCard((SingleCard)args);
                break;
            case (EventCode.DragCardCompleted):
                NormalMode();
                // A completed drag closes the card only in the Miji pace; otherwise only the
                // reference is dropped.
                if(BattleSceneUI.currentPace == BattlePace.Miji)
                {
                    dragedCard.CloseCard();
                }
                dragedCard = null;
                break;
            case (EventCode.DragCardCancel):
                NormalMode();
                dragedCard = null;
                break;
        }
    }
}
