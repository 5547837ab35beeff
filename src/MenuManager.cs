using UnityEngine;

/// <summary>
/// The main menu. Keeps the level and the bus the player chose, which the level's scripts read.
/// </summary>
public class MenuManager : MonoBehaviour
{
    public static int levelNumber;
    public static int carSelected;
}
