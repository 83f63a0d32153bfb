using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The track through the lanes in order, in the Board's space: tick 0 is the first lane point and
/// tick 1 the last.
/// </summary>
public class PathManager
{
    List<Paths> paths = new List<Paths>();
    float length = 0f;

    public PathManager(Transform[] lanes)
    {
        for (int i = 0; i + 1 < lanes.Length; i++)
        {
            Paths path = new Paths(lanes[i].localPosition, lanes[i + 1].localPosition, length);
            paths.Add(path);
            length += path.length;
        }
    }

    /// <summary>
    /// Element 1 is the point at tick of the whole length; element 0 is the lane point that starts
    /// the segment holding it.
    /// </summary>
    public Vector3[] GetPos(float tick)
    {
        float at = Mathf.Clamp01(tick) * length;
        Paths path = paths[paths.Count - 1];
        for (int i = 0; i < paths.Count; i++)
        {
            if (at <= paths[i].from + paths[i].length)
            {
                path = paths[i];
                break;
            }
        }
        return new Vector3[] { path.start, path.start + (path.end - path.start) * ((at - path.from) / path.length) };
    }
}
