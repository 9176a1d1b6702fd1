/*
 * Holds static build settings that decide whether the full version is active.
 */
using UnityEngine;

public partial class LevelResource
{
    public static GameManager.BuildType buildType = GameManager.BuildType.Full;
    /// <summary>
    /// Set once when the type initializes; later buildType changes won't update it.
    /// </summary>
    public static bool fullVersion = buildType == GameManager.BuildType.Full;
}
