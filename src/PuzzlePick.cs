/*
 * Rotates puzzle pieces in steps when tapped and records whether each now sits upright. PuzzlePush
 * picks the piece whose centre is nearest the pointer inside the "Items" rectangle and calls
 * RotatePuzzle on it, which plays a sound and starts MoveRotate unless that piece is already
 * turning. MoveRotate turns the z angle by GameLogicPuzzle.Instance.rotationAngle in increments of
 * the configured speed, snaps it to a whole degree, writes 1 or 0 into puzzlesRot for the piece
 * and then asks GameLogicPuzzle to check the whole puzzle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using lannebex.domain;
using UnityEngine.EventSystems;

public class PuzzlePick : MonoBehaviour {
    private bool rotat;
    /// <summary>
    /// Set while MoveRotate runs so that taps during a turn are ignored; cleared at the end of
    /// MoveRotate.
    /// </summary>
    private bool pushButton;

    public void PuzzlePush()
    {
        var rect = GameObject.Find("Items").GetComponent<RectTransform>();
        var mousePosition = Input.mousePosition;
        Vector2 localCursor;
        RectTransformUtility.ScreenPointToLocalPointInRectangle (rect, mousePosition, null, out localCursor);
        
        // Moves the pivot-relative cursor to coordinates measured from the bottom-left corner;
        // with pivot (0.5, 0.5) and size 800x600, local (0, 0) becomes (400, 300).
        Vector2 mouseRectCenterBased = new Vector2(localCursor.x + rect.pivot.x*rect.rect.width, localCursor.y + rect.pivot.y*rect.rect.height);

        float minDistance = float.MaxValue;
        GameObject nearestPuzzle = null;
        // Non-null entries are copied first, so a list that holds destroyed or missing pieces does
        // not break the search below.
        List<GameObject> puzzles = new List<GameObject>();
        if (GameLogicPuzzle.Instance != null && GameLogicPuzzle.Instance.allActiveItems != null)
        {	//	80044. Exception after answer - no second on the line - (ID 13891666)
            for (int i = 0; i < GameLogicPuzzle.Instance.allActiveItems.Count; i++)
            {
                var puzz = GameLogicPuzzle.Instance.allActiveItems[i];
                if(null != puzz)
                {
                    puzzles.Add(puzz);
                }
            }
        }
        for (int i = 0; i < puzzles.Count; i++)
        {
            var puzzle = puzzles[i];
            if (puzzle != null)
            {
                RectTransform rectangle = puzzle.GetComponent<RectTransform>();
                
                // The piece's localPosition gets the same pivot offset, so both points are
                // measured the same way.
                Vector2 positionCenterBased = new Vector2(rectangle.localPosition.x + rect.pivot.x * rect.rect.width, rectangle.localPosition.y + rect.pivot.y * rect.rect.height);
                
                var distance = Vector2.Distance(positionCenterBased, mouseRectCenterBased);
                if (distance < minDistance)
                {
                    minDistance = distance;
                    nearestPuzzle = puzzle;
                }
            }
        }
        Debug.Log(nearestPuzzle.name);
        nearestPuzzle.GetComponent<PuzzlePick>().RotatePuzzle();
    }

    public void RotatePuzzle()
    {
        if (!pushButton)
        {
			if (AppController.Instance.AudioManager.RotateSource != null)
			{
				AppController.Instance.AudioManager.PlayRotate();
			}
            StartCoroutine(MoveRotate());
            pushButton = true;
        }
    }

    IEnumerator MoveRotate()
    {
        float startRotate = gameObject.transform.eulerAngles.z;
        // Keeps stepping while the angle is more than half a step short of the target; with start
        // 0, rotationAngle 90 and speed 10 it steps while z < 85 and stops at 90.
        while (startRotate + GameLogicPuzzle.Instance.rotationAngle - lannebex.domain.AppController.Instance.GUIParams.Timings.PuzzleRotationAngleSpeed / 2.0 > gameObject.transform.eulerAngles.z)
        {
            float targetAngle = Mathf.Round(gameObject.transform.eulerAngles.z + lannebex.domain.AppController.Instance.GUIParams.Timings.PuzzleRotationAngleSpeed);
            gameObject.transform.eulerAngles = new Vector3(0, 0, targetAngle);
            // eulerAngles.z wraps into 0..360, so a step that passes 360 (start 270, reads 0)
            // makes the difference negative and ends the loop.
            if (gameObject.transform.eulerAngles.z - startRotate < 0.0f)
            {
                break;
            }
            yield return new WaitForSeconds(Time.deltaTime * 0.1f);
        }

        float endRotation = Mathf.Round(gameObject.transform.eulerAngles.z);
        gameObject.transform.eulerAngles = new Vector3(0, 0, endRotation);

        // An angle within half a step of 0 or 360 counts as upright; with speed 10, that means
        // delta < 5 or delta > 355.
        double delta = Mathf.Abs(endRotation % 360.0f);
        double limit = lannebex.domain.AppController.Instance.GUIParams.Timings.PuzzleRotationAngleSpeed / 2.0;
        if ((delta < limit) || (delta > (360.0 - limit)))
        {
            NortevikUtils.NortevikDebugOut("Puzzle:: placed");
            // The object name must parse as a 1-based number: piece "3" writes puzzlesRot[2].
            GameLogicPuzzle.Instance.puzzlesRot[int.Parse(gameObject.name) - 1] = 1;
        }
        else
        {
            NortevikUtils.NortevikDebugOut("Puzzle:: rotated");
            GameLogicPuzzle.Instance.puzzlesRot[int.Parse(gameObject.name) - 1] = 0;
        }
        pushButton = false;
        GameLogicPuzzle.Instance.CheckPuzzleRotation();
        StopCoroutine(MoveRotate());
    }
}
