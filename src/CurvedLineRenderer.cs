/*
 * Each LateUpdate reads the children's world positions and, only when their count or any position
 * differs from the last rebuild, resamples Catmull-Rom segments into the LineRenderer on this
 * object.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws a smooth line through the CurvedLinePoint children, in their order; the line is rebuilt
/// whenever a point has moved.
/// </summary>
public class CurvedLineRenderer : MonoBehaviour
{
    public float lineSegmentSize = 0.15f;
    private Vector3[] linePositions = new Vector3[0];

    public void LateUpdate()
    {
        CurvedLinePoint[] points = GetComponentsInChildren<CurvedLinePoint>();
        // A changed count marks a move and, by short-circuit, keeps linePositions[i] from being
        // read out of range.
        bool moved = points.Length != linePositions.Length;
        Vector3[] positions = new Vector3[points.Length];
        for (int i = 0; i < points.Length; i++)
        {
            positions[i] = points[i].transform.position;
            moved = moved || positions[i] != linePositions[i];
        }
        if (!moved)
        {
            return;
        }
        linePositions = positions;
        List<Vector3> smoothed = new List<Vector3>();
        for (int i = 0; i + 1 < positions.Length; i++)
        {
            Vector3 p0 = positions[Mathf.Max(i - 1, 0)], p1 = positions[i], p2 = positions[i + 1], p3 = positions[Mathf.Min(i + 2, positions.Length - 1)];
            // Samples by length: a 0.5 gap with size 0.15 gives 3; any shorter gap still gives 1.
            int segments = Mathf.Max(1, (int)(Vector3.Distance(p1, p2) / lineSegmentSize));
            for (int s = 0; s < segments; s++)
            {
                float t = (float)s / segments;
                // Catmull-Rom: the curve passes through every point.
                smoothed.Add(0.5f * (2 * p1 + (p2 - p0) * t + (2 * p0 - 5 * p1 + 4 * p2 - p3) * t * t + (3 * p1 - p0 - 3 * p2 + p3) * t * t * t));
            }
        }
        // Each segment stops short of t = 1, so the last point is added here once.
        if (positions.Length > 0)
        {
            smoothed.Add(positions[positions.Length - 1]);
        }
        LineRenderer line = GetComponent<LineRenderer>();
        line.positionCount = smoothed.Count;
        line.SetPositions(smoothed.ToArray());
    }
}
