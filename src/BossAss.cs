/*
 * Acts as a boss weak spot. While open it shows green, and each Cannoneer entering its trigger
 * flashes it red briefly and counts a hit; reaching MAX_HITS calls Hit on the object named Boss.
 * Close greys it, resets the count and stops its coroutines.
 */
using UnityEngine;

public class BossAss : BaseMonoBehaviour
{
    private const int MAX_HITS = 1;

    private bool isOpen;
    private Boss boss;
    private int hits;

    protected override void Start()
    {
        base.Start();
        boss = GameObject.Find("Boss").GetComponent<Boss>();
    }

    public void Open()
    {
        isOpen = true;
        GetComponent<Renderer>().material.color = new Color(0, 1, 0, 1);
    }

    public void Close()
    {
        isOpen = false;
        hits = 0;
        GetComponent<Renderer>().material.color = new Color(0.5f, 0.5f, 0.5f, 1);
        StopCoroutines();
    }

    System.Collections.IEnumerator hitColor()
    {
        GetComponent<Renderer>().material.color = new Color(1, 0, 0, 1);
        yield return TickerWait.ForSeconds(0.1f);
        GetComponent<Renderer>().material.color = new Color(0, 1, 0, 1);
    }

    void OnTriggerEnter(Collider collider)
    {
        if (!isOpen)
        {
            return;
        }

        if (Cannoneer.FromCollider(collider) != null)
        {
            hits++;
            RunCoroutine(hitColor());
            // With MAX_HITS at 1, every hit while open reaches Boss.Hit, since only Close resets
            // the count.
            if (hits >= MAX_HITS)
            {
                boss.Hit();
            }
        }
    }
}
