using UnityEngine;

/// <summary>
/// Plays the first clip of the Animation on its object or children when triggered.
/// </summary>
public class AnimationTrigger : MonoBehaviour
{
    public void Trigger()
    {
        Animation animation = GetComponentInChildren<Animation>();
        if (animation != null)
        {
            animation.Play();
        }
    }
}
