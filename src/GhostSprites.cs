/*
 * Leaves a trail of fading copies of the object's sprite. Update adds a copy every interval
 * seconds, and Fade dims every copy each frame until it is destroyed. GhostSpriteStart must run
 * before Update, because source is set only there.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Afterimages of a fast note: while enabled, leaves a fading copy of its sprite every interval.
/// </summary>
public class GhostSprites : MonoBehaviour
{
    public float interval = 0.03f;
    public float lifetime = 0.2f;

    private readonly List<SpriteRenderer> ghosts = new List<SpriteRenderer>();
    private SpriteRenderer source;
    private float timer;

    public void GhostSpriteStart()
    {
        source = GetComponent<SpriteRenderer>();
        timer = 0;
    }

    void Update()
    {
        timer += Time.deltaTime;
        if (timer >= interval)
        {
            // Reset to zero rather than reduced by interval, so at most one ghost is made per
            // frame.
            timer = 0;
            var ghost = new GameObject("Ghost").AddComponent<SpriteRenderer>();
            ghost.transform.position = transform.position;
            ghost.sprite = source.sprite;
            ghost.color = source.color;
            ghost.sortingOrder = source.sortingOrder - 1;
            ghosts.Add(ghost);
        }
        Fade();
    }

    void Fade()
    {
        // Loops over a copy because ghosts are removed during the loop.
        foreach (var ghost in ghosts.ToArray())
        {
            var color = ghost.color;
            // Alpha falls by deltaTime/lifetime each frame: starting from 1 with a lifetime of
            // 0.2, a ghost is gone after 0.2 s, about 12 frames at 60 fps.
            color.a -= Time.deltaTime / lifetime;
            ghost.color = color;
            if (color.a <= 0)
            {
                ghosts.Remove(ghost);
                Destroy(ghost.gameObject);
            }
        }
    }

    void OnDisable()
    {
        foreach (var ghost in ghosts)
        {
            Destroy(ghost.gameObject);
        }
        ghosts.Clear();
    }
}
