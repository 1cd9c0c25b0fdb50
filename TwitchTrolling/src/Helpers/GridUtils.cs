using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace com.github.valrovia.TwitchTrolling.Helpers;

internal static class GridUtils
{
    /// <summary>
    /// Points of a horizontal grid around the position, within the radius, at the spacing, none
    /// nearer than the minimum distance, nearest first.
    /// </summary>
    public static List<Vector3> GenerateGridAroundPosition(Vector3 position, float radius, float spacing, float minDistance)
    {
        var points = new List<Vector3>();
        int steps = (int)(radius / spacing);

        for (int x = -steps; x <= steps; x++)
        {
            for (int z = -steps; z <= steps; z++)
            {
                var point = position + new Vector3(x * spacing, 0f, z * spacing);
                float distance = Vector3.Distance(point, position);

                if (distance <= radius && distance >= minDistance)
                {
                    points.Add(point);
                }
            }
        }

        return points.OrderBy(point => Vector3.Distance(point, position)).ToList();
    }
}
