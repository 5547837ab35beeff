/*
 * Runs a bus passenger level in Unity. When this vehicle's collider enters tagged trigger zones,
 * timed coroutines stop it, open the doors, walk passenger objects on or off along spline paths,
 * switch cameras and play station announcements. The run ends with level-unlock progress and ads.
 * Start reads MenuManager.levelNumber to size the passenger arrays and show the first group. Each
 * pickup coroutine reveals the next group one stop ahead, and the matching ActiveWalk method
 * starts that group walking at the following stop. The field counter, set during setup, is the
 * offset the second-stop code shares, and traffic and passenger paths come from tagged PathManager
 * objects found one second after Start.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using SWS;
using admob;
using Heyzap;
using UnityEngine.Advertisements;


/// <summary>
/// Must sit on the object that has the Rigidbody and the collider receiving trigger events, because
/// every stop coroutine toggles this gameObject's Rigidbody and OnTriggerEnter switches on the
/// zone's tag.
/// </summary>
public class PassengersController : MonoBehaviour
{
    /// <summary>
    /// Static, so one value is shared by every instance. When false, gameplaySound stays silent
    /// after each stop instead of resuming.
    /// </summary>
    public static bool sound = true;


    public GameObject mainCamera;
    public GameObject otherCamera;
    public GameObject gameplayPanel;
    public GameObject completePanel;
    public GameObject failPanel;
    /// <summary>
    /// Both objects are switched on only at the first pickup of level 15, inside OnTriggerEnter.
    /// </summary>
    public GameObject final_15, drop_15;
    public GameObject pathManager;
    public GameObject pathManagerPassengers;
    public GameObject loadpenal;
    public AudioSource doorOpenSound;
    public AudioSource thanxSound;
    public AudioSource gameplaySound;

    public Animator doorFront;
    public Animator doorBack;
    public Animator bus;

    /// <summary>
    /// Filled in StartInitial from the first and second child of the object tagged PathManager, and
    /// used only for traffic vehicles.
    /// </summary>
    private PathManager path_1;
    private PathManager path_2;
    /// <summary>
    /// The pickup coroutines switch indices 0 to 8 on and off, so the array needs at least nine
    /// entries.
    /// </summary>
    public GameObject[] sittingCubes;
    public GameObject[] trafficVehicles;

    /// <summary>
    /// Holds one path per child of the PathManagerPassengers object, in child order. Passenger i is
    /// always given passengersPath[i], so child order must match the Passenger_N tags.
    /// </summary>
    private PathManager[] passengersPath;
    /// <summary>
    /// Indexed from levelNumber with a different offset at each stop. For example, level 5 uses
    /// entries 4, 5, 6, 7, 8 and 9 over its six stops, and level 16 uses 15, 14, 13, 12, 11 and 10.
    /// </summary>
    public AudioClip[] stationNames;

    /// <summary>
    /// Keeps the clip assigned in the inspector, because every stop overwrites thanxSound.clip with
    /// a station name. LevelComplete puts this clip back.
    /// </summary>
    private AudioClip thanxClip;
    /// <summary>
    /// Once set by LevelComplete, Update orbits the main camera every frame. Nothing in this class
    /// clears it.
    /// </summary>
    private bool rotateCamera = false;

    /// <summary>
    /// Both arrays are created in PassengersInit with the same length, so passengerAnimators[i]
    /// always belongs to passengers[i].
    /// </summary>
    GameObject[] passengers;
    Animator[] passengerAnimators;

    private void Start()
    {
        // StartInitial fills passengersPath after 1 s. PassengersInit first reads that array after
        // waits totalling 2 s, so the Invoke delay must stay shorter than that sum.
        Invoke("StartInitial", 1f);

       
        // Maps level to passenger count: 1 and 11 give 2; 2, 3, 12 and 13 give 3; 4, 5, 14, 15 and
        // 16 give 4; 6 and 8 give 5; 7, 9 and 17 give 6; 10 and 18 give 8; 19 and 20 give 9. Any
        // other level starts no setup, and the passenger arrays stay null.
        if (MenuManager.levelNumber == 1 || MenuManager.levelNumber == 11)
        {
            StartCoroutine(PassengersInit(2));

        }
        else if (MenuManager.levelNumber == 2 || MenuManager.levelNumber == 12 || MenuManager.levelNumber == 13 || MenuManager.levelNumber == 3)
        {
            StartCoroutine(PassengersInit(3));

        }
        else if (MenuManager.levelNumber == 4 || MenuManager.levelNumber == 5 || MenuManager.levelNumber == 14 || MenuManager.levelNumber == 15 || MenuManager.levelNumber == 16)
        {
            StartCoroutine(PassengersInit(4));

        }
        else if (MenuManager.levelNumber == 6 || MenuManager.levelNumber == 8)
        {
            StartCoroutine(PassengersInit(5));
        }
        else if (MenuManager.levelNumber == 7 || MenuManager.levelNumber == 9 || MenuManager.levelNumber == 17)
        {
            StartCoroutine(PassengersInit(6));
        }
        else if (MenuManager.levelNumber == 10 || MenuManager.levelNumber == 18)
        {
            StartCoroutine(PassengersInit(8));
        }
        else if (MenuManager.levelNumber == 19 || MenuManager.levelNumber == 20)
        {
            StartCoroutine(PassengersInit(9));
        }
        
        // Saved before any stop can replace the clip.
        thanxClip = thanxSound.clip;
    }

    private void StartInitial()
    {

        // Runs once through Invoke. Both tagged objects must exist in the scene by then.
        pathManager = GameObject.FindGameObjectWithTag("PathManager");

        path_1 = pathManager.transform.GetChild(0).GetComponent<PathManager>();
        path_2 = pathManager.transform.GetChild(1).GetComponent<PathManager>();

        for (int i = 0; i < trafficVehicles.Length; i++)
        {
            // Vehicles at indices 0 to 4 follow the first child path, and every later vehicle
            // follows the second.
            if (i >= 0 && i <= 4)
            {
                trafficVehicles[i].GetComponent<splineMove>().pathContainer = path_1;
                trafficVehicles[i].GetComponent<splineMove>().StartMove();
            }
            else
            {
                trafficVehicles[i].GetComponent<splineMove>().pathContainer = path_2;
                trafficVehicles[i].GetComponent<splineMove>().StartMove();
            }
        }


        pathManagerPassengers = GameObject.FindGameObjectWithTag("PathManagerPassengers");

        // Sized by the number of children, not by the passenger count, so it may hold more paths
        // than the level uses.
        passengersPath = new PathManager[pathManagerPassengers.transform.childCount];

        for (int i = 0; i < passengersPath.Length; i++)
        {
            passengersPath[i] = pathManagerPassengers.transform.GetChild(i).GetComponent<PathManager>();
        }
    }

    private void Update()
    {
        if (rotateCamera)
        {
            // At 30 degrees per second around this vehicle's position, the camera completes one
            // circle every 12 seconds.
            mainCamera.transform.RotateAround(gameObject.transform.position, Vector3.up, 30 * Time.deltaTime);
        }
    }


    /// <summary>
    /// Holds the second camera at CamPos_1 for 10 s, then at CamPos_2 for 10 s, then hands back to
    /// the main camera. The 20 s total spans a pickup's 15 to 20 s boarding wait.
    /// </summary>
    IEnumerator ChangeCamPositions()
    {
        mainCamera.SetActive(false);
        otherCamera.SetActive(true);
        otherCamera.transform.position = GameObject.FindGameObjectWithTag("CamPos_1").transform.position;
        otherCamera.transform.rotation = GameObject.FindGameObjectWithTag("CamPos_1").transform.rotation;
        yield return new WaitForSeconds(10);

        otherCamera.transform.position = GameObject.FindGameObjectWithTag("CamPos_2").transform.position;
        otherCamera.transform.rotation = GameObject.FindGameObjectWithTag("CamPos_2").transform.rotation;

        // The second camera's Animator runs only for car 0, and only during the second 10 s view.
        // It is switched off again before the main camera returns.
        if (MenuManager.carSelected == 0)
        {
            otherCamera.GetComponent<Animator>().enabled = true;
        }

        yield return new WaitForSeconds(10);

        if (MenuManager.carSelected == 0)
        {
            otherCamera.GetComponent<Animator>().enabled = false;
        }

        otherCamera.SetActive(false);
        mainCamera.SetActive(true);
    }


    /// <summary>
    /// The loop visits CamPos_1 and then CamPos_2 for 3 s each, and a final 0.5 s wait follows. The
    /// main camera therefore returns 6.5 s after a drop begins.
    /// </summary>
    IEnumerator ChangeDropCam()
    {
        mainCamera.SetActive(false);
        otherCamera.SetActive(true);
        // i runs 1 and 2 only, giving tags "CamPos_1" and "CamPos_2".
        for (int i = 1; i < 3; i++)
        {
            otherCamera.transform.position = GameObject.FindGameObjectWithTag("CamPos_" + i).transform.position;
            otherCamera.transform.rotation = GameObject.FindGameObjectWithTag("CamPos_" + i).transform.rotation;
            yield return new WaitForSeconds(3);
        }

        yield return new WaitForSeconds(0.5f);

        otherCamera.SetActive(false);
        mainCamera.SetActive(true);
    }

    /// <summary>
    /// Finds Passenger_1 … Passenger_count by tag, hides them all, then shows the first group at
    /// the first stop. Tags must exist for every slot or the lookup returns null.
    /// </summary>
    IEnumerator PassengersInit(int count)
    {
        // The arrays exist before the first wait. The slot contents are filled 0.75 s later.
        passengers = new GameObject[count];
        passengerAnimators = new Animator[count];

        yield return new WaitForSeconds(0.75f);

        for (int i = 0; i < count; i++)
        {
            passengers[i] = GameObject.FindGameObjectWithTag("Passenger_" + (i + 1));
            passengerAnimators[i] = passengers[i].GetComponent<Animator>();
        }
        yield return new WaitForSeconds(0.5f);

        // Every passenger is hidden with its Animator and spline mover disabled. Each group then
        // becomes visible only when a stop reveals it.
        for (int i = 0; i < passengers.Length; i++)
        {
            passengers[i].SetActive(false);
            passengerAnimators[i].enabled = false;
            passengers[i].GetComponent<splineMove>().enabled = false;
        }

        yield return new WaitForSeconds(0.75f);

        // These levels show three passengers at the first stop and the rest show two. The while
        // loop leaves counter at 3 or 2, and PickupPassengers later starts the second group from
        // that index.
        if (MenuManager.levelNumber == 2 || MenuManager.levelNumber == 3 || MenuManager.levelNumber == 6 || MenuManager.levelNumber == 10 || MenuManager.levelNumber == 12 || MenuManager.levelNumber == 13 || MenuManager.levelNumber == 17 || MenuManager.levelNumber == 18 || MenuManager.levelNumber == 19 || MenuManager.levelNumber == 20)
        {
            while (counter < 3)
            {
                passengers[counter].SetActive(true);
                passengerAnimators[counter].enabled = true;
                passengers[counter].GetComponent<splineMove>().enabled = true;
                passengers[counter].GetComponent<splineMove>().pathContainer = passengersPath[counter];
                counter++;
            }
        }
        else
        {
            while (counter < 2)
            {
                passengers[counter].SetActive(true);
                passengerAnimators[counter].enabled = true;
                passengers[counter].GetComponent<splineMove>().enabled = true;
                passengers[counter].GetComponent<splineMove>().pathContainer = passengersPath[counter];
                counter++;
            }
        }

    }


    /// <summary>
    /// Written only by PassengersInit. It stays at the size of the first group, 2 or 3, and is read
    /// as the start index of the second group.
    /// </summary>
    int counter;
    /// <summary>
    /// Each trigger zone is deactivated as soon as its tag is matched. This keeps repeated contacts
    /// from starting the same stop coroutine twice.
    /// </summary>
    void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject.tag == "Pickup")
        {
            // Level 15 alone turns on its extra drop and final zones at the first pickup.
            if (MenuManager.levelNumber == 15)
            {
                drop_15.SetActive(true);
                final_15.SetActive(true);
            }

            StartCoroutine(PickupPassengers());
            collider.gameObject.SetActive(false);
        }
        else if (collider.gameObject.tag == "Pick_2")
        {

            StartCoroutine(Pick_2Passengers());
            collider.gameObject.SetActive(false);

        }
        else if (collider.gameObject.tag == "Pick_3")
        {
            StartCoroutine(Pick_3Passengers());
            collider.gameObject.SetActive(false);
        }


        else if (collider.gameObject.tag == "Drop")
        {
            collider.gameObject.SetActive(false);
            StartCoroutine(DropPassengers_1());

        }
        else if (collider.gameObject.tag == "Drop_2")
        {
            collider.gameObject.SetActive(false);
            StartCoroutine(DropPassengers_2());

        }
        else if (collider.gameObject.tag == "Drop_3")
        {
            collider.gameObject.SetActive(false);
            StartCoroutine(DropPassengers_3());
        }

        else if (collider.gameObject.tag == "FinalDrop")
        {
            StartCoroutine(DropPassengers_Final());
            collider.gameObject.SetActive(false);
        }

        else if (collider.gameObject.tag == "Final")
        {
            collider.gameObject.SetActive(false);
            StartCoroutine(LevelComplete());
        }


    }


    /// <summary>
    /// First stop. It freezes the vehicle, opens the doors and lowers the bus, then walks the first
    /// group aboard. After 15 s it closes up and restores physics. It then plays the station clip,
    /// resumes music if sound is on, and reveals the second group at their own paths for the next
    /// stop.
    /// </summary>
    IEnumerator PickupPassengers()
    {
        StartCoroutine(ChangeCamPositions());
        // Kinematic mode stops physics from moving the vehicle while the doors are open. It is set
        // back to false once the doors close.
        gameObject.GetComponent<Rigidbody>().isKinematic = true;

        // Shown for the length of the stop and hidden again at its end.
        for (int i = 0; i < 9; i++)
        {
            sittingCubes[i].SetActive(true);
        }

        yield return new WaitForSeconds(0.5f);

        doorOpenSound.Play();
        gameplaySound.Stop();

        // Each Animator bool pair is always set as opposites, so the door and bus state machines
        // get one state at a time. The same pattern closes them later.
        doorFront.SetBool("DoorOpen", true);
        doorFront.SetBool("DoorClose", false);

        doorBack.SetBool("DoorOpen", true);
        doorBack.SetBool("DoorClose", false);

        bus.SetBool("Down", true);
        bus.SetBool("Up", false);

        yield return new WaitForSeconds(0.5f);

        // Walks exactly the group PassengersInit revealed, using the same level list.
        ActiveWalk_1();

        // Boarding time before the doors start closing. Passengers still walking at that point
        // keep moving along their splines.
        yield return new WaitForSeconds(15f);

        doorOpenSound.Play();

        yield return new WaitForSeconds(1f);

        doorFront.SetBool("DoorClose", true);
        doorFront.SetBool("DoorOpen", false);

        doorBack.SetBool("DoorClose", true);
        doorBack.SetBool("DoorOpen", false);

        bus.SetBool("Down", false);
        bus.SetBool("Up", true);

        // Physics is handed back before the announcement, so the player can drive off while it
        // plays.
        gameObject.GetComponent<Rigidbody>().isKinematic = false;

        yield return new WaitForSeconds(3f);

        // Example: level 5 plays stationNames[4].
        thanxSound.clip = stationNames[MenuManager.levelNumber - 1];
        thanxSound.Play();

        yield return new WaitForSeconds(2f);
        // The music was stopped when the doors opened. It resumes only when the static sound flag
        // is on.
        if (sound) {gameplaySound.Play();}
        // Reveals the second group starting at counter. On levels 4 to 10, 14, 15, 16 and 18 it
        // shows two passengers, and on 17, 19 and 20 it shows three. Levels outside both lists
        // reveal no one here.
        if ((MenuManager.levelNumber >= 4 && MenuManager.levelNumber <= 10) 
            || MenuManager.levelNumber == 14 || MenuManager.levelNumber == 15 || MenuManager.levelNumber == 16 ||
            MenuManager.levelNumber == 18)
        {
            // Example: level 6 has 5 passengers and counter is 3, so indices 3 and 4 are shown. On
            // level 4, counter is 2 and indices 2 and 3 are shown.
            for (int i = counter; i < counter + 2; i++)
            {
                passengers[i].SetActive(true);
                passengerAnimators[i].enabled = true;
                passengers[i].GetComponent<splineMove>().enabled = true;
                passengers[i].GetComponent<splineMove>().pathContainer = passengersPath[i];
            }

        }
        else if (MenuManager.levelNumber == 17 || MenuManager.levelNumber == 19 || MenuManager.levelNumber == 20)
        {
            for (int i = counter; i < counter + 3; i++)
            {
                passengers[i].SetActive(true);
                passengerAnimators[i].enabled = true;
                passengers[i].GetComponent<splineMove>().enabled = true;
                passengers[i].GetComponent<splineMove>().pathContainer = passengersPath[i];
            }
        }



        yield return new WaitForSeconds(2f);

        // Runs 2 s after the reveal, at the very end of the stop.
        for (int i = 0; i < 9; i++)
        {
            sittingCubes[i].SetActive(false);
        }


    }

    /// <summary>
    /// Second pickup. It follows the same open, walk, close and announce sequence as
    /// PickupPassengers, but walks the group revealed there and then reveals the third group from
    /// the end of the array.
    /// </summary>
    IEnumerator Pick_2Passengers()
    {
        for (int i = 0; i < 9; i++)
        {
            sittingCubes[i].SetActive(true);
        }

        StartCoroutine(ChangeCamPositions());
        gameObject.GetComponent<Rigidbody>().isKinematic = true;


        yield return new WaitForSeconds(0.2f);

        doorFront.SetBool("DoorOpen", true);
        doorFront.SetBool("DoorClose", false);

        doorBack.SetBool("DoorOpen", true);
        doorBack.SetBool("DoorClose", false);

        bus.SetBool("Down", true);
        bus.SetBool("Up", false);

        yield return new WaitForSeconds(0.5f);

        // Walks the same index range that PickupPassengers revealed, so both methods must keep
        // matching level lists.
        ActiveWalk_2();

        doorOpenSound.Play();
        gameplaySound.Stop();

        yield return new WaitForSeconds(15f);

        doorOpenSound.Play();

        yield return new WaitForSeconds(0f);

        doorFront.SetBool("DoorClose", true);
        doorFront.SetBool("DoorOpen", false);

        doorBack.SetBool("DoorClose", true);
        doorBack.SetBool("DoorOpen", false);

        bus.SetBool("Down", false);
        bus.SetBool("Up", true);

        gameObject.GetComponent<Rigidbody>().isKinematic = false;

        yield return new WaitForSeconds(3f);


        // Example: level 5 plays stationNames[5], and level 16 plays stationNames[14].
        if (MenuManager.levelNumber < 15)
        {
            thanxSound.clip = stationNames[MenuManager.levelNumber];
            thanxSound.Play();
        }
        else if (MenuManager.levelNumber > 14)
        {
            thanxSound.clip = stationNames[MenuManager.levelNumber - 2];
            thanxSound.Play();
        }


        yield return new WaitForSeconds(2f);
        if (sound) { gameplaySound.Play(); }



        // Third group, counted from the end of the array. Levels 7 and 9 show the last two, level
        // 8 shows the last one, and levels 10, 18, 19 and 20 show the last three. Example: level
        // 19 has 9 passengers and shows indices 6, 7 and 8.
        if (MenuManager.levelNumber == 7 || MenuManager.levelNumber == 9)
        {
            for (int i = passengers.Length - 2; i < passengers.Length; i++)
            {
                passengers[i].SetActive(true);
                passengerAnimators[i].enabled = true;
                passengers[i].GetComponent<splineMove>().enabled = true;
                passengers[i].GetComponent<splineMove>().pathContainer = passengersPath[i];
            }
        }
        else if (MenuManager.levelNumber == 8)
        {
            // Level 8 has 5 passengers, so this reveals index 4 alone.
            passengers[passengers.Length - 1].SetActive(true);
            passengerAnimators[passengers.Length - 1].enabled = true;
            passengers[passengers.Length - 1].GetComponent<splineMove>().enabled = true;
            passengers[passengers.Length - 1].GetComponent<splineMove>().pathContainer = passengersPath[passengers.Length - 1];
        }
        else if (MenuManager.levelNumber == 10 || MenuManager.levelNumber == 18 || MenuManager.levelNumber == 19 || MenuManager.levelNumber == 20)
        {
            for (int i = passengers.Length - 3; i < passengers.Length; i++)
            {
                passengers[i].SetActive(true);
                passengerAnimators[i].enabled = true;
                passengers[i].GetComponent<splineMove>().enabled = true;
                passengers[i].GetComponent<splineMove>().pathContainer = passengersPath[i];
            }
        }


        yield return new WaitForSeconds(2f);

        for (int i = 0; i < 9; i++)
        {
            sittingCubes[i].SetActive(false);
        }
    }

    /// <summary>
    /// Third pickup. It walks the group revealed by Pick_2Passengers and reveals no one after it.
    /// Its boarding wait is the longest, at 20 s.
    /// </summary>
    IEnumerator Pick_3Passengers()
    {
        for (int i = 0; i < 9; i++)
        {
            sittingCubes[i].SetActive(true);
        }

        StartCoroutine(ChangeCamPositions());
        gameObject.GetComponent<Rigidbody>().isKinematic = true;

        yield return new WaitForSeconds(0.5f);

        doorFront.SetBool("DoorOpen", true);
        doorFront.SetBool("DoorClose", false);

        doorBack.SetBool("DoorOpen", true);
        doorBack.SetBool("DoorClose", false);

        bus.SetBool("Down", true);
        bus.SetBool("Up", false);

        yield return new WaitForSeconds(0.5f);

        doorOpenSound.Play();
        gameplaySound.Stop();

        ActiveWalk_3();

        // The camera coroutine ends at 20 s, about when this wait ends.
        yield return new WaitForSeconds(20f);

        doorOpenSound.Play();

        yield return new WaitForSeconds(1f);

        doorFront.SetBool("DoorClose", true);
        doorFront.SetBool("DoorOpen", false);

        doorBack.SetBool("DoorClose", true);
        doorBack.SetBool("DoorOpen", false);

        bus.SetBool("Down", false);
        bus.SetBool("Up", true);

        gameObject.GetComponent<Rigidbody>().isKinematic = false;

        yield return new WaitForSeconds(3f);



        // Example: level 5 plays stationNames[6], and level 16 plays stationNames[13].
        if (MenuManager.levelNumber < 15)
        {
            thanxSound.clip = stationNames[MenuManager.levelNumber + 1];
            thanxSound.Play();
        }
        else if (MenuManager.levelNumber > 14)
        {
            thanxSound.clip = stationNames[MenuManager.levelNumber - 3];
            thanxSound.Play();
        }

        yield return new WaitForSeconds(2f);
        if (sound) { gameplaySound.Play(); }

        yield return new WaitForSeconds(2f);

        for (int i = 0; i < 9; i++)
        {
            sittingCubes[i].SetActive(false);
        }
    }

    /// <summary>
    /// The level list must stay equal to the one in PassengersInit. Otherwise this would walk
    /// passengers that were never revealed, or skip revealed ones.
    /// </summary>
    void ActiveWalk_1()
    {
        if (MenuManager.levelNumber == 2 || MenuManager.levelNumber == 3 || MenuManager.levelNumber == 6 || MenuManager.levelNumber == 10 || MenuManager.levelNumber == 12 || MenuManager.levelNumber == 13 || MenuManager.levelNumber == 17 || MenuManager.levelNumber == 18 || MenuManager.levelNumber == 19 || MenuManager.levelNumber == 20)
        {
            for (int i = 0; i < 3; i++)
            {
                passengerAnimators[i].SetBool("Walk", true);
                // With moveToPath set, the mover first travels to the start of its path before
                // following it.
                passengers[i].GetComponent<splineMove>().moveToPath = true;
                passengers[i].GetComponent<splineMove>().StartMove();
            }
        }
        else
        {
            for (int i = 0; i < 2; i++)
            {
                passengerAnimators[i].SetBool("Walk", true);
                passengers[i].GetComponent<splineMove>().moveToPath = true;
                passengers[i].GetComponent<splineMove>().StartMove();
            }
        }

    }

    /// <summary>
    /// Mirrors the reveal ranges in PickupPassengers, starting at counter.
    /// </summary>
    void ActiveWalk_2()
    {
        if ((MenuManager.levelNumber >= 4 && MenuManager.levelNumber <= 10) || MenuManager.levelNumber == 14 || MenuManager.levelNumber == 15 || MenuManager.levelNumber == 16 || MenuManager.levelNumber == 18)
        {
            for (int i = counter; i < counter + 2; i++)
            {
                passengerAnimators[i].SetBool("Walk", true);
                passengers[i].GetComponent<splineMove>().moveToPath = true;
                passengers[i].GetComponent<splineMove>().StartMove();
            }
        }
        else if (MenuManager.levelNumber == 17 || MenuManager.levelNumber == 19 || MenuManager.levelNumber == 20)
        {
            for (int i = counter; i < counter + 3; i++)
            {
                passengerAnimators[i].SetBool("Walk", true);
                passengers[i].GetComponent<splineMove>().moveToPath = true;
                passengers[i].GetComponent<splineMove>().StartMove();
            }
        }

    }

    /// <summary>
    /// Mirrors the reveal ranges at the end of Pick_2Passengers, counted back from
    /// passengers.Length.
    /// </summary>
    void ActiveWalk_3()
    {
        if (MenuManager.levelNumber == 7 || MenuManager.levelNumber == 9)
        {
            for (int i = passengers.Length - 2; i < passengers.Length; i++)
            {
                passengerAnimators[i].SetBool("Walk", true);
                passengers[i].GetComponent<splineMove>().moveToPath = true;
                passengers[i].GetComponent<splineMove>().StartMove();
            }
        }
        else if (MenuManager.levelNumber == 8)
        {
            passengerAnimators[passengers.Length - 1].SetBool("Walk", true);
            passengers[passengers.Length - 1].GetComponent<splineMove>().moveToPath = true;
            passengers[passengers.Length - 1].GetComponent<splineMove>().StartMove();
        }
        else if (MenuManager.levelNumber == 10 || MenuManager.levelNumber == 18 || MenuManager.levelNumber == 19 || MenuManager.levelNumber == 20)
        {
            for (int i = passengers.Length - 3; i < passengers.Length; i++)
            {
                passengerAnimators[i].SetBool("Walk", true);
                passengers[i].GetComponent<splineMove>().moveToPath = true;
                passengers[i].GetComponent<splineMove>().StartMove();
            }
        }

    }

    /// <summary>
    /// First drop. It re-shows passengers 0 and 1 and plays their exit animation. They walk their
    /// own boarding paths in reverse and are hidden after 8 s. The vehicle then closes up and
    /// announces the next station.
    /// </summary>
    IEnumerator DropPassengers_1()
    {
        gameObject.GetComponent<Rigidbody>().isKinematic = true;
        StartCoroutine(ChangeDropCam());

        yield return new WaitForSeconds(0.5f);

        doorFront.SetBool("DoorOpen", true);
        doorFront.SetBool("DoorClose", false);

        doorBack.SetBool("DoorOpen", true);
        doorBack.SetBool("DoorClose", false);

        bus.SetBool("Down", true);
        bus.SetBool("Up", false);

        yield return new WaitForSeconds(1f);

        doorOpenSound.Play();
        gameplaySound.Stop();


        // Passengers in this range already boarded at the first stop. The same index range appears
        // again at DropPassengers_Final.
        for (int i = 0; i < 2; i++)
        {
            passengers[i].SetActive(true);
            passengerAnimators[i].enabled = true;
            passengerAnimators[i].SetBool("Walk", false);
            passengerAnimators[i].SetBool("SittingExit", true);
            passengerAnimators[i].SetBool("WalkBack", true);
            passengers[i].GetComponent<splineMove>().enabled = true;
            // Reversed with moveToPath off, the passenger starts from its current place on the
            // path and walks it backwards.
            passengers[i].GetComponent<splineMove>().reverse = true;
            passengers[i].GetComponent<splineMove>().moveToPath = false;
            passengers[i].GetComponent<splineMove>().StartMove();
        }


        // Hiding after 8 s removes each passenger wherever it has reached on the path.
        yield return new WaitForSeconds(8f);


        for (int i = 0; i < 2; i++)
        {
            passengers[i].SetActive(false);
        }


        doorOpenSound.Play();

        yield return new WaitForSeconds(0.5f);

        doorFront.SetBool("DoorClose", true);
        doorFront.SetBool("DoorOpen", false);

        doorBack.SetBool("DoorClose", true);
        doorBack.SetBool("DoorOpen", false);

        bus.SetBool("Down", false);
        bus.SetBool("Up", true);

        gameObject.GetComponent<Rigidbody>().isKinematic = false;

        yield return new WaitForSeconds(3f);

        // Example: level 5 plays stationNames[7], and level 16 plays stationNames[12].
        if (MenuManager.levelNumber < 15)
        {
            thanxSound.clip = stationNames[MenuManager.levelNumber + 2];
            thanxSound.Play();
        }
        else if (MenuManager.levelNumber > 14)
        {
            thanxSound.clip = stationNames[MenuManager.levelNumber - 4];
            thanxSound.Play();
        }

        yield return new WaitForSeconds(2f);
        if (sound) { gameplaySound.Play(); }
    }

    /// <summary>
    /// Second drop. It works like DropPassengers_1 for indices 2 and 3, with a shorter 0.1 s wait
    /// before the doors open.
    /// </summary>
    IEnumerator DropPassengers_2()
    {
        gameObject.GetComponent<Rigidbody>().isKinematic = true;
        StartCoroutine(ChangeDropCam());

        yield return new WaitForSeconds(0.1f);

        doorFront.SetBool("DoorOpen", true);
        doorFront.SetBool("DoorClose", false);

        doorBack.SetBool("DoorOpen", true);
        doorBack.SetBool("DoorClose", false);

        bus.SetBool("Down", true);
        bus.SetBool("Up", false);

        yield return new WaitForSeconds(1f);
        doorOpenSound.Play();
        gameplaySound.Stop();

        for (int i = 2; i < 4; i++)
        {
            passengers[i].SetActive(true);
            passengerAnimators[i].enabled = true;
            passengerAnimators[i].SetBool("Walk", false);
            passengerAnimators[i].SetBool("SittingExit", true);
            passengerAnimators[i].SetBool("WalkBack", true);
            passengers[i].GetComponent<splineMove>().enabled = true;
            passengers[i].GetComponent<splineMove>().reverse = true;
            passengers[i].GetComponent<splineMove>().moveToPath = false;
            passengers[i].GetComponent<splineMove>().StartMove();
        }


        yield return new WaitForSeconds(8f);


        for (int i = 2; i < 4; i++)
        {
            passengers[i].SetActive(false);
        }

        doorOpenSound.Play();

        yield return new WaitForSeconds(0.5f);

        doorFront.SetBool("DoorClose", true);
        doorFront.SetBool("DoorOpen", false);

        doorBack.SetBool("DoorClose", true);
        doorBack.SetBool("DoorOpen", false);

        bus.SetBool("Down", false);
        bus.SetBool("Up", true);

        gameObject.GetComponent<Rigidbody>().isKinematic = false;

        yield return new WaitForSeconds(3f);

        if (MenuManager.levelNumber < 15)
        {
            // Example: level 5 plays stationNames[8], and level 16 plays stationNames[11].
            thanxSound.clip = stationNames[MenuManager.levelNumber + 3];
            thanxSound.Play();
        }
        else if (MenuManager.levelNumber > 14)
        {
            thanxSound.clip = stationNames[MenuManager.levelNumber - 5];
            thanxSound.Play();
        }

        yield return new WaitForSeconds(2f);
        if (sound) { gameplaySound.Play(); }
    }

    /// <summary>
    /// Third drop. It unloads the last two passengers of the array, wherever the level's count
    /// places them.
    /// </summary>
    IEnumerator DropPassengers_3()
    {

        StartCoroutine(ChangeDropCam());
        gameObject.GetComponent<Rigidbody>().isKinematic = true;


        yield return new WaitForSeconds(0.1f);

        doorFront.SetBool("DoorOpen", true);
        doorFront.SetBool("DoorClose", false);

        doorBack.SetBool("DoorOpen", true);
        doorBack.SetBool("DoorClose", false);

        bus.SetBool("Down", true);
        bus.SetBool("Up", false);

        yield return new WaitForSeconds(1f);

        doorOpenSound.Play();
        gameplaySound.Stop();

        for (int i = passengers.Length - 2; i < passengers.Length; i++)
        {
            passengers[i].SetActive(true);
            passengerAnimators[i].enabled = true;
            passengerAnimators[i].SetBool("Walk", false);
            passengerAnimators[i].SetBool("SittingExit", true);
            passengerAnimators[i].SetBool("WalkBack", true);
            passengers[i].GetComponent<splineMove>().enabled = true;
            passengers[i].GetComponent<splineMove>().reverse = true;
            passengers[i].GetComponent<splineMove>().moveToPath = false;
            passengers[i].GetComponent<splineMove>().StartMove();
        }


        yield return new WaitForSeconds(8f);


        for (int i = passengers.Length - 2; i < passengers.Length; i++)
        {
            passengers[i].SetActive(false);
        }

        doorOpenSound.Play();

        yield return new WaitForSeconds(0.5f);

        doorFront.SetBool("DoorClose", true);
        doorFront.SetBool("DoorOpen", false);

        doorBack.SetBool("DoorClose", true);
        doorBack.SetBool("DoorOpen", false);

        bus.SetBool("Down", false);
        bus.SetBool("Up", true);

        gameObject.GetComponent<Rigidbody>().isKinematic = false;

        yield return new WaitForSeconds(3f);

        if (MenuManager.levelNumber < 15)
        {
            // Example: level 5 plays stationNames[9], and level 16 plays stationNames[10].
            thanxSound.clip = stationNames[MenuManager.levelNumber + 4];
            thanxSound.Play();
        }
        else if (MenuManager.levelNumber > 14)
        {
            thanxSound.clip = stationNames[MenuManager.levelNumber - 6];
            thanxSound.Play();
        }

        yield return new WaitForSeconds(2f);

        if (sound) { gameplaySound.Play(); }
    }


    /// <summary>
    /// Final drop. It walks passengers 0 and 1 off in reverse, closes the doors after 4 s and
    /// chains into LevelComplete. It neither hides them nor plays a station clip.
    /// </summary>
    IEnumerator DropPassengers_Final()
    {
        StartCoroutine(ChangeDropCam());
        gameObject.GetComponent<Rigidbody>().isKinematic = true;

        yield return new WaitForSeconds(0.1f);

        doorFront.SetBool("DoorOpen", true);
        doorFront.SetBool("DoorClose", false);

        doorBack.SetBool("DoorOpen", true);
        doorBack.SetBool("DoorClose", false);

        bus.SetBool("Down", true);
        bus.SetBool("Up", false);

        yield return new WaitForSeconds(1f);
        doorOpenSound.Play();

        for (int i = 0; i < 2; i++)
        {
            passengers[i].SetActive(true);
            passengerAnimators[i].enabled = true;
            passengerAnimators[i].SetBool("Walk", false);
            passengerAnimators[i].SetBool("SittingExit", true);
            passengerAnimators[i].SetBool("WalkBack", true);
            passengers[i].GetComponent<splineMove>().enabled = true;
            passengers[i].GetComponent<splineMove>().reverse = true;
            passengers[i].GetComponent<splineMove>().moveToPath = false;
            passengers[i].GetComponent<splineMove>().StartMove();
        }


        // Shorter than the 8 s used at the other drops, because LevelComplete takes over right
        // after.
        yield return new WaitForSeconds(4f);


        doorFront.SetBool("DoorClose", true);
        doorFront.SetBool("DoorOpen", false);

        doorBack.SetBool("DoorClose", true);
        doorBack.SetBool("DoorOpen", false);

        bus.SetBool("Down", false);
        bus.SetBool("Up", true);


        StartCoroutine(LevelComplete());
    }

    /// <summary>
    /// Ends the level. It shows the main camera orbiting, plays the saved clip, sets Timer's flags
    /// and advances the stored unlock counters. After short waits it shows the loading panel, mutes
    /// audio, shows at most one full-screen ad and finally the complete panel with a banner.
    /// </summary>
    IEnumerator LevelComplete()
    {

        otherCamera.SetActive(false);
        mainCamera.SetActive(true);
        rotateCamera = true;
        gameplaySound.Stop();

        // Restores the inspector clip that the stops replaced with station names.
        thanxSound.clip = thanxClip;
        thanxSound.Play();
        Timer.GameOverChecker = 2;
        Timer.stop = true;

        // PlayerPrefs.GetInt returns 0 for a missing key, so the first clear starts the count.
        // Example: stored value 3 and level 3 makes it 4. Replaying level 2 leaves it at 3, and
        // levels above 10 never change this key.
        if ((MenuManager.levelNumber >= PlayerPrefs.GetInt("UnLockedLevelsCity")) && (MenuManager.levelNumber <= 10))
        {
            PlayerPrefs.SetInt("UnLockedLevelsCity", (PlayerPrefs.GetInt("UnLockedLevelsCity") + 1));
        }
        // Unlike the city key, this one has no upper level limit.
        if (MenuManager.levelNumber >= PlayerPrefs.GetInt("UnLockedLevelsOffroad"))
        {
            PlayerPrefs.SetInt("UnLockedLevelsOffroad", (PlayerPrefs.GetInt("UnLockedLevelsOffroad") + 1));
        }
        gameObject.GetComponent<Rigidbody>().isKinematic = true;

        yield return new WaitForSeconds(3f);
        gameplayPanel.SetActive(false);
        loadpenal.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        // Sets the global listener volume, so every AudioSource in the scene goes silent from here
        // on.
        AudioListener.volume = 0;

        // Checks providers in a fixed order: an AdMob interstitial first, then a Heyzap video,
        // then Unity Ads. Only the first ready one is shown, and the AdMob interstitial is
        // reloaded right after it is shown.
        if (Admob.Instance().isInterstitialReady())
        {
            Admob.Instance().showInterstitial();
            Admob.Instance().loadInterstitial();
        }
        else if (HZVideoAd.IsAvailable())
        {
            HZVideoAd.Show();
        }
        else if (Advertisement.IsReady())
        {
            Advertisement.Show();
        }

        // The banner is removed whether or not an ad was shown. Two seconds later a 280 by 250
        // banner is placed at the top left beside the complete panel.
        Admob.Instance().removeBanner("Banner");

        yield return new WaitForSeconds(2f);
        completePanel.SetActive(true);
        Admob.Instance().showBannerRelative(new admob.AdSize(280, 250), admob.AdPosition.TOP_LEFT, 0, "large");
    }
}
