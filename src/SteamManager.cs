/*
 * Unity component with no members; its attribute keeps one per GameObject.
 */
using UnityEngine;
[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour
{
}
