using UnityEngine;

public class Deleter : MonoBehaviour {
    public GameObject MainObj;
    
    Renderer rend;

    float startTime;
    public float journeyLength = 0.3f;

    bool Deleting = false;

    void Start ()
    {
        rend = GetComponent<MeshRenderer>();
        Deleting = false;
	}
	
	// Update is called once per frame
	void Update () {
	    if (Deleting)
        {
            float elapsed = (Time.time - startTime);
            float progTime = elapsed / journeyLength;
            // Alpha drops from 1 to 0 over journeyLength seconds. With 0.3, alpha is 0.5 after
            // 0.15 s.
            rend.material.color = new Color(1f, 0.0f, 0.0f, 1.0f - progTime);
        
            if (progTime >= 1.0f)
            {
                Destroy(MainObj);
            }
        }
	}

    public void Delete()
    {
        MainObj.tag = "Untagged";    //Untag so the player doesn't try to pick something they are far away from which shouldn't be happening
        Deleting = true;
        // Calling Delete again restarts the fade.
        startTime = Time.time;
    }
}
