/*
 * Serial authentication contract read per identifier; RequestAuthenticate returns void, and
 * OnAuthenticateFinished is the event declared alongside it.
 */
using System;

namespace SyraZo.Native
{
    public interface IPPLAuthenticate
    {
        event EventHandler<OnAuthenticateFinishedEventArgs> OnAuthenticateFinished;

        string GetSerial(string identifier);
        ProductWarrantyInfo GetProductWarrantyInfo(string identifier);
        PPLSerialStatus GetSerialStatus(string identifier);
        void RequestAuthenticate(string identifier);
    }
}
