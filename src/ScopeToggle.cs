/*
 * Zooms the camera for scoped aiming by swapping its field of view and scaling the swipe-rotation
 * speeds. The zoom level is read from the settings file at startup and whenever UpdateSettings is
 * messaged.
 */
using UnityEngine;

public class ScopeToggle : MonoBehaviour {

    public bool ScopeState;
    private float NoScopeField = 60;
    private float ScopeField = 10;

    public float ScopeSensitivity = 0.3f;
    private float Sensitivity;


    public GameObject CrossHairNormal;
    public GameObject CrossHairScope;
	
	void Start () {

        UpdateSettings();
	}
	
	void Update () {
	
	}

    /// <summary>
    /// Zooming in multiplies both swipe speeds by ScopeSensitivity and zooming out divides them by
    /// it, so the speeds return to where they started: 2 becomes 0.6 at 0.3, then 2 again.
    /// </summary>
    public void Toggle()
    {
        if (ScopeState == false)
        {
            gameObject.GetComponent<Camera>().fieldOfView = ScopeField;
            gameObject.GetComponent<CameraSwipeRotate>().speedx *= ScopeSensitivity;
            gameObject.GetComponent<CameraSwipeRotate>().speedy *= ScopeSensitivity;
            CrossHairNormal.SetActive(false);
            CrossHairScope.SetActive(true);
        }
        else
        {
            gameObject.GetComponent<Camera>().fieldOfView = NoScopeField;
            gameObject.GetComponent<CameraSwipeRotate>().speedx /= ScopeSensitivity;
            gameObject.GetComponent<CameraSwipeRotate>().speedy /= ScopeSensitivity;
            CrossHairNormal.SetActive(true);
            CrossHairScope.SetActive(false);
        }
        ScopeState = !ScopeState;
    }

    /// <summary>
    /// Checks ScopeState so that unscoping only divides after a matching multiply; when not scoped
    /// it changes nothing.
    /// </summary>
    public void DeScope()
    {
        if(ScopeState == true)
        {
            gameObject.GetComponent<Camera>().fieldOfView = NoScopeField;
            gameObject.GetComponent<CameraSwipeRotate>().speedx /= ScopeSensitivity;
            gameObject.GetComponent<CameraSwipeRotate>().speedy /= ScopeSensitivity;
            CrossHairNormal.SetActive(true);
            CrossHairScope.SetActive(false);
            ScopeState = !ScopeState;
        }
    }

    public void UpdateSettings()
    {
        string file = SettingsFile.ReadString();
        string[] lines = file.Split('\n');

        // Magnification levels 1 to 4 map to fields of view of 40, 30, 20 and 10 degrees, and
        // other values keep the previous ScopeField. Only the next zoom-in uses the new value.
        switch (int.Parse(lines[2]))
        {
            case 1:
                ScopeField = 40;
                break;
            case 2:
                ScopeField = 30;
                break;
            case 3:
                ScopeField = 20;
                break;
            case 4:
                ScopeField = 10;
                break;
        }
    }
}
