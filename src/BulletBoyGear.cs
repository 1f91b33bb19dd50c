/*
 * Mirrors the player's gear onto another object. Start hides the drill and bounce helmets and the
 * laser. Each frame, while the player exists, is a different object and is neither dying nor
 * falling, each piece's active state is copied onto the matching piece here.
 */
using UnityEngine;

public class BulletBoyGear : MonoBehaviour
{
    public GameObject Helmet;
    public GameObject[] DrillHelmet;
    public GameObject[] BounceHelmet;
    public GameObject BallisticsLaser;

    void Start()
    {
        for (int i = 0; i < DrillHelmet.Length; i++)
        {
            DrillHelmet[i].SetActive(false);
        }
        for (int i = 0; i < BounceHelmet.Length; i++)
        {
            BounceHelmet[i].SetActive(false);
        }
        BallisticsLaser.SetActive(false);
    }

    void Update()
    {
        if (BulletBoy.Instance != null && BulletBoy.Instance.gameObject != gameObject && BulletBoy.Instance.State != CannoneerState.Dying && BulletBoy.Instance.State != CannoneerState.Falling)
        {
            Sync(BulletBoy.Instance.Gear.Helmet, Helmet);
            Sync(BulletBoy.Instance.Gear.DrillHelmet, DrillHelmet);
            Sync(BulletBoy.Instance.Gear.BounceHelmet, BounceHelmet);
            Sync(BulletBoy.Instance.Gear.BallisticsLaser, BallisticsLaser);
        }
    }

    void Sync(GameObject source, GameObject target)
    {
        // SetActive is called only when the states differ.
        if (source.activeSelf != target.activeSelf)
        {
            target.SetActive(source.activeSelf);
        }
    }

    /// <summary>
    /// Arrays are matched by index; a length mismatch logs a warning and skips that whole set.
    /// </summary>
    void Sync(GameObject[] source, GameObject[] target)
    {
        if (source.Length != target.Length)
        {
            Debug.LogWarning("BulletBoyGear with different helmet count than BulletBoy", gameObject);
            return;
        }
        for (int i = 0; i < source.Length; i++)
        {
            Sync(source[i], target[i]);
        }
    }
}
