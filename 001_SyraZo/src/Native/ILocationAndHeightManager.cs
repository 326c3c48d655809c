/*
 * Location and altitude contract keyed by watch identifier, covering history lists, a preservation
 * location, automatic altimeter correction and export. The start methods return void, and the
 * completion events declared here are OnGetLocationCompleted and OnCorrectAltimeterCompleted.
 * Three flag-and-value groups hold test inputs.
 */
using System;
using System.Collections.Generic;

namespace SyraZo.Native
{
    public interface ILocationAndHeightManager
    {
        event EventHandler<OnGetLocationCompletedEventArgs> OnGetLocationCompleted;
        event EventHandler<OnCorrectAltimeterCompletedEventArgs> OnCorrectAltimeterCompleted;

        bool UseTestPreservationLocation { get; set; }
        double TestLatitudeForPreservationLocation { get; set; }
        double TestLongitudeForPreservationLocation { get; set; }

        bool UseTestCalculatesLocation { get; set; }
        uint TestDistanceForCalculatesLocation { get; set; }
        int TestAzimuthForCalculatesLocation { get; set; }

        /// <summary>
        /// Test flag and value for altitude correction, following the pattern of the two test
        /// groups above.
        /// </summary>
        bool UseTestCorrectAltitude { get; set; }
        int TestAltitudeForCorrectAlatitude { get; set; }

        List<LocationAndHeightInfo> GetLocationAndHeightHistory(string identifier);
        /// <summary>
        /// Clears all history for a watch; the overload below clears only the entry for one
        /// eventNo.
        /// </summary>
        void ClearLocationAndHeightHistory(string identifier);
        void ClearLocationAndHeightHistory(string identifier, int eventNo);

        void StartGetLocation(string identifier);
        LocationAndHeightInfo GetLocationAndHeightInfoOnPreservationLocation(string identifier);
        void DeleteLocationAndHeightInfoOnPreservationLocation(string identifier);

        LocationAndHeightInfo GetLocationAndHeightInfoOnAutoCorrectAltimeter(string identifier);
        bool GetAutoCorrectAltimeter(string identifier);
        void SetAutoCorrectAltimeter(string identifier, bool auto);
        void StartCorrectAltimeter(string identifier);
        /// <summary>
        /// Overload that also passes an int altitude.
        /// </summary>
        void StartCorrectAltimeter(string identifier, int altitude);

        void ExportLocationAndHeightHistory(string identifier);
    }
}
