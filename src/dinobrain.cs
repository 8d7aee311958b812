/*
 * Drives one dinosaur through a NavMeshAgent and a legacy Animation component using an integer
 * mode state machine. Each frame, Update first checks for death, then tilts and turns the body
 * toward the agent's path on the terrain slope, then runs the branch for the current mode. Idle
 * schedules setDest after 20 seconds, which walks to a random point and returns to idle on
 * arrival. OnTriggerEnter with the player switches to defending when within 17 units, or running
 * otherwise. While defending, a dangerous dinosaur schedules modifiyhealth, which lowers the
 * player's health bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class dinobrain : MonoBehaviour
{
    /* variable declerations */

    private NavMeshAgent navagent;
    private Animation animator;
    private float weakness;
    public string name;
    public string childname;
    private GameObject child;
    public Terrain terrain;
    private Quaternion lookRotation;
    private bool defend;
    private GameObject enemy;
    private SkinnedMeshRenderer mr;
    public string defendanimation = "swing";
    public string runanimation = "run";
    private float energy = 500;
    public int type = 1; // 1-> herbivore or 2-> carnivore
    public bool dangerous = true; // deadly or not
    private float health = 100;
    /// <summary>
    /// The code uses 100 for dead; Update sets it when health falls to 20, and no mode branch
    /// matches it.
    /// </summary>
    private int mode = 1; // 1-> idle2->walking 3->running 4->defending 5->attacking 6->dead
    public float renderingRadius = 200;
    /// <summary>
    /// True while no setDest call is pending, so an idle stretch schedules only one Invoke.
    /// </summary>
    private bool flag = true;
    private bool play = true;
    private Vector3 oldpos = new Vector3(0, 0, 0);

    /// <summary>
    /// Keeps at most one modifiyhealth call pending while defending.
    /// </summary>
    private bool healthflag = true;

    void Start()
    {

        animator = gameObject.GetComponent<Animation>();
        // FindChild looks only at direct children, so childname must name a direct child that
        // carries the SkinnedMeshRenderer.
        child = FindChild(gameObject.name, childname);
        mr = child.GetComponent<SkinnedMeshRenderer>();
        navagent = gameObject.GetComponent<NavMeshAgent>();

        weakness = Random.Range(0, 3);
        energy = Random.Range(100, 500);
        // Rotation is set by orient so the body can tilt to the slope, so the agent must not
        // rotate it too.
        navagent.updateRotation = false;
        lookRotation = transform.rotation;
        oldpos = transform.position;
        animator.Play("idle");
    }
    public void ApplyDamage()
    {

        // Starting from 100, the fourth call brings health to 20, which triggers death in the next
        // Update.
        health -= 20;

    }
    GameObject FindChild(string pRoot, string pName)
    {
        foreach (Transform child in transform)
        {

            if (child.gameObject.name == pName)
            {
                return child.gameObject;

            }
        }
        return null;

    }
    Vector3 GetTerrainNormal()
    {
        Vector3 terrainPosition = transform.position - terrain.transform.position;
        // Converts world position to 0..1 terrain coordinates. For example, with the terrain at
        // the origin and size 500 by 500, position (250, y, 125) gives (0.5, 0.25).
        Vector2 mapPosition = new Vector2(terrainPosition.x / terrain.terrainData.size.x, terrainPosition.z / terrain.terrainData.size.z);
        return terrain.terrainData.GetInterpolatedNormal(mapPosition.x, mapPosition.y);
    }

    void orient()
    {
        //Orient Systems
        Vector3 terrainNormal = GetTerrainNormal();


        Vector3 steerVector = navagent.steeringTarget - transform.position;

        //This makes my unit only orient based on the xz plane
        steerVector.y = 0;


        // Near the steering target the flattened vector is almost zero, so the last lookRotation
        // is kept instead of being rebuilt from it.
        if (steerVector.magnitude > 0.1 && terrainNormal.magnitude > 0.1)
        {
            //This causes the unit to turn to face the path the NavMeshAgent has set out for it
            Quaternion rot = Quaternion.LookRotation(steerVector, Vector3.up);



            //This causes the unit's model to match the normal of the terrain
            Quaternion newRot = Quaternion.FromToRotation(Vector3.up, terrainNormal);



            // Yaws toward the path first, then applies the slope tilt on top.
            lookRotation = newRot * rot;
        }


        //Turn to look in direction of your NavMeshAgent has indicated it wants to go (in lookRotation)
        transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, Time.deltaTime / 0.2f);

    }

    void FixedUpdate()
    {


    }


    Vector3 getrandomdest()
    {
        return new Vector3(Random.Range(0, 250), 0, Random.Range(270, 500));
    }

    void stopdieani()
    {
        animator.Stop();
    }
    void Update()
    {
        // end game--trex

        if (health <= 20 && play)
        {
            // Runs once because play is cleared. Setting defend to true also makes any pending
            // setDest do nothing.
            mode = 100;
            navagent.Stop();
            defend = true;
            animator.Play("die");
            // Stops all clips one second after die starts.
            Invoke("stopdieani", 1f);
            play = false;
            GameObject.Find("Healthbar").GetComponent<Healthbar>().ModifyHealth(1000);

        }

        orient();

        // idle

        if (mode == 1)
        {

            if (flag)
            {
                // The 20-second wait is scheduled once and flag blocks a new Invoke each frame.
                // setDest sets flag back to true.
                Invoke("setDest", 20f);
                flag = false;
            }
            animator.Play("idle");

        }

        // walking mode

        if (mode == 2)
        {
            // Destinations have y = 6, so height also counts toward the 5-unit arrival distance.
            if (Vector3.Distance(transform.position, navagent.destination) <= 5)
            {
                setMode(1);
                flag = true;
                navagent.Stop();
            }
            animator.Play("walk");

        }


        // running mode

        if (mode == 3)
        {
            // enemy was set by OnTriggerEnter, which is the only way into running mode.
            if (Vector3.Distance(enemy.transform.position, transform.position) >= 300f)
            {
                setMode(1);
                flag = true;
                navagent.speed = 3f;
                defend = false;

            }


            navagent.Resume();
            animator.Play(runanimation);

        }


        // defending

        if (mode == 4 )
        {
            
            // 17 matches the stay-or-flee distance in OnTriggerEnter, so the player stepping back
            // out of it turns defending into running.
            if (Vector3.Distance(enemy.transform.position, transform.position) >= 17f)
            {
                
                //enemy fled
                setMode(3);
                // run in the dest 
                navagent.speed = 3f;
                navagent.destination = selectRandomDest();

            }
            if (healthflag)
            {

                if (dangerous)
                {
                  

                    // Deals damage two seconds later. healthflag stays false until that call ends.
                    Invoke("modifiyhealth", 2f);


                }
                healthflag = false;

            }
            // look at
            transform.LookAt(enemy.transform.position);


            animator.Play(defendanimation);


        }
        oldpos = transform.position;

    }



    void modifiyhealth()
    {
        Healthbar hb = GameObject.Find("Healthbar").GetComponent<Healthbar>();

        // Damage lands only if the dinosaur is still defending when the call fires, so running
        // away within the 2 seconds cancels it.
        if (mode == 4)
        {
            hb.ModifyHealth(100);
        }


        healthflag = true;
    }

    void setDest()
    {
        if (!defend)
        {
            flag = true;
            navagent.destination = selectRandomDest();
            navagent.Resume();
            setMode(2);
        }

    }


    /// <summary>
    /// The parameter hides the field, hence this.mode. Stopping the current clip lets the next
    /// mode's Play start fresh.
    /// </summary>
    void setMode(int mode)
    {
        animator.Stop();
        this.mode = mode;
    }



    // hit detect

    private void OnTriggerEnter(Collider col)
    {

        // A dead dinosaur (mode 100) ignores the player.
        if (mode != 100 && col.gameObject.name == "player")
        {

            if (Vector3.Distance(transform.position, GameObject.Find("player").transform.position) <= 17)
            {
                //player stayed
                defend = true;
                navagent.Stop();
                animator.Stop();
                navagent.speed = 9f;
                setMode(4);
            }

            else
            {
                defend = true;
                //player fled
                navagent.speed = 9f;
                navagent.destination = selectRandomDest();
                animator.Stop();
                setMode(3);

            }
            // Set in both branches before Update runs again, which reads enemy in modes 3 and 4.
            enemy = GameObject.Find("player");


        }


    }
    Vector3 selectRandomDest()
    {
        // With the int overload the upper bounds are exclusive: x from -3 to 457 and z from 20 to
        // 670, at height 6.
        return new Vector3(Random.Range(-3, 458), 6, Random.Range(20, 671));
    }
    public void die()
    {
        // Update sees health at or below 20 on its next run and plays the death sequence.
        health = 0;
    }
}
