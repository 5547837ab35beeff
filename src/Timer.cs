using UnityEngine;

/// <summary>
/// The level timer. PassengersController sets these statics when the level ends: GameOverChecker 2 marks the
/// level as completed, and stop halts the timer.
/// </summary>
public class Timer : MonoBehaviour
{
    public static int GameOverChecker;
    public static bool stop;
}
