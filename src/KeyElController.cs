/*
 * Holds an enter flag toggled by ElementEnter and ElementExit, plus a waitID, behind a static
 * Instance set in Start.
 */
using UnityEngine;

public class KeyElController : MonoBehaviour {

    public static KeyElController Instance;

	public bool enter;

    public string waitID;

    void Start()
    {
        Instance = this;
    }

    void Update()
    {
    }

    public void ElementEnter()
    {
        enter = true;
    }

    public void ElementExit()
    {
        enter = false;
    }

}
