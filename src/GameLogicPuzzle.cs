using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using lannebex.domain;

/// <summary>
/// Game logic of the rotate-the-pieces levels: every tap turns a piece by rotationAngle until all
/// pieces stand upright. The level is scored by the seconds taken.
/// </summary>
public class GameLogicPuzzle : MonoBehaviour
{
    public static GameLogicPuzzle Instance;

    // The pieces, named "1".."N"; a piece's name minus one is its index in puzzlesRot.
    public List<GameObject> allActiveItems;
    // 1 where the piece stands upright, 0 where it is turned.
    public int[] puzzlesRot;
    public float rotationAngle = 90f;
    public bool endGame;

    float sec;
    int min;
    Text time;

    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        puzzlesRot = new int[allActiveItems.Count];
        foreach (GameObject piece in allActiveItems)
        {
            // As the hint does, a piece at z = 0 counts as placed.
            puzzlesRot[int.Parse(piece.name) - 1] = Mathf.Round(piece.transform.eulerAngles.z) % 360f == 0f ? 1 : 0;
        }

        if (GameObject.Find("holder/Score") != null)
        {
            time = GameObject.Find("holder/Score").GetComponent<Text>();
        }
    }

    void Update()
    {
        if (endGame)
        {
            return;
        }

        sec += Time.deltaTime;
        if (sec >= 60)
        {
            sec -= 60;
            min++;
        }
        if (time != null)
        {
            time.text = min.ToString("00") + ":" + Mathf.FloorToInt(sec).ToString("00");
        }
    }

    public void CheckPuzzleRotation()
    {
        if (endGame)
        {
            return;
        }

        foreach (int rot in puzzlesRot)
        {
            if (rot != 1)
            {
                return;
            }
        }

        endGame = true;
        NortevikUtils.NortevikDebugOut("NORTEVIK GameLogicPuzzle : all pieces placed");

        // A level that still waits for an inventory item to be placed is ended by that drop
        // (TransNeedEl calls GameEnd after its own finale).
        GameObject repositoryPanel = GameObject.Find("RepositoryPanel");
        if (repositoryPanel != null && repositoryPanel.GetComponent<RepositoryCatcher>().slots.Count > 0)
        {
            return;
        }

        GameEnd();
    }

    public void GameEnd()
    {
        AppController.Instance.ScoreValue = min * 60 + (int)sec;
        GameObject.Find("GameController").GetComponent<EndGame>().DialogTrue();
    }
}
