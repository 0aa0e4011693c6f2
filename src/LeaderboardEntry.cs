/*
 * Unity component with four public GameObject fields that Unity serializes for Inspector
 * assignment.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardEntry : MonoBehaviour
{
    public GameObject GlobalRankText;
    public GameObject PlayerAvatarImage;
    public GameObject PlayerNameText;
    public GameObject PlayerScoreText;
}
