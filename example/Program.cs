// The start: builds one scene, runs its frames in Unity's place and acts as the player.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// The one scene: a creature on a terrain, the player, the health bar, the ads and the T-rex.
public class Scene
{
    public GameObject creature, player, healthbar, trex;
    public Terrain terrain;

    public Scene()
    {
        Engine.NewScene();
        terrain = new GameObject("Terrain").AddComponent<Terrain>();
        creature = new GameObject("raptor") { transform = { position = new Vector3(200, 6, 300) } };
        creature.AddComponent<Animation>();
        creature.AddComponent<NavMeshAgent>();
        dinobrain brain = creature.AddComponent<dinobrain>();
        brain.terrain = terrain;
        brain.childname = "model";
        new GameObject("model").AddComponent<SkinnedMeshRenderer>().transform.parent = creature.transform;
        player = new GameObject("player");
        player.AddComponent<Collider>();
        healthbar = new GameObject("Healthbar");
        healthbar.AddComponent<Image>();
        healthbar.AddComponent<Healthbar>();
        new GameObject("ads").AddComponent<Admanager>();
        trex = new GameObject("Trex_animations(legacy)");
        trex.AddComponent<Animation>();
        trex.AddComponent<trexbahviour>();
    }

    public static string Clip(GameObject o) =>
        new[] { "idle", "walk", "run", "swing", "die", "walkFW" }.FirstOrDefault(o.GetComponent<Animation>().IsPlaying) ?? "none";

    // The player stands this far from the creature; meeting it, the player enters its trigger.
    public void Stand(float distance)
    {
        Vector3 at = creature.transform.position;
        player.transform.position = new Vector3(at.x + distance, at.y, at.z);
    }

    public void Meet(float distance)
    {
        Stand(distance);
        creature.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
    }
}

public static class Program
{
    static Scene scene;
    static int frame;
    static string last;

    // Runs frames of 0.1 s until the condition holds or the game quits, printing what is seen
    // whenever it changes and every 5 s. The T-rex is moved for its first 2 s.
    static void Run(Func<bool> until)
    {
        for (bool running = true; running && !until();)
        {
            running = Engine.Frame(0.1f);
            if (++frame <= 20) scene.trex.transform.position = new Vector3(frame / 10f, 0, 0);
            Vector3 p = scene.creature.transform.position;
            string seen = $"creature {Scene.Clip(scene.creature)}, T-rex {Scene.Clip(scene.trex)}, health bar {scene.healthbar.GetComponent<Image>().fillAmount:0.0}";
            if (seen != last || frame % 50 == 0) Console.WriteLine($"{frame / 10f,6:0.0}s at ({p.x:0}, {p.z:0}): {seen}");
            last = seen;
        }
    }

    static void Main()
    {
        scene = new Scene();
        Run(() => Scene.Clip(scene.creature) == "walk");
        Run(() => Scene.Clip(scene.creature) == "idle");
        int start = frame;
        scene.Meet(10);
        Run(() => frame > start + 70);
        scene.Stand(20);
        Run(() => frame > start + 100);
        scene.Meet(10);
        for (int hit = 1; hit <= 4; hit++)
        {
            scene.creature.SendMessage("ApplyDamage");
            Run(() => frame > start + 100 + hit * 10);
        }
        if (!Engine.Frame(0.1f)) Console.WriteLine("the game quit");
    }
}
