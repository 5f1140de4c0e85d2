/*
 * Compares each frame's position with the previous frame's so a moving object runs and turns to
 * face its horizontal travel direction, and goes idle when still.
 */
using UnityEngine;

public class HumanoidMover : MonoBehaviour
{
    Vector3 ExPos;
    Vector3 NowPos;
    Vector3 Vel;
    Animator anim;

    void Start()
    {
        ExPos = transform.position;
        anim = GetComponentInChildren<Animator>();
    }


    void Update()
    {
        NowPos = transform.position;
        Vel = (NowPos- ExPos).normalized;

        if( Vel != Vector3.zero ){
            anim.SetBool("Running", true);
            transform.LookAt( transform.position + new Vector3(Vel.x, 0, Vel.z ) );
        }else{
            anim.SetBool("Running", false);

        }


        // Stored last, so the next frame measures only that frame's movement.
        ExPos = NowPos;
    }
}
