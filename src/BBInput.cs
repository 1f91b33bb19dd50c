using UnityEngine;

/// <summary>
/// The player's taps: Fired goes on when a touch or the left button goes down and stays on until cleared;
/// Firing is on while it is held.
/// </summary>
public class BBInput : SingletonMonoBehaviour<BBInput>
{
    private bool wasDown;

    public bool Fired { get; set; }
    public bool Firing { get; set; }

    void Update()
    {
        bool down = Input.GetMouseButton(0);
        if (down && !wasDown)
        {
            Fired = true;
        }
        Firing = down;
        wasDown = down;
    }
}
