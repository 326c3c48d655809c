/*
 * Gives the app a singleton facade over the platform ILocationAndHeightManager obtained from
 * DependencyService. Each property and method passes its arguments through unchanged, and both
 * completion events are re-raised with this facade as the sender. The test properties hold
 * substitute location, distance, azimuth and altitude values on the platform object for automated
 * tests.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using SyraZo.Native;

namespace SyraZo {
	/// <summary>
	/// アプリケーション側から呼び出せる地理情報に関するAPI。
	/// </summary>
	public class LocationAndHeightManager {
		public static LocationAndHeightManager Instance { get; } = new LocationAndHeightManager();
		private readonly ILocationAndHeightManager mLocationAndHeightManager;

		/** フィールドは自動テストで使用する。
		 * preservation == 保存された情報
		 * get location == 位置情報を取得
		 * calculates == 計算する
		 * correct altitude == 高度を修正する
		**/
		public bool UseTestPreservationLocation {
			// Reads and writes go straight to the platform object, and nothing is stored in this
			// facade.
			get { return mLocationAndHeightManager.UseTestPreservationLocation; }
			set { mLocationAndHeightManager.UseTestPreservationLocation = value; }
		}
		/// <summary>
		/// A latitude for the preserved-location test path; no range check is made here.
		/// </summary>
		public double TestLatitudeForPreservationLocation {
			get { return mLocationAndHeightManager.TestLatitudeForPreservationLocation; }
			set { mLocationAndHeightManager.TestLatitudeForPreservationLocation = value; }
		}
		public double TestLongitudeForPreservationLocation {
			get { return mLocationAndHeightManager.TestLongitudeForPreservationLocation; }
			set { mLocationAndHeightManager.TestLongitudeForPreservationLocation = value; }
		}

		/// <summary>
		/// Switch for the calculated-location test values that follow: an unsigned distance and an
		/// integer azimuth.
		/// </summary>
		public bool UseTestCalculatesLocation {
			get { return mLocationAndHeightManager.UseTestCalculatesLocation; }
			set { mLocationAndHeightManager.UseTestCalculatesLocation = value; }
		}
		public uint TestDistanceForCalculatesLocation {
			get { return mLocationAndHeightManager.TestDistanceForCalculatesLocation; }
			set { mLocationAndHeightManager.TestDistanceForCalculatesLocation = value; }
		}
		public int TestAzimuthForCalculatesLocation {
			get { return mLocationAndHeightManager.TestAzimuthForCalculatesLocation; }
			set { mLocationAndHeightManager.TestAzimuthForCalculatesLocation = value; }
		}
		/// <summary>
		/// Switch and altitude for the altitude-correction test path; both are held by the platform
		/// object.
		/// </summary>
		public bool UseTestCorrectAltitude {
			get { return mLocationAndHeightManager.UseTestCorrectAltitude; }
			set { mLocationAndHeightManager.UseTestCorrectAltitude = value; }
		}
		public int TestAltitudeForCorrectAlatitude {
			get { return mLocationAndHeightManager.TestAltitudeForCorrectAlatitude; }
			set { mLocationAndHeightManager.TestAltitudeForCorrectAlatitude = value; }
		}
		/// <summary>
		/// Empty delegates let the relays in the constructor raise these events without null
		/// checks.
		/// </summary>
		public event System.EventHandler<OnGetLocationCompletedEventArgs> OnGetLocationCompleted = delegate { };
		public event System.EventHandler<OnCorrectAltimeterCompletedEventArgs> OnCorrectAltimeterCompleted = delegate { };

		private LocationAndHeightManager() {
			// The platform implementation is resolved once, when the singleton is first touched,
			// and stays fixed afterwards.
			mLocationAndHeightManager = DependencyService.Get<ILocationAndHeightManager>();
			mLocationAndHeightManager.OnGetLocationCompleted += (sender, args) => OnGetLocationCompleted(this, args);
			mLocationAndHeightManager.OnCorrectAltimeterCompleted += (sender, args) => OnCorrectAltimeterCompleted(this, args);
		}

		/// <summary>
		/// 地理情報・高度修正情報の履歴を取得する。
		/// </summary>
		/// <param name="identifier">サーバから取得したidentifier。</param>
		/// <returns>地理情報・高度修正情報の履歴。</returns>
		public List<LocationAndHeightInfo> GetLocationAndHeightHistory(string identifier) {
			// Returns whatever list the platform layer produces; nothing is copied or filtered
			// here.
			return mLocationAndHeightManager.GetLocationAndHeightHistory(identifier);
		}
		/// <summary>
		/// 地理情報・高度修正情報の履歴をDBから削除する。
		/// </summary>
		/// <param name="identifier">サーバから取得したidentifier。</param>
		public void ClearLocationAndHeightHistory(string identifier) {
			// This overload clears the whole history for the identifier, while the one below
			// narrows deletion to a single event number.
			mLocationAndHeightManager.ClearLocationAndHeightHistory(identifier);
		}

		/// <summary>
		/// 個別のイベント削除を実行された時に、引数で指定された地理情報・高度修正情報を保存したレコードをDBから削除する。
		/// </summary>
		/// <param name="identifier">サーバから取得したidentifier。</param>
		/// <param name="eventNo">削除対象とするイベントの番号。</param>
		public void ClearLocationAndHeightHistory(string identifier, int eventNo) {
			mLocationAndHeightManager.ClearLocationAndHeightHistory(identifier, eventNo);
		}

		/// <summary>
		/// 地理情報を取得する本体。完了時には OnGetLocationCompleted が発行される。
		/// </summary>
		/// <param name="identifier">サーバから取得したidentifier。</param>
		public void StartGetLocation(string identifier) {
			// Completion is reported through OnGetLocationCompleted, which the constructor relays
			// from the platform object.
			mLocationAndHeightManager.StartGetLocation(identifier);
		}

		/// <summary>
		/// プリザベーション用に取得した地理情報を取得する。
		/// </summary>
		/// <returns>地理情報（無い場合はnullが返される）。</returns>
		public LocationAndHeightInfo GetLocationAndHeightInfoOnPreservationLocation(string identifier) {
			// The identifier is forwarded unchanged, and the result comes from the platform layer
			// as is.
			return mLocationAndHeightManager.GetLocationAndHeightInfoOnPreservationLocation(identifier);
		}
		/// <summary>
		/// プリザベーション用に取得した地理情報を削除する。
		/// </summary>
		public void DeleteLocationAndHeightInfoOnPreservationLocation(string identifier) {
			// Deletes only the preserved-location entry for this identifier; the location and
			// height history stays as it was.
			mLocationAndHeightManager.DeleteLocationAndHeightInfoOnPreservationLocation(identifier);
		}

		/// <summary>
		/// 前回の自動高度修正時の高度情報を取得する。
		/// </summary>
		/// <returns>高度情報（無い場合はnullが返される）。</returns>
		public LocationAndHeightInfo GetLocationAndHeightInfoOnAutoCorrectAltimeter(string identifier) {
			// Reads the stored auto-correction altitude through the same platform object as
			// GetAutoCorrectAltimeter below.
			return mLocationAndHeightManager.GetLocationAndHeightInfoOnAutoCorrectAltimeter(identifier);
		}

		/// <summary>
		/// 自動修正の設定が有効か。
		/// </summary>
		/// <returns>自動修正が有効ならtrue。</returns>
		public bool GetAutoCorrectAltimeter(string identifier) {
			return mLocationAndHeightManager.GetAutoCorrectAltimeter(identifier);
		}

		/// <summary>
		/// 自動修正の設定を有効にするか。
		/// </summary>
		public void SetAutoCorrectAltimeter(string identifier, bool auto) {
			// The flag is stored per identifier by the platform layer, so GetAutoCorrectAltimeter
			// with the same identifier reads it back.
			mLocationAndHeightManager.SetAutoCorrectAltimeter(identifier, auto);
		}

		/// <summary>
		/// 高度を修正する。
		/// </summary>
		public void StartCorrectAltimeter(string identifier) {
			// This overload leaves the altitude to the platform layer, while the one below passes
			// a caller-given altitude.
			mLocationAndHeightManager.StartCorrectAltimeter(identifier);
		}
		/// <summary>
		/// 指定された高度で高度を修正する。
		/// </summary>
		/// <param name="identifier"></param>
		/// <param name="altitude"></param>
		public void StartCorrectAltimeter(string identifier, int altitude) {
			mLocationAndHeightManager.StartCorrectAltimeter(identifier, altitude);
		}

		/// <summary>
		/// 地理情報・高度修正情報の履歴を書き出す。
		/// </summary>
		/// <param name="identifier"></param>
		public void ExportLocationAndHeightHistory(string identifier) {
			// Export format and destination are decided entirely by the platform implementation.
			mLocationAndHeightManager.ExportLocationAndHeightHistory(identifier);
		}
	}
}
