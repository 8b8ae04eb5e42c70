/*
 * Shrinks this object as the image rises above its start height. The image also swaps between two
 * sprites on a timer, holding the second sprite for timeClosedEye seconds when that is positive.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuShadowAnim : MonoBehaviour
{
    Transform pen;
    Vector3 startPos, curVal;
    float curTimer;
    public Vector2 timeRange = new Vector2(1,4);
    public float timeClosedEye;
    public Image img;
    public Sprite[] animTexs;
    int curTexNo;
	void Start ()
    {
        pen = img.transform;
        startPos = pen.position;
        curTimer = Random.Range(timeRange.x, timeRange.y);
        img.sprite = animTexs[0];
        curTexNo = 0;
    }

    void Update()
    {
        if (pen.position.y > startPos.y)
        {
            // The scale is 2 divided by the rise. For example, a rise of 4 gives 0.5. It is
            // applied only between 0.3 and 1, meaning rises of about 2 to 6.67 units.
            curVal = new Vector3(1, 1, 1) / (Mathf.Abs(pen.position.y - startPos.y) * 0.5f);
            if (curVal.x < 1f && curVal.x > 0.3f)
            {
                transform.localScale = curVal;
            }
        }

        curTimer -= Time.deltaTime;

        if (curTimer <= 0f)
        {
            curTexNo = (curTexNo == 0) ? 1 : 0;
            img.sprite = animTexs[curTexNo];

            if (curTexNo == 1 && timeClosedEye > 0)
            {
                curTimer = timeClosedEye;
            }
            else
            {
                curTimer = Random.Range(timeRange.x, timeRange.y);
            }
        }
    }
}
