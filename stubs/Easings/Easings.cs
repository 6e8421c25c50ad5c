// Stand-in for the Easings helper (an easing-functions script the game imports), which no package
// registry serves: the curves the game names and the maths that applies them.
using System;

namespace Easings
{
    public enum EasingFunctions { Linear, QuadraticEaseOut }

    public static class Easing
    {
        /// <summary>Maps progress p (0 to 1) along the curve.</summary>
        public static float Interpolate(float p, EasingFunctions function)
        {
            switch (function)
            {
                case EasingFunctions.QuadraticEaseOut: return -(p * (p - 2));
                default: return p;
            }
        }
    }
}
