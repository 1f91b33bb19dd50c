using UnityEngine;

/// <summary>
/// A power-up's button in the level; Visible shows or hides its renderers.
/// </summary>
public class Ability : MonoBehaviour
{
    private bool visible = true;

    public bool Visible
    {
        get { return visible; }
        set
        {
            visible = value;
            foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
            {
                renderer.enabled = value;
            }
        }
    }
}
