/*
 * Runs a horizontal swipe carousel for picking a pen, for player 1 or player 2 as set by the UI
 * controller. OnEnable sizes and lays out the children, then resets the choice to the first pen.
 * Each horizontal swipe moves the shared selection index on GameController, tweens the strip to
 * that index's x in arrContentPosX, enlarges the chosen item and dims the rest. A pen's power and
 * spin bars refill from its Rigidbody2D mass and angular drag each time it comes into view. The
 * swipe handler is hooked in OnEnable and removed in OnDisable.
 */
using System.Collections;
using Lean.Touch;
using UnityEngine;
using UnityEngine.UI;

public class StretchUIContent : MonoBehaviour
{
    public float contentWidth = 150;
    public float paddingX = 100;
    public float paddingY = 20;

    /// <summary>
    /// Target anchored x for each index; the swipe code indexes it by the selection, so it needs an
    /// entry for every pen.
    /// </summary>
    public float[] arrContentPosX;
    int contentCount = 8;
    float initialPosition;
    public float selectedScale = 1.25f;
    public Vector2 startPos;
    private RectTransform parentRectT;
    /// <summary>
    /// Ids of each player's slide tween, kept so that a new swipe can cancel one still moving.
    /// </summary>
    private int player1SlideTweenID, player2SlideTweenID;

    /// <summary>
    /// Indexed by pen number, in the same order as GameController's playerPens.
    /// </summary>
    public Image[] pwrFills;
    public Image[] spinFills;

    protected virtual void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps a single handler per enable, so a
        // re-enabled menu does not react twice to one swipe.
        LeanTouch.OnFingerSwipe += OnFingerSwipe;

        // Make the parent RectTransform (child count + 2) * contentWidth wide on start, maintaining the original height.
        contentCount = transform.childCount;
        parentRectT = GetComponent<RectTransform>();
        // Eight children at width 150 give 150 * 8 + 300 = 1500.
        parentRectT.sizeDelta = new Vector2(contentWidth * contentCount + contentWidth * 2, parentRectT.rect.height);
        initialPosition = 0;


        // Set all children to be contentWidth wide.


        for (int i = 0; i < contentCount; i++)
        {
            transform.GetChild(i).GetComponent<RectTransform>().sizeDelta = new Vector2(contentWidth, parentRectT.rect.height);

            // Children step by contentWidth + paddingX, so with the defaults each sits 250 further
            // right than the last, raised by paddingY.
            transform.GetChild(i).GetComponent<RectTransform>().localPosition = new Vector2(startPos.x + (contentWidth + paddingX) * i, startPos.y + paddingY);

        }

