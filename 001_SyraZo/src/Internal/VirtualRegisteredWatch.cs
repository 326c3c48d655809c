using System;
using System.Collections.Generic;

namespace SyraZo.Internal
{
	/**
	 * <suumary>
	 * The Virtual implementation class of RegisteredWatch
	 * </suumary>
	 */
	class VirtualRegisteredWatch : RegisteredWatch
	{
		private readonly string mIdentifier;
		private readonly WatchConstants.WatchModel mWatchModel;
		private readonly string mModelName;
		private City mHTCity;
		private WT5CityInfo mWT5CityInfo;

		public override string Identifier => mIdentifier;
		public override WatchConstants.WatchModel WatchModel => mWatchModel;
		public override string ModelName => mModelName;
		public override string NickName { get; set; }
		/// <summary>
		/// Each getter returns a fresh clone, so callers can modify the returned City without
		/// changing the stored one.
		/// </summary>
		public override City HTCity => mHTCity.Clone;
		public override City WTCity => mWT5CityInfo.WTCity1.Clone;
		/// <summary>
		/// Builds a new WT5CityInfo holding clones of all five cities, so the stored set cannot be
		/// changed through this property.
		/// </summary>
		public override WT5CityInfo WT5CityInfo => new WT5CityInfo
		{
			WTCity1 = mWT5CityInfo.WTCity1.Clone,
			WTCity2 = mWT5CityInfo.WTCity2.Clone,
			WTCity3 = mWT5CityInfo.WTCity3.Clone,
			WTCity4 = mWT5CityInfo.WTCity4.Clone,
			WTCity5 = mWT5CityInfo.WTCity5.Clone
		};
		public override CityTimeInfo HTCityTimeInfo => mHTCity.CityTimeInfo;
		/// <summary>
		/// The world-time city is always slot 1 of the five-city set.
		/// </summary>
		public override CityTimeInfo WTCityTimeInfo => mWT5CityInfo.WTCity1.CityTimeInfo;
		public override uint ConnectedOrder => ConnectedOrderImpl;
		/// <summary>
		/// Only this assembly can set the value; the public ConnectedOrder exposes it read-only.
		/// </summary>
		internal uint ConnectedOrderImpl { get; set; }
		public override int TimeAdjustmentTime { get; } = 5;
		public override List<ConnectionHistory> ConnectionHistories { get; } = new List<ConnectionHistory>();
		/// <summary>
		/// The fixed battery values give tests a stable reading; the history holds twelve equal
		/// entries.
		/// </summary>
		public override uint BatteryLogLatest { get; } = 24u;
		public override uint[] BatteryLogHistories { get; } = new uint[]
		{
			24u, 24u, 24u,
			24u, 24u, 24u,
			24u, 24u, 24u,
			24u, 24u, 24u
		};
		public override List<string> TimeAdjustmentHistories { get; } = new List<string>();

		/// <summary>
		/// Starts with an empty handler, so raising it never needs a null check even when nobody
		/// has subscribed.
		/// </summary>
		internal event EventHandler OnWatchDeleted = (e, t) => { };

		/// <summary>
		/// RegisteredWatch
		/// </summary>
		/// <param name="identifier">identifier</param>
		/// <param name="watchModel">watchModel</param>	
		public VirtualRegisteredWatch(string identifier, WatchConstants.WatchModel watchModel)
		{
			mIdentifier = identifier;
			mWatchModel = watchModel;
			mModelName = WatchUtils.GetModelName(watchModel);

			// The nickname defaults to the model name until a caller sets one.
			NickName = mModelName;
			CityData cityData = CityData.Instance;
			mHTCity = cityData.HTCity;
			// The city set comes from the model, so different models may start with different
			// world cities.
			mWT5CityInfo = VirtualConnectingWatch.CreateWT5CityInfo(watchModel);
		}

		protected override byte[] GetDisplayBinaryData(WatchConstants.DisplayDataType type)
		{
			// If use partial update, implement appropriately.
			// If partial update is not used, we don't need to implement this.
			return null;
		}

		protected override void OnDelete()
		{
			// The sender is this watch and the event args are null; handlers must not dereference
			// them.
			OnWatchDeleted(this, null);
		}

		protected override byte[] GetLastestWatchSettingForSensorData()
		{
			// If use an automatic hand adjust function after measurement by sensor, implement appropriately.
			// If sensor is not used, we don't need to implement this.
			return null;
		}
	}
}
