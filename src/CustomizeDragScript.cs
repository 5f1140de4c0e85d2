/*
 * Lets the player move and resize the on-screen fire and scope buttons. Pointer down and up
 * handlers set state, and while state is set, Update pins that one button to the first touch. The
 * slider sets the size of both buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomizeDragScript : MonoBehaviour {
    public RectTransform FireButton;
    public RectTransform ScopeButton;
    public Slider SizeSlider;

    //0 = Not moving either, 1 = Moving Scope, 2 = Moving Fire
    int state = 0;

    Vector2 localPoint;


    // Use this for initialization
    void Start()
    {
        
    }
	
	// Update is called once per frame
	void Update ()
    {
	    if (state == 1)
        {
            // The offset uses the width for both axes. The scope button is shifted right and down
            // by half its width, and the fire button is shifted left and down.
            ScopeButton.position = Input.GetTouch(0).position + new Vector2(ScopeButton.sizeDelta.x/2, -ScopeButton.sizeDelta.x/2);
        }
        if (state == 2)
        {
            FireButton.position = Input.GetTouch(0).position + new Vector2(-FireButton.sizeDelta.x / 2, -FireButton.sizeDelta.x / 2);
        }
    }

    public void ResetPos()
    {
        // The default positions mirror each other at ±140, with both buttons 100 wide.
        FireButton.anchoredPosition = new Vector2(140.0f, 140.0f);
        ScopeButton.anchoredPosition = new Vector2(-140.0f, 140.0f);
        FireButton.sizeDelta = new Vector2(100.0f, 100.0f);
        ScopeButton.sizeDelta = new Vector2(100.0f, 100.0f);
        SizeSlider.value = 100;
    }

    public void ScopeDown()
    {
        // A new drag starts only from idle, so pressing the other button mid-drag has no effect.
        if (state == 0)
        {
            state = 1;
        }
    }

    public void ScopeUp()
    {
        if (state == 1)
        {
            state = 0;
        }
    }

    public void FireDown()
    {
        if (state == 0)
        {
            state = 2;
        }
    }

    public void FireUp()
    {
        if (state == 2)
        {
            state = 0;
        }
    }

    public void Resize()
    {
        // The slider value is cut to an integer, so both buttons stay square at whole-number
        // sizes.
        int SizeVal = (int)SizeSlider.value;
        FireButton.sizeDelta = new Vector2(SizeVal, SizeVal);
        ScopeButton.sizeDelta = new Vector2(SizeVal, SizeVal);
    }
}