        // The first item starts enlarged, matching the selection that ResetPosition sets.
        transform.GetChild(0).localScale = new Vector2(selectedScale, selectedScale);
        ResetPosition();
        UpdateFills();
    }

    protected virtual void OnDisable()
    {
        LeanTouch.OnFingerSwipe -= OnFingerSwipe;
    }
    void UpdateSinglePlayerPlayClick()
    {
        if (GameController.GAMEMODE == GAMEMODES.SINGLEPLAYER)
        {
            // Pen 0 is always playable. Any other pen shows Buy until its UnlockedPen key in
            // PlayerPrefs is above 0, and a missing key reads as 0.
            if (PlayerPrefs.GetInt("UnlockedPen" + GameController.instance.selectedPlayerPen, 0) <= 0 && GameController.instance.selectedPlayerPen != 0)
            {
                GameController.instance.uiControl.playBtnText.text = "Buy";
            }
            else
            {
                GameController.instance.uiControl.playBtnText.text = "Play";
            }
        }
    }

    public void ResetPosition()
    {
        // Resets the choice of whichever player this menu is editing back to pen 0 and slides the
        // strip back to x 0.
        if (GameController.instance.uiControl.isPlayer1)
        {
            GameController.instance.selectedPlayerPen = 0;
            UpdateSinglePlayerPlayClick();
            GameController.instance.uiControl.SelectPen(GameController.instance.selectedPlayerPen);
            player1SlideTweenID = LeanTween.value(parentRectT.anchoredPosition.x, initialPosition, 0.5f).setOnUpdate(SwipeLeftAnimation).setEaseOutSine().id;
            for (int i = 0; i < contentCount; i++)
            {
                if (i != GameController.instance.selectedPlayerPen)
                {

                    // Only unselected items not already at scale 1 get a shrink tween.
                    if (transform.GetChild(i).localScale.x != 1)
                        LeanTween.scale(transform.GetChild(i).gameObject, new Vector3(1, 1, 1), 1f).setEaseOutCirc();
                }
                else
                    LeanTween.scale(transform.GetChild(i).gameObject, new Vector3(selectedScale, selectedScale, selectedScale), 0.5f).setEaseOutCirc();
            }

            // Dimming and brightening touch different children, so their order does not matter.
            ChangeUnselectedItemsColor();
            ChangeSelectedItemsColor();
        }
        else
        {
            GameController.instance.selectedPlayerPen2 = 0;
            GameController.instance.uiControl.SelectPen(GameController.instance.selectedPlayerPen2);
            player2SlideTweenID = LeanTween.value(parentRectT.anchoredPosition.x, initialPosition, 0.5f).setOnUpdate(SwipeLeftAnimation).setEaseOutSine().id;
            for (int i = 0; i < contentCount; i++)
            {
                if (i != GameController.instance.selectedPlayerPen2)
                {
                    if (transform.GetChild(i).localScale.x != 1)
                        LeanTween.scale(transform.GetChild(i).gameObject, new Vector3(1, 1, 1), 1f).setEaseOutCirc();
                }
                else
                    LeanTween.scale(transform.GetChild(i).gameObject, new Vector3(selectedScale, selectedScale, selectedScale), 0.5f).setEaseOutCirc();
            }
            ChangeUnselectedItemsColor();
            ChangeSelectedItemsColor();
        }
    }

    public void OnFingerSwipe(LeanFinger finger)
    {
        // Swipes are ignored while the UI has swiping turned off.
        if (GameController.instance.uiControl.swipeActive == false)
            return;
        var swipe = finger.SwipeScreenDelta;



        // A leftward swipe whose x outweighs its y moves to the next pen: (-100, 30) counts, (-20,
        // 50) does not.
        if (swipe.x < -Mathf.Abs(swipe.y))
        {
            if (GameController.instance.uiControl.isPlayer1)
            {
                // Stops at the last pen; the bar refill below still runs.
                if (GameController.instance.selectedPlayerPen < GameController.instance.playerPens.Length - 1)
                {
                    GameController.instance.selectedPlayerPen++;
                    UpdateSinglePlayerPlayClick();
                    GameController.instance.uiControl.SelectPen(GameController.instance.selectedPlayerPen);

                    // Cancels a slide still in progress, so two tweens do not fight over the
                    // strip's position.
                    if (LeanTween.isTweening(player1SlideTweenID))
                        LeanTween.cancel(player1SlideTweenID);


                    player1SlideTweenID = LeanTween.value(parentRectT.anchoredPosition.x, arrContentPosX[GameController.instance.selectedPlayerPen], 0.5f).setOnUpdate(SwipeRightAnimation).setEaseOutSine().id;

                    LeanTween.scale(transform.GetChild(GameController.instance.selectedPlayerPen).gameObject, new Vector3(selectedScale, selectedScale, selectedScale), 0.5f).setEaseOutExpo();
                    // The pen just left is the one before the new index.
                    LeanTween.scale(transform.GetChild(GameController.instance.selectedPlayerPen - 1).gameObject, new Vector3(1, 1, 1), 1).setEaseOutExpo();

                    ChangeUnselectedItemsColor();
                    ChangeSelectedItemsColor();
                }
                // Runs even at the end of the list, replaying that pen's fill animation.
                UpdateFill(GameController.instance.selectedPlayerPen);
            }
            else
            {
                if (GameController.instance.selectedPlayerPen2 < GameController.instance.playerPens.Length - 1)
                {
                    GameController.instance.selectedPlayerPen2++;
                    GameController.instance.uiControl.SelectPen(GameController.instance.selectedPlayerPen2);

                    if (LeanTween.isTweening(player2SlideTweenID))
                        LeanTween.cancel(player2SlideTweenID);

                    player2SlideTweenID = LeanTween.value(parentRectT.anchoredPosition.x, arrContentPosX[GameController.instance.selectedPlayerPen2], 0.5f).setOnUpdate(SwipeRightAnimation).setEaseOutSine().id;

                    LeanTween.scale(transform.GetChild(GameController.instance.selectedPlayerPen2).gameObject, new Vector3(selectedScale, selectedScale, selectedScale), 0.5f).setEaseOutExpo();
                    LeanTween.scale(transform.GetChild(GameController.instance.selectedPlayerPen2 - 1).gameObject, new Vector3(1, 1, 1), 1).setEaseOutExpo();
                    ChangeUnselectedItemsColor();
                    ChangeSelectedItemsColor();
                }
                UpdateFill(GameController.instance.selectedPlayerPen2);
            }
        }

        // Rightward counterpart: moves to the previous pen and stops at 0.
        if (swipe.x > Mathf.Abs(swipe.y))
        {
            if (GameController.instance.uiControl.isPlayer1)
            {
                if (GameController.instance.selectedPlayerPen >= 1)
                {
                    GameController.instance.selectedPlayerPen--;
                    GameController.instance.uiControl.SelectPen(GameController.instance.selectedPlayerPen);
                    UpdateSinglePlayerPlayClick();
                    if (LeanTween.isTweening(player1SlideTweenID))
                        LeanTween.cancel(player1SlideTweenID);

                    player1SlideTweenID = LeanTween.value(parentRectT.anchoredPosition.x, arrContentPosX[GameController.instance.selectedPlayerPen], 0.5f).setOnUpdate(SwipeRightAnimation).setEaseOutSine().id;

                    LeanTween.scale(transform.GetChild(GameController.instance.selectedPlayerPen).gameObject, new Vector3(selectedScale, selectedScale, selectedScale), 0.5f).setEaseOutExpo();
                    // The pen just left is the one after the new index.
                    LeanTween.scale(transform.GetChild(GameController.instance.selectedPlayerPen + 1).gameObject, new Vector3(1, 1, 1), 1).setEaseOutExpo();
                    ChangeUnselectedItemsColor();
                    ChangeSelectedItemsColor();
                }
                UpdateFill(GameController.instance.selectedPlayerPen);
            }
            else
            {
                if (GameController.instance.selectedPlayerPen2 >= 1)
                {
                    GameController.instance.selectedPlayerPen2--;
                    GameController.instance.uiControl.SelectPen(GameController.instance.selectedPlayerPen2);

                    if (LeanTween.isTweening(player2SlideTweenID))
                        LeanTween.cancel(player2SlideTweenID);

                    player2SlideTweenID = LeanTween.value(parentRectT.anchoredPosition.x, arrContentPosX[GameController.instance.selectedPlayerPen2], 0.5f).setOnUpdate(SwipeRightAnimation).setEaseOutSine().id;

                    LeanTween.scale(transform.GetChild(GameController.instance.selectedPlayerPen2).gameObject, new Vector3(selectedScale, selectedScale, selectedScale), 0.5f).setEaseOutExpo();
                    LeanTween.scale(transform.GetChild(GameController.instance.selectedPlayerPen2 + 1).gameObject, new Vector3(1, 1, 1), 1).setEaseOutExpo();
                    ChangeUnselectedItemsColor();
                    ChangeSelectedItemsColor();
                }
                UpdateFill(GameController.instance.selectedPlayerPen2);
            }
        }
    }

    /// <summary>
    /// Tween callback that writes only x and keeps the strip's y; the left callback does the same.
    /// </summary>
    public void SwipeRightAnimation(float posX)
    {
        // Skips the write while the RectTransform has not yet been fetched.
        if (parentRectT != null)
        {
            parentRectT.anchoredPosition = new Vector2(posX, parentRectT.anchoredPosition.y);
        }
    }
    public void SwipeLeftAnimation(float posX)
    {
        if (parentRectT != null)
        {
            parentRectT.anchoredPosition = new Vector2(posX, parentRectT.anchoredPosition.y);
        }
    }

    public void UpdateFills()
    {
        // Needs pwrFills and spinFills to have at least as many entries as playerPens.
        for (int i = 0; i < GameController.instance.playerPens.Length; i++)
        {
            UpdateFill(i);
        }
    }

    public void UpdateFill(int penNo)
    {
        Rigidbody2D penRb = GameController.instance.playerPens[penNo].GetComponent<Rigidbody2D>();

        // Power is mass as a percent of maxMassOfPens. Spin is 100 over maxSpinOfPens times
        // angular drag, so more drag gives a shorter spin bar.
        float totalPwrVal = (penRb.mass * 100) / GameController.instance.maxMassOfPens;
        float totalSpinVal = 100 / (GameController.instance.maxSpinOfPens * penRb.angularDrag);

        // Zeroed first, so each call replays the fill from empty.
        pwrFills[penNo].fillAmount = 0;
        StartCoroutine(FillPower(pwrFills[penNo], 0, totalPwrVal));

        spinFills[penNo].fillAmount = 0;
        StartCoroutine(FillSpin(spinFills[penNo], 0, totalSpinVal));
    }

    void UpdatePwrFill(Image img, float count)
    {
        img.fillAmount = count;
    }

    IEnumerator FillPower(Image img, float curVal, float totalVal)
    {
        // Fill rises by frame time from zero until it reaches the target; fillAmount stops at 1,
        // so the target is held to 1.
        float target = Mathf.Min(totalVal, 1);
        while (curVal < target)
        {
            // Each pass adds one frame's duration to the fill and then checks it against the
            // target.
            img.fillAmount += UnityEngine.Time.deltaTime;
            curVal = img.fillAmount;
            yield return new WaitForSeconds(0.01f);
        }
    }

    IEnumerator FillSpin(Image img, float curVal, float totalVal)
    {
        float target = Mathf.Min(totalVal, 1);
        while (curVal < target)
        {
            img.fillAmount += UnityEngine.Time.deltaTime;
            curVal = img.fillAmount;
            yield return new WaitForSeconds(0.01f);
        }
    }


    public void ChangeUnselectedItemsColor()
    {
        for (int i = 0; i < contentCount; i++)
        {
            // The colour is read first so only alpha changes; unselected items become half
            // transparent.
            Color c = transform.GetChild(i).GetComponent<Image>().color;


            if (GameController.instance.uiControl.isPlayer1)
            {
                if (i != GameController.instance.selectedPlayerPen)
                {
                    transform.GetChild(i).GetComponent<Image>().color = new Color(c.r, c.g, c.b, 0.5f);

                }
            }
            else
            {
                if (i != GameController.instance.selectedPlayerPen2)
                {
                    transform.GetChild(i).GetComponent<Image>().color = new Color(c.r, c.g, c.b, 0.5f);

                }
            }

        }
    }

    public void ChangeSelectedItemsColor()
    {

        // Reads the selected child's colour first, so only its alpha is raised to 1.
        int selected = GameController.instance.uiControl.isPlayer1 ? GameController.instance.selectedPlayerPen : GameController.instance.selectedPlayerPen2;
        Color c = transform.GetChild(selected).GetComponent<Image>().color;

        if (GameController.instance.uiControl.isPlayer1)
        {
            transform.GetChild(GameController.instance.selectedPlayerPen).GetComponent<Image>().color = new Color(c.r, c.g, c.b, 1f);

        }
        else
        {
            transform.GetChild(GameController.instance.selectedPlayerPen2).GetComponent<Image>().color = new Color(c.r, c.g, c.b, 1f);

        }


    }

}
