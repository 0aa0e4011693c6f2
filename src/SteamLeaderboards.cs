/*
 * Unity component declaring no members of its own beyond MonoBehaviour.
 */
using UnityEngine;
public class SteamLeaderboards : MonoBehaviour
{
}
