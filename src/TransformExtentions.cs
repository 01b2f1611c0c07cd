/*
 * Coroutine helpers that step a value in a straight line toward a target at constant speed: a
 * transform's world position, a RectTransform's anchoredPosition, a transform's local scale, or a
 * Vector3 parameter. Each computes the offset and its length once, then each frame adds the unit
 * direction times deltaTime × length / duration and yields, until the summed frame times reach
 * duration. Nothing happens until the enumerator is driven as a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class TransformExtentions
{
    public static IEnumerator Move(this Transform t, Vector3 target, float duration)
    {
        // The direction is fixed here, so moving the transform by other means does not steer the
        // remaining steps.
        Vector3 diffVector = target - t.position;
        var diffLength = diffVector.magnitude;
        // A zero offset normalizes to zero, so the loop only waits out the duration, and a
        // duration of 0 or less skips the loop.
        diffVector.Normalize();
        var counter = 0f;
        while (counter < duration)
        {
            // Example: 10 units over 2 s at 0.1 s frames moves 0.5 units per frame.
            var moveAmount = Time.deltaTime * diffLength / duration;
            t.position += diffVector * moveAmount;
            counter += Time.deltaTime;
            yield return null;
        }
    }
    public static IEnumerator Move(this RectTransform t, Vector2 target, float duration)
    {
        Vector2 diffVector = target - t.anchoredPosition;
        var diffLength = diffVector.magnitude;
        diffVector.Normalize();
        var counter = 0f;
        while (counter < duration)
        {
            var moveAmount = Time.deltaTime * diffLength / duration;
            t.anchoredPosition += diffVector * moveAmount;
            counter += Time.deltaTime;
            yield return null;
        }
    }
    public static IEnumerator Scale(this Transform t, Vector3 target, float duration)
    {
        Vector3 diffVector = target - t.localScale;
        var diffLength = diffVector.magnitude;
        diffVector.Normalize();
        var counter = 0f;
        while (counter < duration)
        {
            var moveAmount = Time.deltaTime * diffLength / duration;
            t.localScale += diffVector * moveAmount;
            counter += Time.deltaTime;
            yield return null;
        }
    }
    public static IEnumerator Move(this Vector3 pos, Vector3 target, float duration)
    {
        Vector3 diffVector = target - pos;
        var diffLength = diffVector.magnitude;
        diffVector.Normalize();
        var counter = 0f;
        while (counter < duration)
        {
            var moveAmount = Time.deltaTime * diffLength / duration;
            pos += diffVector * moveAmount;
            counter += Time.deltaTime;
            yield return null;
        }
    }
}
