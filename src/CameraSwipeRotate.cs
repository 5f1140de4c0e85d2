/*
 * Turns the object, typically a camera, by swiping with the first touch, and adds a short timed
 * pitch kick for recoil. Horizontal drag changes yaw (xAngle) and vertical drag changes pitch
 * (yAngle), clamped to ±90 degrees. A per-frame change whose squared size reaches MaxSwipe is
 * discarded. Recoil() restarts a timer that Update uses to fade a pitch offset of RecoilDist to
 * zero over RecoilTime. Start calls UpdateSettings, which reads the swipe speeds from
 * SettingsFile.
 */
using UnityEngine;
 
public class CameraSwipeRotate : MonoBehaviour {
    private Vector3 firstpoint;
    private Vector3 secondpoint;
    //angles of rotation
    public float xAngle = 0.0f;
    public float yAngle = 0.0f;
    private float xAngTemp = 0.0f;
    private float yAngTemp = 0.0f;
 
    //rotation speed modifier
    public float speedx = 5f;
    public float speedy = 5f;


    public float MaxSwipe;

    private float RecoilStartTime;
    private float RecoilValue;
    private float RecoilLerpVal;
    public float RecoilMax;
    public float RecoilDist;
    public float RecoilTime;
 
    public void Start()
    {
        UpdateSettings();

        xAngle = 0;
        yAngle = 0;
        transform.rotation = Quaternion.Euler(yAngle, xAngle, 0);

        // Puts the recoil start far enough in the past that RecoilLerpVal is already negative, so
        // no recoil shows at startup.
        RecoilStartTime = Time.time - RecoilTime - 1;
        RecoilValue = 0;
    }
 
    private Vector2 DeltaAngle;
    public void Update()
    {
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                firstpoint = Input.GetTouch(0).position;
                xAngTemp = xAngle;
                yAngTemp = yAngle;
            }
 
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                // A swipe across the full screen width adds 36*speedx degrees (180 at speedx 5); a
                // swipe across the full height adds 18*speedy degrees (90 at speedy 5).
                secondpoint = Input.GetTouch(0).position;
                //mainly, calculating the position delta. If not just calculating angles.
                DeltaAngle = new Vector2((secondpoint.x - firstpoint.x) * (36f*speedx) / Screen.width, (secondpoint.y - firstpoint.y) * (18f*speedy) / Screen.height);
                //adding deltaAngle
                xAngle = xAngTemp + DeltaAngle.x;
                yAngle = yAngTemp - DeltaAngle.y;
                yAngle = Mathf.Clamp(yAngle, -90f, 90f);

                // MaxSwipe is compared with a squared angle, so MaxSwipe 100 rejects any per-frame
                // change of 10 degrees or more.
                if (Vector2.SqrMagnitude(DeltaAngle) < MaxSwipe)
                {
                    transform.localEulerAngles = new Vector3(yAngle, xAngle);
                } else
                {
                    Debug.Log("Clamped " + Vector2.SqrMagnitude(DeltaAngle));
                    xAngle = xAngTemp;
                    yAngle = yAngTemp;
                }
            
            
     
                //storing new angles value
                xAngTemp = xAngle;
                yAngTemp = yAngle;
     
                // Moving the reference point each frame makes the next delta measure only the new
                // motion.
                firstpoint = secondpoint;
            }
        }

        // This is 1 right after Recoil() and falls linearly to 0 after RecoilTime seconds.
        RecoilLerpVal = 1.0f - (Time.time - RecoilStartTime) / RecoilTime;

        if (RecoilLerpVal > float.Epsilon)
        {
            // Runs after the swipe, so the recoil offset replaces the rotation set earlier in this
            // frame.
            transform.localEulerAngles = new Vector3(yAngle - Mathf.Lerp(0, RecoilDist, RecoilLerpVal), xAngle);
        }
    }

    public void Recoil()
    {
        RecoilStartTime = Time.time;
    }

    public void UpdateSettings()
    {
        //speedx,speedy
        string saveString = SettingsFile.ReadString();
        // The first line holds the x speed and the second the y speed, each stored as ten times
        // the speed, so a value of 50 gives 5.
        string[] stringArray = saveString.Split("\n"[0]);
        float x = float.Parse(stringArray[0]);
        float y = float.Parse(stringArray[1]);
        speedx = x / 10;
        speedy = y / 10;
    }
}
