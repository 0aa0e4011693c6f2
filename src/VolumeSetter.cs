/*
 * Shows or hides an "off" marker on a music or sound button, chosen by the GameObject's name, from
 * the volume held on AppController; Awake runs it once, and SetOffGO can be called again after a
 * volume change.
 */
using lannebex.domain;
using UnityEngine;

public class VolumeSetter : MonoBehaviour
{

    public GameObject OffGO;

	// Use this for initialization
	void Awake ()
    {
        
        SetOffGO();
	}

    public void SetOffGO()
    {
        if (this.gameObject.name == "MusicButton"){
        
            // Volumes between 0.01 and 0.99 leave OffGO as it was; 0.5, for example, changes
            // nothing.
            if (AppController.Instance.MusicVolume >= 0.99)
            {
                OffGO.SetActive(false);
            }
            else if (AppController.Instance.MusicVolume <= 0.01)
            {
                OffGO.SetActive(true);
            }
        }

        if (this.gameObject.name == "SoundButton")
        {

            if (AppController.Instance.SoundVolume >= 0.99)
            {
                OffGO.SetActive(false);
            }
            else if (AppController.Instance.SoundVolume <= 0.01)
            {
                OffGO.SetActive(true);
            }
        }

    }

  
}
