using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using admob;
using Heyzap;
using SWS;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// A level's scene, built in code as the Unity scene holds it for PassengersController: the bus with every inspector
/// field set, the tagged paths, passengers and camera points, and one trigger for each stop tag. Art and sound are
/// blank placeholders: empty objects and named, silent clips.
/// </summary>
public class LevelScene
{
    public readonly GameObject bus;
    public readonly PassengersController controller;
    public readonly PathManager[] routes = new PathManager[2];
    public readonly PathManager[] passengerPaths = new PathManager[9];
    public readonly GameObject[] passengers = new GameObject[9];
    public readonly Dictionary<string, GameObject> triggers = new Dictionary<string, GameObject>();

    /// <summary>Sets the level as the menu does and builds its scene.</summary>
    public LevelScene(int level, params string[] tags)
    {
        MenuManager.levelNumber = level;
        // This must come before any object is made, because NewScene clears the engine's object
        // list; an object made earlier would never get Start or Update.
        Engine.NewScene();

        bus = new GameObject("Bus");
        bus.AddComponent<Rigidbody>();
        controller = bus.AddComponent<PassengersController>();
        controller.mainCamera = Make("Main Camera", null, new Vector3(0, 5, -12));
        // An object made inactive here gets no Start or Update and cannot be found by tag until
        // something enables it.
        controller.otherCamera = Make("Stop Camera", null, default, false);
        controller.otherCamera.AddComponent<Animator>().enabled = false;
        controller.gameplayPanel = Make("Gameplay Panel");
        controller.completePanel = Make("Complete Panel", null, default, false);
        controller.failPanel = Make("Fail Panel", null, default, false);
        controller.loadpenal = Make("Loading Panel", null, default, false);
        controller.final_15 = Make("Final 15", null, default, false);
        controller.drop_15 = Make("Drop 15", null, default, false);
        controller.doorOpenSound = Sound("Door");
        controller.thanxSound = Sound("Thank you");
        controller.gameplaySound = Sound("Gameplay Music");
        controller.gameplaySound.Play();
        controller.doorFront = Make("Front Door").AddComponent<Animator>();
        controller.doorBack = Make("Back Door").AddComponent<Animator>();
        controller.bus = bus.AddComponent<Animator>();
        controller.sittingCubes = Enumerable.Range(1, 9).Select(i => Make("Sitting Cube " + i, null, default, false)).ToArray();
        // Twenty silent clips named Station 0 to Station 19; Report and the tests can tell which
        // one was announced only by its name.
        controller.stationNames = Enumerable.Range(0, 20).Select(i => new AudioClip { name = "Station " + i }).ToArray();

        GameObject roads = Make("Roads", "PathManager");
        for (int r = 0; r < 2; r++)
        {
            routes[r] = Path("Route " + r, roads, new Vector3(-100, 0, 20 + 10 * r), new Vector3(100, 0, 20 + 10 * r));
        }
        controller.trafficVehicles = Enumerable.Range(0, 6).Select(i => Make("Car " + i)).ToArray();
        foreach (GameObject car in controller.trafficVehicles)
        {
            // At 10 units a second, one second of frames moves a car by up to 10 units once it has
            // a route to follow.
            car.AddComponent<splineMove>().speed = 10;
        }

        GameObject walks = Make("Passenger Paths", "PathManagerPassengers");
        for (int i = 0; i < 9; i++)
        {
            // From the stop, to the door, to the seat.
            passengerPaths[i] = Path("Walk " + i, walks, new Vector3(4 + i, 0, 6), new Vector3(1, 0, 1), new Vector3(-1, 0.5f, 4 - i));
            // Each passenger stands on the first point of its walk and is tagged Passenger_1 to
            // Passenger_9, so Where reports it as at the stop until something moves or hides it.
            passengers[i] = Make("Passenger " + (i + 1), "Passenger_" + (i + 1), new Vector3(4 + i, 0, 6));
            passengers[i].AddComponent<Animator>();
            passengers[i].AddComponent<splineMove>();
        }
        Make("Camera Point 1", "CamPos_1", new Vector3(6, 2, 3));
        Make("Camera Point 2", "CamPos_2", new Vector3(-2, 2, 0));

        foreach (string tag in tags)
        {
            // Level 15's drop and finish triggers are the objects its first pickup enables.
            triggers[tag] = level == 15 && tag == "Drop" ? controller.drop_15
                : level == 15 && tag == "Final" ? controller.final_15 : Make(tag, tag);
            // At level 15, Drop and Final keep the inactive drop_15 and final_15 objects, so
            // Engine.Enter ignores them until they are activated; any other tag gets a new active
            // object with that name and tag.
            triggers[tag].tag = tag;
            triggers[tag].AddComponent<Collider>();
        }
    }

