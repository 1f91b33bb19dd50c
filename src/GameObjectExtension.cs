using System.Collections.Generic;
using UnityEngine;

public static class GameObjectExtension
{
    /// <summary>
    /// The nearest descendant with this name, active or not, or null.
    /// </summary>
    public static Component FindChild(this Component parent, string name)
    {
        Queue<Transform> queue = new Queue<Transform>();
        queue.Enqueue(parent.transform);
        while (queue.Count > 0)
        {
            Transform transform = queue.Dequeue();
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                if (child.name == name)
                {
                    return child;
                }
                queue.Enqueue(child);
            }
        }
        return null;
    }

    /// <summary>
    /// Plays the named clip of the Animation on the component or its children.
    /// </summary>
    public static void PlayAnimation(this Component component, string name)
    {
        Animation animation = component.GetComponentInChildren<Animation>();
        if (animation != null)
        {
            animation.Play(name);
        }
    }

    /// <summary>
    /// Puts every clip of the Animation on the component or its children back to its first frame.
    /// </summary>
    public static void ResetAnimation(this Component component)
    {
        Animation animation = component.GetComponentInChildren<Animation>();
        if (animation != null)
        {
            foreach (AnimationState state in animation)
            {
                state.time = 0;
            }
            animation.Sample();
        }
    }
}
