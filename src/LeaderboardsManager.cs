/*
 * Unity component exposing a serialized GameObject list plus one separate GameObject reference.
 */
using UnityEngine;
using System.Collections.Generic;

public class LeaderboardsManager : MonoBehaviour
{
    public List<GameObject> entries;
	public GameObject activityIndicator;
}
