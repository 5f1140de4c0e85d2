/*
 * Runs the match's single live target. Start caches MatchController and collects the active map's
 * "Respawn" points; InitMatch clears the hit count and spawns a copy of TargetModel at a random
 * point. When MovingTarget is set, Update walks the target from point to point. Fire counts a hit
 * only when the camera's forward lies within HitAngle of the target, then deletes it or lowers its
 * health and spawns the next at another point. After a map change, UpdateSpawns has to run before
 * InitMatch, since the spawn indices index that array.
 */
using UnityEngine;

public class TargetController : MonoBehaviour
{
    public GameObject TargetModel;
    public bool HumanoidTarget;
    public bool MovingTarget;
    public int HitNum;

    //Degrees between the camera's aim and the target's centre that still hit
    public float HitAngle = 3f;
    /// <summary>
    /// Health a humanoid loses per hit; if it starts at 100, the third hit brings it to -2.
    /// </summary>
    public float HumanoidDamage = 34f;

    GameObject[] Spawns;
    GameObject Target;
    int SpawnIndex;
    int NextIndex;

    MatchController MatchContrObj;

    void Start()
    {
        MatchContrObj = GetComponent<MatchController>();
        UpdateSpawns();
    }

    void Update()
    {
        if (MovingTarget && Target != null)
        {
            Vector3 Goal = Spawns[NextIndex].transform.position;
            // Speed is SliderSpeed in units per second: at 2 and 0.02 s per frame, 0.04 units a
            // frame.
            Target.transform.position = Vector3.MoveTowards(Target.transform.position, Goal, MatchContrObj.SliderSpeed.value * Time.deltaTime);
            // MoveTowards lands exactly on the goal once it is within reach, so the equality test
            // does fire.
            if (Target.transform.position == Goal)
            {
                SpawnIndex = NextIndex;
                NextIndex = OtherSpawn(SpawnIndex);
            }
        }
    }

    public void UpdateSpawns()
    {
        //Only active objects are found, so the points come from the map that is enabled now
        Spawns = GameObject.FindGameObjectsWithTag("Respawn");
    }

    public void InitMatch()
    {
        HitNum = 0;
        SpawnIndex = Random.Range(0, Spawns.Length);
        Spawn();
    }

    public void Fire()
    {
        Camera.main.GetComponent<CameraSwipeRotate>().Recoil();
        GetComponent<AudioSource>().Play();

        //A dying target has lost its tag and can't be hit again
        if (Target == null || Target.tag != "Target")
        {
            return;
        }
        Transform Cam = Camera.main.transform;
        // For example, a target 10 units ahead and 0.5 to the side is about 2.9° off, still a hit
        // at 3°.
        if (Vector3.Angle(Cam.forward, Target.transform.position - Cam.position) > HitAngle)
        {
            return;
        }

        if (HumanoidTarget)
        {
            HumanoidTargetScript Human = Target.GetComponent<HumanoidTargetScript>();
            Human.Health -= HumanoidDamage;
            if (Human.Health > 0)
            {
                // A wounded humanoid stays put, and the kill count is unchanged.
                return;
            }
            Human.Delete();
        }
        else
        {
            Target.GetComponentInChildren<Deleter>().Delete();
        }
        // Only kills count towards HitNum.
        HitNum++;
        SpawnIndex = OtherSpawn(SpawnIndex);
        Spawn();
    }

    public void EndMatch()
    {
        Destroy(Target);
        Target = null;
    }

    public void StopAudio()
    {
        GetComponent<AudioSource>().Stop();
    }

    void Spawn()
    {
        Target = Instantiate(TargetModel, Spawns[SpawnIndex].transform.position, Quaternion.identity);
        Target.SetActive(true);
        NextIndex = OtherSpawn(SpawnIndex);
    }

    int OtherSpawn(int Index)
    {
        //Any point but this one, when the map has more than one
        return (Index + Random.Range(1, Spawns.Length)) % Spawns.Length;
    }
}
