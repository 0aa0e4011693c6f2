/*
 * Internal Unity component with no members, visible only inside its assembly.
 */
using UnityEngine;
internal class SteamStatsAndAchievements : MonoBehaviour
{
}
