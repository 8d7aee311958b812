using UnityEngine;

/// <summary>
/// Plays walk or idle depending on whether the model moved since the last frame.
/// </summary>
public class trexbahviour : MonoBehaviour
{
    private Animation ani;
    private Vector3 pos;
    GameObject trex;

    // Start is called before the first frame update
    void Start()
    {

        trex = GameObject.Find("Trex_animations(legacy)");
        pos = trex.transform.position;
        ani = trex.GetComponent<Animation>();
    }

    // Update is called once per frame
    void Update()
    {
        // Moving at least 0.05 units in one frame counts as walking.
        if (Vector3.Distance(trex.transform.position, pos) >= 0.05f)
        {
            ani.Play("walkFW");
        }

        else
        {
            ani.Play("idle");
        }
        pos = trex.transform.position;



    }
}
