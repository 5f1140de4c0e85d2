using UnityEngine;

public class HumanCanvasLook : MonoBehaviour
{
    void Start()
    {
       
    }

    // Update is called once per frame
    void Update()
    {
        // Copying the camera's rotation keeps the panel parallel to the view plane, so it faces
        // the camera from any angle.
        transform.eulerAngles = Camera.main.transform.eulerAngles;
    }
}
