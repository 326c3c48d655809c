using System;

namespace EvtaBex
{
    // x.Apply(a): runs a on x and returns x (used inside object initialisers of the menu pages).
    internal static class ApplyExtensions
    {
        public static T Apply<T>(this T aTarget, Action<T> aAction)
        {
            aAction(aTarget);
            return aTarget;
        }
    }
}
