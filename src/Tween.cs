public static class Tween
{
    /// <summary>
    /// From b at time 0 to b + c at time d, slow at both ends.
    /// </summary>
    public static float CubicEaseInOut(float t, float b, float c, float d)
    {
        t /= d / 2;
        if (t < 1)
        {
            return c / 2 * t * t * t + b;
        }
        t -= 2;
        return c / 2 * (t * t * t + 2) + b;
    }
}
