using System.Linq;
using admob;
using Heyzap;
using SWS;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// PassengersController's level start, stops, level end and music setting, and the rules they rest on, through the
/// example's level scene on the engine stand-in's loop. The statics that the scripts and the stand-ins share are reset before each test.
/// </summary>
public class LevelTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so this reset runs before every test. Parallel
    /// runs are turned off for the assembly because these statics are shared.
    /// </summary>
    public LevelTests()
    {
        MenuManager.carSelected = 0;
        PassengersController.sound = true;
        Timer.GameOverChecker = 0;
        Timer.stop = false;
        PlayerPrefs.DeleteAll();
        AudioListener.volume = 1;
        Admob.instance = new Admob();
        HZVideoAd.available = HZVideoAd.shown = false;
        Advertisement.ready = Advertisement.shown = false;
    }

    static LevelScene Start(int level, params string[] tags)
    {
        LevelScene scene = new LevelScene(level, tags);
        Engine.Advance(3);
        return scene;
    }

    static string[] Expected(int count, System.Func<int, string> where) => Enumerable.Range(0, count).Select(where).ToArray();

    [Theory]
    [InlineData(7, 6, 2)]
    [InlineData(10, 8, 3)]
    public void LevelStartShowsTheFirstGroupOnItsOwnPathsAndStartsTraffic(int level, int count, int waiting)
    {
        LevelScene scene = Start(level);

        // Level 7 has six slots with two waiting: slots 0 and 1 are at the stop, and 2 to 5 are
        // hidden.
        Assert.Equal(Expected(count, i => i < waiting ? "at the stop" : "hidden"), scene.Places());
        for (int i = 0; i < waiting; i++)
        {
            Assert.Same(scene.passengerPaths[i], scene.passengers[i].GetComponent<splineMove>().pathContainer);
        }
        GameObject[] cars = scene.controller.trafficVehicles;
        Vector3[] before = cars.Select(c => c.transform.position).ToArray();
        Engine.Advance(1);
        for (int i = 0; i < cars.Length; i++)
        {
            // Of the six cars, cars 0 to 4 run on route 0 and car 5 on route 1; each car must have
            // moved during the extra second.
            Assert.Same(scene.routes[i <= 4 ? 0 : 1], cars[i].GetComponent<splineMove>().pathContainer);
            Assert.NotEqual(0, Vector3.Distance(before[i], cars[i].transform.position));
        }
    }

    [Fact]
    public void PickupBoardsTheWaitingGroupAnnouncesAndShowsTheNextGroup()
    {
        LevelScene scene = Start(7, "Pickup");
        Rigidbody body = scene.bus.GetComponent<Rigidbody>();

        scene.Drive("Pickup", 5);
        Assert.True(scene.controller.doorFront.GetBool("DoorOpen"));
        Assert.True(body.isKinematic);
        Assert.False(scene.controller.gameplaySound.isPlaying);

        Engine.Advance(25);
        // At 30 seconds the waiting pair sits, the next pair waits at the stop, and slots 4 and 5
        // are still hidden; level 7 announces Station 6.
        Assert.Equal(new[] { "on the seat", "on the seat", "at the stop", "at the stop", "hidden", "hidden" }, scene.Places());
        Assert.False(scene.controller.doorFront.GetBool("DoorOpen"));
        Assert.False(body.isKinematic);
        Assert.Equal("Station 6", scene.controller.thanxSound.clip.name);
        Assert.True(scene.controller.gameplaySound.isPlaying);
    }

    [Fact]
    public void DropWalksItsSlotsFromSeatToStopThenHidesThem()
    {
        LevelScene scene = Start(7, "Pickup", "Drop");
        scene.Drive("Pickup");

        // Two seconds into the drop, slot 0 is off its seat; at 9 seconds slots 0 and 1 stand at
        // the stop, and by 30 seconds both are hidden.
        scene.Drive("Drop", 2);
        Assert.Equal("walking", scene.Where(0));
        Engine.Advance(7);
        Assert.Equal(new[] { "at the stop", "at the stop" }, scene.Places().Take(2));
        Engine.Advance(21);
        Assert.Equal(new[] { "hidden", "hidden" }, scene.Places().Take(2));
        // Drop is fourth in the station order, so level 7, which starts at 6, announces 6 + 3 = 9,
        // even though Drop is only the second stop driven.
        Assert.Equal("Station 9", scene.controller.thanxSound.clip.name);
    }

    [Fact]
    public void LevelCompleteStopsTimerUnlocksProgressAndShowsTheResults()
    {
        LevelScene scene = Start(3, "Final");
        Vector3 camera = scene.controller.mainCamera.transform.position;

        // One second after Final the result is stored, but the complete panel waits. Five seconds
        // later the panels have swapped, the volume is 0 and the 280x250 banner is up.
        scene.Drive("Final", 1);
        Assert.Equal(2, Timer.GameOverChecker);
        Assert.True(Timer.stop);
        Assert.Equal(1, PlayerPrefs.GetInt("UnLockedLevelsCity"));
        Assert.Equal(1, PlayerPrefs.GetInt("UnLockedLevelsOffroad"));
        Assert.False(scene.controller.completePanel.activeSelf);

        Engine.Advance(5);
        Assert.False(scene.controller.gameplayPanel.activeSelf);
        Assert.True(scene.controller.completePanel.activeSelf);
        Assert.Equal(0, AudioListener.volume);
        Admob admob = Admob.Instance();
        Assert.Equal(("large", 280, 250, AdPosition.TOP_LEFT), (admob.banner, admob.bannerSize.width, admob.bannerSize.height, admob.bannerPosition));
        Vector3 circled = scene.controller.mainCamera.transform.position;
        Assert.NotEqual(0, Vector3.Distance(camera, circled));
        // The camera has moved but kept its distance to the bus to three decimals, so it has
        // turned around the bus.
        Assert.Equal(Vector3.Distance(camera, scene.bus.transform.position), Vector3.Distance(circled, scene.bus.transform.position), 3);
    }

    [Fact]
    public void MusicOffKeepsTheGameplayMusicStoppedAfterAStop()
    {
        PassengersController.sound = false;
        LevelScene scene = Start(1, "Pickup");

        scene.Drive("Pickup");
        Assert.False(scene.controller.gameplaySound.isPlaying);
    }

    [Theory]
    [InlineData(7, 6, 1)]
    [InlineData(16, 15, -1)]
    public void StationsStepUpBelowLevel15AndDownAbove14(int level, int first, int step)
    {
        string[] stops = { "Pickup", "Pick_2", "Pick_3", "Drop", "Drop_2", "Drop_3" };
        LevelScene scene = Start(level, stops);

        for (int i = 0; i < stops.Length; i++)
        {
            // Each stop runs its full 30 s. Level 7 counts up 6, 7, ..., 11, and level 16 counts
            // down 15, 14, ..., 10.
            scene.Drive(stops[i]);
            Assert.Equal("Station " + (first + i * step), scene.controller.thanxSound.clip.name);
        }
    }

    [Theory]
    [InlineData(8, 4)]
    [InlineData(10, 5)]
    public void ThirdStopTakesTheTailSlotsAndDrop3TheLastTwo(int level, int group)
    {
        LevelScene scene = Start(level, "Pickup", "Pick_2", "Pick_3", "Drop_3");
        scene.Drive("Pickup");
        scene.Drive("Pick_2");
        int count = scene.Slots.Length;

        // Level 8 has groups of four: after the first two stops, slots 0 to 3 sit and the rest
        // wait at the stop. Level 10 works the same way with groups of five.
        Assert.Equal(Expected(count, i => i < group ? "on the seat" : "at the stop"), scene.Places());
        scene.Drive("Pick_3");
        Assert.Equal(Expected(count, i => "on the seat"), scene.Places());
        scene.Drive("Drop_3");
        Assert.Equal(Expected(count, i => i < count - 2 ? "on the seat" : "hidden"), scene.Places());
    }

    [Fact]
    public void Level15EnablesItsDropAndFinishAtTheFirstPickup()
    {
        LevelScene scene = Start(15, "Drop", "Pickup");

        // Before the first pickup, the level-15 drop object is inactive, so this drive delivers
        // nothing and passenger 0 stays at the stop.
        scene.Drive("Drop");
        Assert.Equal("at the stop", scene.Where(0));
        Assert.False(scene.controller.final_15.activeSelf);
        scene.Drive("Pickup");
        Assert.True(scene.controller.drop_15.activeSelf);
        Assert.True(scene.controller.final_15.activeSelf);
    }

    [Fact]
    public void ATriggerIsHandledOnce()
    {
        LevelScene scene = Start(3, "Final");

        scene.Drive("Final");
        // The second drive into the same trigger leaves the unlock count at 1.
        scene.Drive("Final");
        Assert.Equal(1, PlayerPrefs.GetInt("UnLockedLevelsCity"));
    }

    [Fact]
    public void ALevelOutside1To20SetsUpNoPassengers()
    {
        LevelScene scene = Start(21);

        Assert.Null(scene.Slots);
        Assert.All(scene.passengers, p => Assert.True(p.activeSelf));
    }

    [Theory]
    [InlineData(10, 10, 11, 11)]
    [InlineData(11, 11, 11, 12)]
    [InlineData(3, 5, 5, 5)]
    public void ProgressGrowsAtOrPastTheSavedCountWithCityCappedAtLevel10(int level, int saved, int city, int offroad)
    {
        // Level 10 over a saved 10 raises both counts to 11. Level 11 over a saved 11 raises only
        // offroad, while city stays at 11. Level 3 under a saved 5 changes neither.
        PlayerPrefs.SetInt("UnLockedLevelsCity", saved);
        PlayerPrefs.SetInt("UnLockedLevelsOffroad", saved);
        LevelScene scene = Start(level, "Final");

        scene.Drive("Final");
        Assert.Equal(city, PlayerPrefs.GetInt("UnLockedLevelsCity"));
        Assert.Equal(offroad, PlayerPrefs.GetInt("UnLockedLevelsOffroad"));
    }

    [Theory]
    [InlineData(true, true, true, "admob")]
    [InlineData(false, true, true, "heyzap")]
    [InlineData(false, false, true, "unity")]
    [InlineData(false, false, false, "none")]
    public void AtMostOneAdvertIsShownInOrder(bool admobReady, bool heyzapAvailable, bool unityReady, string shown)
    {
        Admob.instance.interstitialReady = admobReady;
        HZVideoAd.available = heyzapAvailable;
        Advertisement.ready = unityReady;
        LevelScene scene = Start(3, "Final");

        scene.Drive("Final");
        // Whichever network is ready first among AdMob, Heyzap and Unity Ads is the only one
        // shown; one AdMob load request is counted only in the AdMob case.
        Assert.Equal(shown == "admob", Admob.instance.interstitialShown);
        Assert.Equal(shown == "admob" ? 1 : 0, Admob.instance.interstitialRequests);
        Assert.Equal(shown == "heyzap", HZVideoAd.shown);
        Assert.Equal(shown == "unity", Advertisement.shown);
    }

    [Theory]
    [InlineData(0, true)]
    [InlineData(1, false)]
    public void BoardingCameraAnimatesOnlyForCar0(int car, bool animated)
    {
        MenuManager.carSelected = car;
        LevelScene scene = Start(1, "Pickup");
        Animator animation = scene.controller.otherCamera.GetComponent<Animator>();

        // Fifteen seconds into the pickup, the boarding camera animates only for car 0. Six
        // seconds later it is off and the main camera is active, whichever car was chosen.
        scene.Drive("Pickup", 15);
        Assert.Equal(animated, animation.enabled);
        Engine.Advance(6);
        Assert.False(animation.enabled);
        Assert.True(scene.controller.mainCamera.activeSelf);
    }

    [Fact]
    public void FinalDropWalksSlots0And1OutAndEndsTheLevel()
    {
        LevelScene scene = Start(1, "Pickup", "FinalDrop");
        scene.Drive("Pickup");

        // Level 1 has two slots; twelve seconds after FinalDrop, both stand at the stop and the
        // level is complete.
        scene.Drive("FinalDrop", 12);
        Assert.Equal(new[] { "at the stop", "at the stop" }, scene.Places());
        Assert.Equal(2, Timer.GameOverChecker);
        Assert.True(scene.controller.completePanel.activeSelf);
    }
}
