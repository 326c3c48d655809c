/*
 * Contract for the BLE layer. Ten events report adapter state, discovered watches, connection
 * changes and waits, air-data update steps, and mission stamp and log updates. Properties expose
 * the current states, one connecting watch and the registered list. Methods reconnect, connect or
 * disconnect, and answer the asks raised through the events.
 */
using System;
using System.Collections.Generic;

namespace SyraZo.Native
{
    public interface IBLEManager
    {
        event EventHandler<BLEManagerStateUpdateEventArgs> OnBLEManagerStateUpdated;
        event EventHandler<WatchDiscoveredEventArgs> OnWatchDiscovered;
        event EventHandler<ConnectionStateUpdateEventArgs> OnConnectionStateUpdated;
        event EventHandler<ConnectionWaitedEventArgs> OnConnectionWaited;
        event EventHandler<OnAirDataUpdateAskedEventArgs> OnAirDataUpdateAsked;
        event EventHandler<OnAirDataCannotUpdatedEventArgs> OnAirDataCannotUpdated;
        event EventHandler<OnAirDataWriteProgressUpdatedEventArgs> OnAirDataWriteProgressUpdated;
        event EventHandler<OnAirDataUpdateCompletedEventArgs> OnAirDataUpdateCompleted;
        event EventHandler<OnMissionStampUpdatedEventArgs> OnMissionStampUpdated;
        event EventHandler<OnMisssionLogUpdatedEventArgs> OnMissionLogUpdated;

        BLEManagerState BLEManagerState { get; }
        ConnectionState ConnectionState { get; }
        ConnectingWatch ConnectingWatch { get; }
        List<RegisteredWatch> RegisteredWatches { get; }
        bool EnabledWaitForConnection { get; set; }

        void RequestCancelReconnectRegisteredWatches();
        void RequestReconnectRegisteredWatches();
        void RequestReconnectRegisteredWatchesAndScanWatches();
        /// <summary>
        /// ConnectWatch takes an identifier, but DisconnectWatch below takes none, matching the
        /// single ConnectingWatch exposed above.
        /// </summary>
        void ConnectWatch(string identifier);
        void SetWaitForConnectionResult(string identifier, bool connect);
        /// <summary>
        /// Answers an update ask for one watch and one AirData kind with a yes or no flag.
        /// </summary>
        void SetAirDataUpdateAskResult(string identifier, AirData airData, bool update);
        void CancelAirDataUpdate(string identifier, AirData airData);
        void DisconnectWatch();
        RegisteredWatch GetRegisteredWatch(string identifier);
    }
}
