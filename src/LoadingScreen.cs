using UnityEngine;

public class LoadingScreen : SingletonMonoBehaviour<LoadingScreen>
{
    /// <summary>
    /// Loads the level scene, which plays Runner.NextLoadLevel.
    /// </summary>
    public void LoadGameLevel()
    {
        Application.LoadLevel("Game");
    }
}
