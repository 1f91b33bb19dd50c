using UnityEngine;

/// <summary>
/// A statue of the map. While its completion sequence runs, the map's complete-statue camera draws it.
/// </summary>
public class RunnerStatue : MonoBehaviour
{
    public void RunCompleteSequence()
    {
        RunnerMenuCamera.Instance.EnableCompleteStatueCamera();
    }

    public void RunCompleteSequenceOutro()
    {
        RunnerMenuCamera.Instance.DisableCompleteStatueCamera();
    }
}
