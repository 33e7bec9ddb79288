using UnityEngine;

public static class CommonFunc
{
    /// <summary>
    /// The same angle within (-180, 180]: the signed shortest turn.
    /// </summary>
    public static float GetDegreeAbs(float angle)
    {
        angle %= 360f;
        if (angle > 180f)
            angle -= 360f;
        else if (angle <= -180f)
            angle += 360f;
        return angle;
    }

    /// <summary>
    /// The y rotation that faces dir: 0 faces +z, 90 faces +x.
    /// </summary>
    public static float GetDegree(Vector3 dir)
    {
        return Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
    }
}
