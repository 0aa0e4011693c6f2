/*
 * Drags a custom volume handle along a horizontal track between two marker objects, for sound or
 * music depending on whether this object is named "SoundSlider" or "MusicSlider". Start places the
 * handle from the stored volume. While Fire1 is held, Update moves the handle under the pointer,
 * writes the new fraction to AppController and refreshes the audio. Static flags, shared by all
 * instances and set by the Enter handlers, pick which slider is being dragged.
 */
using UnityEngine;
using UnityEngine.UI;
using lannebex.domain;

public class VolumController : MonoBehaviour {


  /// <summary>
  /// Track ends in screen space; dist is finish x minus start x and must not be zero.
  /// </summary>
  public GameObject startPoint, finishPoint;
  private float dist;
  /// <summary>
  /// Static, so entering one slider clears the other slider's flag across both instances.
  /// </summary>
  private static bool musicpointer = false,soundpointer=false;
  private Vector3 startSlider;
  private RectTransform rect;
  // Use this for initialization
  void Start () {
   rect = transform.gameObject.GetComponent<RectTransform>();
   dist =  finishPoint.GetComponent<RectTransform>().position.x - startPoint.GetComponent<RectTransform>().position.x;
   if (transform.gameObject.name == "SoundSlider")
   {
     // Example: start x 100, finish x 300 and volume 0.5 give dist 200 and a handle x of 200.
     startSlider = new Vector3(dist * AppController.Instance.SoundVolume + startPoint.GetComponent<RectTransform>().position.x, rect.position.y, rect.position.z);
      NortevikUtils.NortevikDebugOut(startSlider.x);
   }
   else
   {
    startSlider = new Vector3(dist * AppController.Instance.MusicVolume + startPoint.GetComponent<RectTransform>().position.x, rect.position.y, rect.position.z);
   }
   rect.position = startSlider;
	}
	
	// Update is called once per frame
	void Update () {
      if(Input.GetButton("Fire1"))
    {
      if(soundpointer&&transform.gameObject.name == "SoundSlider")
      {
       // The pointer is converted into the handle's local space; leaving its vertical span clears
       // the flag, so dragging stops until SoundEnter runs again.
       if (rect.rect.yMax < rect.InverseTransformPoint(Input.mousePosition).y || rect.rect.yMin >rect.InverseTransformPoint(Input.mousePosition).y)
      {
        NortevikUtils.NortevikDebugOut("Exit Sound");
        soundpointer = false; 
      }
      else 
      { 
        // A pointer outside the track horizontally leaves the handle and the volume unchanged.
        if(Input.mousePosition.x >= startPoint.GetComponent<RectTransform>().position.x)
        {
          if(Input.mousePosition.x <= finishPoint.GetComponent<RectTransform>().position.x)
        {
          float x = Mathf.Min(Input.mousePosition.x, finishPoint.GetComponent<RectTransform>().position.x);
          x = Mathf.Max(x, startPoint.GetComponent<RectTransform>().position.x);
          rect.position = new Vector3(x, rect.position.y, rect.position.z);
          // Fraction along the track with snapping: on the example track, x 250 gives 0.75, x 115
          // gives 0.075 snapped to 0, and x 295 gives 0.975 snapped to 1.
          float percent = (x - startPoint.GetComponent<RectTransform>().position.x) / dist;
          if (percent < 0.1)
          {
            percent = 0;
          }
          else if (percent > 0.95f)
          {
            percent = 1;
          }
          AppController.Instance.SoundVolume = percent;
          AppController.Instance.AudioManager.UpdateVolumes();
          }
          } 
         }
      }
      if(musicpointer&&transform.gameObject.name == "MusicSlider")
        {
         if (rect.rect.yMax < rect.InverseTransformPoint(Input.mousePosition).y || rect.rect.yMin >rect.InverseTransformPoint(Input.mousePosition).y)
        {
          NortevikUtils.NortevikDebugOut("Exit Music");
          musicpointer = false; 
        }
        else 
        { 
          if(Input.mousePosition.x >= startPoint.GetComponent<RectTransform>().position.x)
          {
            if(Input.mousePosition.x <= finishPoint.GetComponent<RectTransform>().position.x)
          {
            float x = Mathf.Min(Input.mousePosition.x, finishPoint.GetComponent<RectTransform>().position.x);
            x = Mathf.Max(x, startPoint.GetComponent<RectTransform>().position.x);
            rect.position = new Vector3(x, rect.position.y, rect.position.z);
          // Same mapping and snapping as the sound branch.
          float percent = (x - startPoint.GetComponent<RectTransform>().position.x) / dist;
          if (percent<0.1)
          {
            percent=0f;
          }
          else if (percent>0.95)
          {
            percent=1f;
          }
          AppController.Instance.MusicVolume=percent;
          AppController.Instance.AudioManager.UpdateVolumes();
            }
            } 
          }
        }
    }
  }

  public void SoundEnter()
  {
    NortevikUtils.NortevikDebugOut("Enter Sound");
    soundpointer = true;
    musicpointer = false;
  }

  /// <summary>
  /// Logs only; the drag flag is cleared by a vertical exit in Update or by entering the other
  /// slider.
  /// </summary>
  public void  SoundExit()
  {
     NortevikUtils.NortevikDebugOut("Exit Sound");
  }

  public void MusicEnter()
  {
    NortevikUtils.NortevikDebugOut("Enter Music");
    musicpointer = true;
    soundpointer=false;
  }

  public void MusicExit()
  {
   NortevikUtils.NortevikDebugOut("Exit Music");
  }

}