    /// <summary>The level's passenger slots, as the controller set them up; null where it set up none.</summary>
    public GameObject[] Slots => (GameObject[])typeof(PassengersController)
        .GetField("passengers", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(controller);

    /// <summary>Drives the bus into the tag's trigger and lets the stop run for the given time.</summary>
    public void Drive(string tag, float seconds = 30)
    {
        // Enter does nothing when the trigger is inactive or has no Collider, so driving into an
        // object that is not enabled only lets time pass.
        Engine.Enter(bus, triggers[tag]);
        // The default of 30 seconds is 1500 frames of 0.02 s each.
        Engine.Advance(seconds);
    }

    /// <summary>Where a passenger stands on its path: at the stop, on its seat, walking, or hidden.</summary>
    public string Where(int slot)
    {
        Vector3[] points = passengerPaths[slot].GetPathPoints();
        Vector3 at = passengers[slot].transform.position;
        // Hidden is checked first, so a passenger put away on its seat still reads as hidden.
        // Otherwise positions match within 0.01 units: at points[0], (4 + slot, 0, 6), it is at
        // the stop; at the last point it is on the seat; anywhere else, the door point included,
        // it is walking.
        return !passengers[slot].activeSelf ? "hidden"
            : Vector3.Distance(at, points[0]) < 0.01f ? "at the stop"
            : Vector3.Distance(at, points[points.Length - 1]) < 0.01f ? "on the seat" : "walking";
    }

    /// <summary>Where each of the level's passenger slots stands, in slot order.</summary>
    public string[] Places() => Enumerable.Range(0, Slots?.Length ?? 0).Select(Where).ToArray();

    /// <summary>
    /// One snapshot: a line for each slot, then the announcer, doors, bus and music, and the
    /// level-end block only once Timer.stop is set.
    /// </summary>
    public string Report(string after)
    {
        string[] places = Places();
        StringBuilder text = new StringBuilder($"after {after}: {places.Length} passengers\n");
        for (int i = 0; i < places.Length; i++)
        {
            text.Append($"  slot {i}: {places[i]}\n");
        }
        AudioSource announcer = controller.thanxSound;
        text.Append($"  announced: {(announcer.isPlaying ? announcer.clip.name : "nothing")}\n");
        text.Append($"  doors: {(controller.doorFront.GetBool("DoorOpen") ? "open" : "closed")}, bus: "
            + $"{(bus.GetComponent<Rigidbody>().isKinematic ? "frozen" : "free")}, music: {(controller.gameplaySound.isPlaying ? "on" : "off")}\n");
        if (Timer.stop)
        {
            Admob admob = Admob.Instance();
            // Only the first of AdMob, Heyzap and Unity Ads that reports shown is named, checked
            // in that order.
            string advert = admob.interstitialShown ? "AdMob interstitial" : HZVideoAd.shown ? "Heyzap video"
                : Advertisement.shown ? "Unity Ads" : "none";
            text.Append($"  progress: UnLockedLevelsCity {PlayerPrefs.GetInt("UnLockedLevelsCity")}, "
                + $"UnLockedLevelsOffroad {PlayerPrefs.GetInt("UnLockedLevelsOffroad")}\n");
            text.Append($"  timer: GameOverChecker {Timer.GameOverChecker}, stop {Timer.stop}\n");
            text.Append("  panels: " + string.Join(", ", new[] { controller.gameplayPanel, controller.loadpenal, controller.completePanel }
                .Where(p => p.activeSelf).Select(p => p.name)) + "\n");
            text.Append($"  banner: {admob.banner ?? "none"}"
                + (admob.banner == null ? "" : $" {admob.bannerSize.width}x{admob.bannerSize.height} {admob.bannerPosition}") + "\n");
            text.Append($"  advert: {advert}, volume {AudioListener.volume}\n");
            text.Append($"  camera: {controller.mainCamera.transform.position}, circling the bus at {bus.transform.position}\n");
        }
        return text.ToString();
    }

    /// <summary>
    /// Every object goes through here, and the GameObject constructor adds it to the engine's
    /// scene. A null tag becomes Untagged.
    /// </summary>
    static GameObject Make(string name, string tag = null, Vector3 position = default, bool active = true)
    {
        GameObject made = new GameObject(name) { tag = tag ?? "Untagged" };
        made.transform.position = position;
        made.SetActive(active);
        return made;
    }

    static AudioSource Sound(string clip)
    {
        AudioSource source = Make(clip + " Sound").AddComponent<AudioSource>();
        source.clip = new AudioClip { name = clip };
        return source;
    }

    static PathManager Path(string name, GameObject parent, params Vector3[] points)
    {
        GameObject path = Make(name);
        path.transform.SetParent(parent.transform);
        // Waypoints become the path's children in the order given, and PathManager reads its
        // points from its children in that order. The positions are world positions, set before
        // parenting.
        foreach (Vector3 point in points)
        {
            Make("Waypoint", null, point).transform.SetParent(path.transform);
        }
        return path.AddComponent<PathManager>();
    }
}
