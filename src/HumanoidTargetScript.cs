/*
 * Keeps a health bar Image in step with Health, redrawing its colour and width only on frames
 * where the value changed, and removes the object when Delete is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class HumanoidTargetScript : MonoBehaviour
{
    public Image HealthImg;
    public float Health = 100f;
    private float OldHealth = 100f;

    
    private float startTime;
    public float journeyLength = 0.3f;

    bool Deleting;

    

    // Start is called before the first frame update
    void Start()
    {
        Health = 100;
        OldHealth = 100;

        Deleting = false;
    }

    // Update is called once per frame
    void Update()
    {
        if(OldHealth != Health ){

            if(Health<0){
                Health=0;
            }

            // At Health 75 the colour is a quarter of the way from green to red, and the bar below
            // is scaled to 0.75 width.
            HealthImg.color = Color.Lerp( Color.green, Color.red, (100f - Health)/ 100f );

            HealthImg.rectTransform.localScale = new Vector3( Health/100f, 1, 1 );


            OldHealth = Health;
        }

        if(Deleting){

            float elapsed = (Time.time - startTime);

            float progTime = elapsed / journeyLength;

            if(progTime>=1){
                Destroy(this.gameObject);
            }
        }
    }

    public void Delete(){
        Destroy(this.gameObject);
        this.gameObject.tag = "Untagged";
        Deleting = true;
        startTime = Time.time;
    }
}
