using UnityEngine;

/// <summary>
/// One segment of the track, between two neighbouring lane points; from is where it starts along
/// the track.
/// </summary>
public class Paths
{
    public Vector3 start;
    public Vector3 end;
    public float length;
    public float from;

    public Paths(Vector3 _start, Vector3 _end, float _from)
    {
        start = _start;
        end = _end;
        length = Vector3.Distance(_start, _end);
        from = _from;
    }
}
