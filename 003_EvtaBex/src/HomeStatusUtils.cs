/*
 * Builds the data for the home screen's two graphs from the WatchStatus history that StatusData
 * holds for a watch identifier: the cumulative-measurement graph (Solar, with Attachment using the
 * Solar data rules) and the charge graph. Every public graph method first passes the history
 * through CorrectStatusList when it has two or more records. That step drops trailing records with
 * no value and rebuilds one entry per day up to today, with today at index 0, and the methods then
 * cap the count at 90 or 450. The capped count picks a horizontal ScalePitch and the sum of
 * positive SelfAdjust values picks a vertical one, so StatusCount, CreateGraphEdgePoint and the
 * label builders agree only while they share these inputs and thresholds. Points and labels are
 * appended to lists the caller supplies.
 */
using SyraZo;
using static DORDARIO_UI_Kit.DordarioGraphView;
using EvtaBex.Resx;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvtaBex
{
    /// <summary>
    /// ホーム画面の累積計測グラフ・消費電量グラフ用のユーティリティーメソッド
    /// </summary>
    public static class HomeStatusUtils
    {

        /// <summary>
        /// 累積計測グラフで表示する最大データ数
        /// </summary>
        private static readonly int MAX_ADJUST_COUNT = 90;
        /// <summary>
        /// 消費電力グラフで表示する最大データ数
        /// </summary>
        private static readonly int MAX_CHARGE_COUNT = 450;


        //----------------------------
        // 戻り値用の定数=定義

        /// <summary>
        /// 累積計測グラフ時・消費電力グラフ時共通の目盛りピッチ値
        /// </summary>
        private enum ScalePitch
        {
            // ExecRange1 の列挙体の値と合わせておく事
            pitch_1 = 0,    // 1
            /// <summary>
            /// GetVerticalScalePitch returns only pitch_1 through pitch_80, and the graph and label
            /// code turns each into the multiplier written beside it.
            /// </summary>
            pitch_2,        // 2
            pitch_5,        // 5
            pitch_10,       // 10
            pitch_20,       // 20
            pitch_40,       // 40
            pitch_80,       // 80

            // 以下は、消費電力グラフ専用
            // ExecRange2 の列挙体の値と合わせておく事
            pitch_day_3,    // 3日表示
            /// <summary>
            /// pitch_day_3, pitch_day_6, pitch_week_3 and pitch_month_3 are the values
            /// GetAdjustHorizontalScalePitch returns for the cumulative graph.
            /// </summary>
            pitch_day_6,    // 6日表示
            pitch_week_3,   // 3週表示
            pitch_month_3,  // 3ヶ月表示
            /// <summary>
            /// pitch_month_1, pitch_month_4 and pitch_month_12 are the only values
            /// GetChargeHorizontalScalePitch returns.
            /// </summary>
            pitch_month_1,  // 1ヶ月毎
            pitch_month_4,  // 4ヶ月毎
            pitch_month_12, // 12ヶ月毎

            // 上記範囲外の値
            outOfRange
        };


        /// <summary>
        /// 累積計測のグラフ用に最新のStatusを取得する
        /// </summary>
        /// <param name="identifier">時計識別子</param>
        /// <param name="type">グラフタイプ</param>
        /// <param name="today">本日の日付</param>
        /// <returns>最新のデータ数</returns>
        public static int StatusCount(string identifier, GraphState type, DateTime today)
        {
            StatusData statusData = StatusData.Instance;
            // A null identifier gives 0 without reading the history.
            if (null == identifier) { return 0; }

            List<WatchStatus> statusList = statusData.WatchStatusList(identifier);
            // Attachment is corrected by Solar rules, so trailing records are judged by SelfAdjust
            // rather than SelfCharge.
            GraphState t_type = (type == GraphState.Attachment) ? GraphState.Solar : type;
            // Zero or one record is counted as is. With two or more, the result is the corrected
            // length: a newest record two days before today gives 3. A Charge history whose
            // records are all -1 gives 0.
            if (1 < statusList.Count)
            {
                statusList = CorrectStatusList(statusList, t_type, today);
            }

            int ret = statusList.Count;
            return ret;

        } // StatusCount


        /// <summary>
        /// ホーム画面の左横の帯に表示するラベル文字列を作る
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string CreateLevelLabelString(GraphState type)
        {
            // Only the charge graph has a left label, and every other type gets an empty string.
            if (GraphState.Charge == type)
            {
                return AppResources.eco_charge;
            }
            return "";
        }

        /// <summary>
        /// ホーム画面の右横の帯に表示するラベル文字列を作る
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string CreateTitleLabelString(GraphState type)
        {
            // Solar and Charge each get a right label, while Attachment and any other type get an
            // empty string.
            switch (type)
            {
                case GraphState.Solar:
                    return AppResources.times;
                case GraphState.Charge:
                    return AppResources.capacity;
            }
            return "";
        }

        /// <summary>
        /// ホーム画面の上横の帯に表示するラベル文字列を作る
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string CreatePeriodLabelString(GraphState type)
        {
            // Solar and Charge share one period label, and other types get an empty string.
            switch (type)
            {
                case GraphState.Solar:
                case GraphState.Charge:
                    return AppResources.time_period;
            }
            return "";
        }


        /// <summary>
        /// グラフの点を作る
        /// </summary>
        /// <param name="identifier"></param>
        /// <param name="point"></param>
        /// <param name="type"></param>
        /// <param name="today"></param>
        /// <returns></returns>
        public static void CreateGraphEdgePoint(string identifier, List<double> point, GraphState type, DateTime today)
        {
            // Returns without touching the list for a null identifier. Points are only appended,
            // so anything already in the list stays ahead of them.
            if (null == identifier) { return; }
            StatusData statusData = StatusData.Instance;
            List<WatchStatus> statusList = new List<WatchStatus>();
            // Without a StatusData instance the list stays empty and the method returns at the
            // empty check below.
            if (null != statusData)
            {
                statusList = statusData.WatchStatusList(identifier);
            }

            // 本来用意したいポイント数
            int maxCount = 0;
            // maxCount stays 0 for any type other than Attachment, Solar and Charge, so useCount
            // is 0 and no point is added.
            switch (type)
            {
                case GraphState.Attachment:
                case GraphState.Solar:
                    maxCount = MAX_ADJUST_COUNT;
                    break;
                case GraphState.Charge:
                    maxCount = MAX_CHARGE_COUNT;
                    break;
            }
            GraphState t_type = (type == GraphState.Attachment) ? GraphState.Solar : type;
            if (1 < statusList.Count)
            {
                statusList = CorrectStatusList(statusList, t_type, today);
            }

            // CorrectStatusList returns an empty list for Charge when every record is -1. For
            // Solar it returns a single zero record for today instead, so that case still draws.
            if (0 >= statusList.Count)
            {
                // データが無かった
                return;
            }

            ////////
            // データ系の処理
            int useCount = Math.Min(maxCount, statusList.Count);    // 実際に表示するデータ数

            // y_pos is the height of the first Solar point and stays 0 for Charge.
            double y_pos = 0;

            // 累積計測グラフの場合の横軸の間隔（間引き数）を計算
            int skip_num = 1;
            switch (type)
            {
                case GraphState.Attachment:
                case GraphState.Solar:
                    if (0 < useCount)
                    {
                        // useCount picks the spacing: up to 4 gives day_3, 5 to 7 gives day_6,
                        // both with every point drawn. 8 to 22 gives week_3 with every 2nd point,
                        // and above 22 gives month_3 with every 5th.
                        ScalePitch pitch = GetAdjustHorizontalScalePitch(useCount);
                        switch (pitch)
                        {
                            case ScalePitch.pitch_day_3:
                            case ScalePitch.pitch_day_6:
                                skip_num = 1;
                                break;
                            case ScalePitch.pitch_week_3:
                                skip_num = 2;
                                break;
                            case ScalePitch.pitch_month_3:
                                skip_num = 5;
                                break;
                        }

                        // 縦目盛りタイプから縦倍率を別途求める
                        int y_ratio = 1;

                        // 累積計測値から縦目盛りタイプを求める
                        int value = 0;
                        // Only positive SelfAdjust values are summed, so -1 placeholders and zeros
                        // add nothing. A lone record is taken as is, even if it is not positive.
                        if (0 < useCount)
                        {
                            if (1 == useCount)
                            {
                                value = statusList[0].SelfAdjust;
                            }
                            else
                            {
                                for (int i = 0; i < useCount; i++)
                                {
                                    if (statusList[i].SelfAdjust > 0)
                                    {
                                        value += statusList[i].SelfAdjust;
                                    }
                                }
                            }
                        }
                        // The axis has 8 steps, so y_max is y_ratio × 8. For example, a total of
                        // 30 falls in 17 to 40, giving pitch_5, y_ratio 5 and y_max 40.
                        ScalePitch v_pitch = GetVerticalScalePitch(value);
                        switch (v_pitch)
                        {
                            case ScalePitch.pitch_1:
                                y_ratio = 1;
                                break;
                            case ScalePitch.pitch_2:
                                y_ratio = 2;
                                break;
                            case ScalePitch.pitch_5:
                                y_ratio = 5;
                                break;
                            case ScalePitch.pitch_10:
                                y_ratio = 10;
                                break;
                            case ScalePitch.pitch_20:
                                y_ratio = 20;
                                break;
                            case ScalePitch.pitch_40:
                                y_ratio = 40;
                                break;
                            case ScalePitch.pitch_80:
                                y_ratio = 80;
                                break;
                        }

                        // 縦軸の目盛り最大値
                        int y_max = y_ratio * 8;

                        // With more than one record y_pos becomes the same positive total as
                        // value, which is the height of the point for index 0, today.
                        y_pos = 0d;

                        // 縦軸のスタートを決める
                        if (1 < useCount)
                        {
                            for (int i = (useCount - 1); i >= 0; i--)
                            {
                                if (statusList[i].SelfAdjust > 0)
                                {
                                    y_pos += statusList[i].SelfAdjust;
                                }
                            }
                        }
                        // Only totals above 640 (step 80 × 8) can exceed y_max. For example, 700
                        // starts the line at 60.
                        if (y_max < y_pos)
                        {
                            y_pos -= y_max;
                        }
                    }
                    break;
            }

            switch (type)
            {
                case GraphState.Charge:
                    {
                        int v0 = 0;   // 変換結果 [0.2%〜99.8%]
                        int useValidDataCount = 0;

                        // Charge spacing: up to 120 records gives month_1, averaging every 5. 121
                        // to 360 gives month_4, averaging every 10. Above that gives month_12,
                        // averaging every 30. useCount never exceeds 450.
                        ScalePitch pitch = GetChargeHorizontalScalePitch(useCount);
                        switch (pitch)
                        {
                            case ScalePitch.pitch_month_1:
                                skip_num = 5;
                                break;
                            case ScalePitch.pitch_month_4:
                                skip_num = 10;
                                break;
                            case ScalePitch.pitch_month_12:
                                skip_num = 30;
                                break;
                        }

                        for (int i = 0; i < useCount; i++)
                        {
                            WatchStatus ws = statusList[i];

                            int value = ws.SelfCharge;

                            // -1 marks a day with no reading, including the placeholders from
                            // CorrectStatusList, and is left out of both the sum and the count.
                            if (-1 != value)
                            {
                                v0 += value;
                                useValidDataCount++;
                            }

                            // A point is emitted after every skip_num records and for the last,
                            // possibly shorter, group. For example, skip_num 5 with values 10, -1,
                            // 20, 30, -1 gives (10+20+30)/3 = 20.
                            if (0 == ((i + 1) % skip_num) ||
                                useCount - 1 == i)
                            { // 描画を間引く条件
                            
                                if (0 != useValidDataCount)
                                {
                                    // Integer division truncates the average before it is stored
                                    // as a double.
                                    point.Add(v0 / useValidDataCount);
                                }
                                else
                                {
                                    // A group without a single valid reading is stored as -1.
                                    point.Add(-1);
                                }
                                // Resetting here keeps each group's average independent of the
                                // group before it.
                                v0 = 0;
                                useValidDataCount = 0;
                            }
                        }
                    }
                    break;
                case GraphState.Attachment:
                case GraphState.Solar:
                    {
                        // 不要に大きい縦目盛り間隔で斜めになっている事があるので、
                        // 実データの点のY座標を、縦軸の最初の目盛り値として合わせるために座標をずらす
                        if (1 < useCount)
                        {
                            // Walks from today toward older days. On every skip_num-th record it
                            // emits the current height, then lowers the height by that record's
                            // positive SelfAdjust, and the last record in range is never emitted.
                            // For example, useCount 3, skip_num 1 and SelfAdjust 2, -1, 5 give
                            // y_pos 7 and the points 7 and 5.
                            for (int i = 0; i < useCount - 1; i++)
                            {
                                if (0 == (i % skip_num))
                                { // 描画を間引く条件
                                    point.Add(y_pos);
                                }

                                if (0 < statusList[i].SelfAdjust)
                                {     // 未計測の前の時刻は表示しない
                                    y_pos -= statusList[i].SelfAdjust;
                                }
                            }
                        }
                        else
                        {
                            // With a single record, its raw SelfAdjust is the only point.
                            point.Add(statusList[0].SelfAdjust);
                        }
                    }
                    break;
            }

        } // CreateGraphEdgePoint


        /// <summary>
        /// グラフ用の List<WatchStatus> を日付順で整列する
        /// </summary>
        /// <param name="statusList"></param>
        /// <param name="type"></param>
        /// <param name="today"></param>
        /// <returns></returns>
        private static List<WatchStatus> CorrectStatusList(List<WatchStatus> statusList, GraphState type, DateTime today)
        {
            List<WatchStatus> corrected = new List<WatchStatus>();

            // An empty input gives an empty list.
            int index = statusList.Count - 1;
            if (0 > index) { return corrected; }
            {   // 未計測のデータを削除する
                // Scans back from the last record, taken as the newest. For Solar both -1 and 0
                // count as unmeasured; for Charge only -1 does, so a Charge reading of 0 is kept.
                int status = (GraphState.Solar == type) ? statusList[index].SelfAdjust : statusList[index].SelfCharge;
                int target = (GraphState.Solar == type) ? 0 : -1;
                while ((-1 == status) ||
                       (target == status))
                {
                    index--;
                    if (0 > index) { break; }
                    status = (GraphState.Solar == type) ? statusList[index].SelfAdjust : statusList[index].SelfCharge;
                }
            }
            if (statusList.Count - 1 > index)
            {
                // Removes the trailing unmeasured records from the passed-in list itself. For
                // example, 5 records with the last two unmeasured leave index at 2, so 2 records
                // are removed starting at position 3.
                statusList.RemoveRange(index + 1, statusList.Count - 1 - index);
            }

            // When nothing is left, Solar gets one zero record dated today and Charge gets an
            // empty list.
            if (0 == statusList.Count)
            {
                // 現状のStatusリストに要素が無い場合...
                if (GraphState.Solar == type)
                {
                    // 消費電力は本日分で初期化
                    string yyyyMMdd = "" + today.Year;
                    string MM = "" + today.Month;
                    string dd = "" + today.Day;

                    // Month and day are zero-padded to two digits so the string parses as a
                    // yyyyMMdd integer; month 3 becomes 03.
                    yyyyMMdd += (MM.Length == 2) ? MM : "0" + MM;
                    yyyyMMdd += (dd.Length == 2) ? dd : "0" + dd;

                    WatchStatus status = new WatchStatus();
                    // TryParse writes straight into the new record's Date field.
                    int.TryParse(yyyyMMdd, out status.Date);
                    status.SelfAdjust = 0;
                    status.SelfCharge = 0;
                    corrected.Add(status);
                }

                return corrected;
            }

            {
                int year, month, day;
                string dateString;

                // 最新のデータの日数
                WatchStatus status = statusList[statusList.Count - 1];
                // Date is read as a yyyyMMdd integer and needs at least 8 digits for these
                // Substring calls.
                dateString = status.Date.ToString();
                int.TryParse(dateString.Substring(0, 4), out year);
                int.TryParse(dateString.Substring(4, 2), out month);
                int.TryParse(dateString.Substring(6, 2), out day);
                // latest is at midnight, so TimeSpan.Days counts whole days and a time of day in
                // today does not add one. A newest record one day before today gives days 1.
                DateTime latest = new DateTime(year, month, day);
                int days = (today - latest).Days;
                // A newest record dated after today is handled like an empty history.
                if (0 > days)
                {
                    // 最新の日付が本日よりも新しかった場合..
                    if (GraphState.Solar == type)
                    {
                        // 消費電力は本日分で初期化
                        string yyyyMMdd = "" + today.Year;
                        string MM = "" + today.Month;
                        string dd = "" + today.Day;

                        yyyyMMdd += (MM.Length == 2) ? MM : "0" + MM;
                        yyyyMMdd += (dd.Length == 2) ? dd : "0" + dd;

                        WatchStatus t_status = new WatchStatus();
                        int.TryParse(yyyyMMdd, out t_status.Date);
                        t_status.SelfAdjust = 0;
                        t_status.SelfCharge = 0;
                        corrected.Add(t_status);
                    }

                    return corrected;
                }

                // 最新の日のDateTimeクラスを作る
                DateTime datetime = latest;

                // 日付整列
                for (int i = statusList.Count - 1; i >= 0;)
                {
                    // datetime starts on the newest record's day and moves forward one day per
                    // pass. i moves back one record only when that record's date matches, and each
                    // pass adds exactly one entry.
                    string yyyyMMdd = "" + datetime.Year;
                    string MM = "" + datetime.Month;
                    string dd = "" + datetime.Day;

                    yyyyMMdd += (MM.Length == 2) ? MM : "0" + MM;
                    yyyyMMdd += (dd.Length == 2) ? dd : "0" + dd;

                    status = statusList[i];
                    if (status.Date.ToString().Equals(yyyyMMdd))
                    {
                        // 日付が現在参照しているものと一致する
                        // このデータを corrected に追加して、次のステータスを参照するためにインデックスを減らす
                        corrected.Add(statusList[i--]);
                    }
                    else
                    {
                        // 日付が存在しなかった
                        // 今回は無視して、次の日付を参照する
                        WatchStatus t_status = new WatchStatus();
                        // A day without a matching record gets a placeholder whose values are -1,
                        // which the graph and label code skip as no reading.
                        int.TryParse(yyyyMMdd, out t_status.Date);
                        t_status.SelfAdjust = -1;
                        t_status.SelfCharge = -1;
                        corrected.Add(t_status);
                    }

                    // The loop stops after days + 1 entries, one for each day from the newest
                    // record's day through today. For example, days 2 gives three entries.
                    if (corrected.Count == days + 1)
                    {
                        // 要素数がdays+1と同じになったら終了
                        break;
                    }
                    else if (0 > i)
                    {
                        // 整列元はもう無いので、ループカウンター変数が0で止まるようにする
                        // ※ i が 0 未満になると corrected が埋まらない事がある
                        i = 0;
                    }

                    // 翌日
                    datetime = datetime.AddDays(1);
                }

                // Reversing puts today at index 0 and the newest stored day last, so callers
                // reading from index 0 start at today.
                corrected.Reverse();
            }
            return corrected;
        } // CorrectStatusList


        /// <summary>
        /// バッテリーレベルからints値を作る
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public static int CreateBatteryLevel(WatchConstants.BatteryLevel level)
        {
            // Maps Level1 to Level5 to 100, 80, 60, 40 and 20, with the two Level5 charging states
            // at 15 and 10. Unknown and any unlisted value give 0.
            switch (level)
            {
                case WatchConstants.BatteryLevel.Level1:
                    return 100;
                case WatchConstants.BatteryLevel.Level2:
                    return 80;
                case WatchConstants.BatteryLevel.Level3:
                    return 60;
                case WatchConstants.BatteryLevel.Level4:
                    return 40;
                case WatchConstants.BatteryLevel.Level5:
                    return 20;
                case WatchConstants.BatteryLevel.Level5ChargeTry:
                    return 15;
                case WatchConstants.BatteryLevel.Level5ChargeNow:
                    return 10;
                case WatchConstants.BatteryLevel.Unknown:
                    return 0;
            }
            return 0;
        }

        /// <summary>
        /// バッテリーレベルからints値を作る
        /// キャラクタ用なのでLevelの数だけしか変換しない
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public static int CreateBatteryLevel4Mini(WatchConstants.BatteryLevel level)
        {
            // Uses the same values as CreateBatteryLevel, with Unknown and unlisted values falling
            // through to default and 0.
            switch (level)
            {
                case WatchConstants.BatteryLevel.Level1:
                    return 100;
                case WatchConstants.BatteryLevel.Level2:
                    return 80;
                case WatchConstants.BatteryLevel.Level3:
                    return 60;
                case WatchConstants.BatteryLevel.Level4:
                    return 40;
                case WatchConstants.BatteryLevel.Level5:
                    return 20;
                case WatchConstants.BatteryLevel.Level5ChargeTry:
                    return 15;
                case WatchConstants.BatteryLevel.Level5ChargeNow:
                    return 10;
                case WatchConstants.BatteryLevel.Unknown:
                default:
                    return 0;
            }
        }

        /// <summary>
        /// 横軸のラベル文字列を作る
        /// </summary>
        /// <param name="identifier"></param>
        /// <param name="strings"></param>
        /// <param name="type"></param>
        /// <param name="today"></param>
        public static void CreateHorizontalLabelStrings(string identifier, List<string> strings, GraphState type, DateTime today)
        {
            StatusData statusData = StatusData.Instance;
            // Works from the same corrected, capped count as CreateGraphEdgePoint, so the labels
            // follow the spacing chosen there.
            List<WatchStatus> statusList = statusData.WatchStatusList(identifier);

            // 本来用意したいポイント数
            int maxCount = 0;
            switch (type)
            {
                case GraphState.Attachment:
                case GraphState.Solar:
                    maxCount = MAX_ADJUST_COUNT;
                    break;
                case GraphState.Charge:
                    maxCount = MAX_CHARGE_COUNT;
                    break;
            }
            GraphState t_type = (type == GraphState.Attachment) ? GraphState.Solar : type;
            if (1 < statusList.Count)
            {
                statusList = CorrectStatusList(statusList, t_type, today);
            }
            int useCount = Math.Min(maxCount, statusList.Count);    // 実際に表示するデータ数

            switch (type)
            {
                case GraphState.Charge:
                    {
                        // 横軸の目盛りタイプから倍率を求める
                        int ratio = 1;
                        int origin = 0;
                        int offset = 0;
                        String lastIndexString = AppResources.month;
                        // month_1 (up to 120 records) adds four fixed labels and returns at once.
                        ScalePitch pitch = GetChargeHorizontalScalePitch(useCount);
                        switch (pitch)
                        {
                            case ScalePitch.pitch_month_1:
                                strings.Add("1" + AppResources.month);
                                strings.Add("20" + AppResources.day);
                                strings.Add("10" + AppResources.day);
                                strings.Add(AppResources.today);
                                return;
                            // month_4 yields "4 month", 3, 2, 1 and today. month_12, with ratio 3,
                            // yields "12 month", 9, 6, 3 and today.
                            case ScalePitch.pitch_month_4:
                                ratio = 1;
                                offset = 5;
                                origin = 4;
                                break;
                            case ScalePitch.pitch_month_12:
                                ratio = 3;
                                offset = 5;
                                origin = 12;
                                break;
                        }

                        strings.Add(origin.ToString() + " " + lastIndexString);
                        // With offset 5 the loop runs for i = 1 to 3, placing three numbers
                        // between the origin label and today.
                        for (int i = 1; i < (offset - 1); i++)
                        {
                            strings.Add((origin - (ratio * i)).ToString());
                        }
                        strings.Add(AppResources.today);
                    }
                    break;
                case GraphState.Solar:
                    {
                        // 横軸の目盛りタイプから倍率を求める
                        int ratio = 1;
                        int datecount = 4;
                        String lastIndexString = AppResources.day;
                        {
                            // Solar always gets three numbered labels plus today, counting down
                            // from 3 × ratio. For example, day_6 gives 6, 4 and 2 days, and week_3
                            // gives 3, 2 and 1 weeks.
                            ScalePitch pitch = GetAdjustHorizontalScalePitch(useCount);
                            switch (pitch)
                            {
                                case ScalePitch.pitch_day_3:
                                    ratio = 1;
                                    lastIndexString = AppResources.day;
                                    break;
                                case ScalePitch.pitch_day_6:
                                    ratio = 2;
                                    lastIndexString = AppResources.day;
                                    break;
                                case ScalePitch.pitch_week_3:
                                    ratio = 1;
                                    // ※Androidは週単位だと「1週」という表現になるがこちらは変更しません
                                    lastIndexString = AppResources.week;
                                    break;
                                case ScalePitch.pitch_month_3:
                                    ratio = 1;
                                    lastIndexString = AppResources.month;
                                    break;
                            }
                        }
                        int count = 3 * ratio;

                        for (int i = 0; i < (datecount - 1); i++)
                        {
                            strings.Add((count - (ratio * i)).ToString() + " " + lastIndexString);
                        }
                        strings.Add(AppResources.today);
                    }
                    break;
                case GraphState.Attachment:
                    {
                        // Attachment gets four empty labels, the same count Solar produces.
                        for (int i = 0; i < 4; i++)
                        {
                            strings.Add("");
                        }
                    }
                    break;
            }

        } // CreateHorizontalLabelStrings


        /// <summary>
        /// 縦の軸のラベル文字列を作る
        /// </summary>
        /// <param name="identifier"></param>
        /// <param name="strings"></param>
        public static void CreateVerticalLabelStrings(string identifier, List<string> strings, GraphState type, DateTime today)
        {
            StatusData statusData = StatusData.Instance;
            List<WatchStatus> statusList = statusData.WatchStatusList(identifier);
            GraphState t_type = (type == GraphState.Attachment) ? GraphState.Solar : type;
            if (1 < statusList.Count)
            {
                statusList = CorrectStatusList(statusList, t_type, today);
            }

            switch (type)
            {
                // Charge gets eight labels; after the final Reverse, strong comes first and weak
                // last.
                case GraphState.Charge:
                    // 縦の軸を作る
                    strings.Add(AppResources.weak);
                    for (int i = 0; i < 6; i++)
                    {
                        strings.Add("");
                    }
                    strings.Add(AppResources.strong);
                    break;
                case GraphState.Attachment:
                case GraphState.Solar:
                    {
                        // データの数を数える
                        int maxCount = MAX_ADJUST_COUNT;
                        int useCount = Math.Min(maxCount, statusList.Count);    // 実際に表示するデータ数

                        // 累積計測値を数える
                        int all = 0;
                        // Totals positive SelfAdjust the same way CreateGraphEdgePoint does, so
                        // the scale matches the plotted line.
                        if (0 < useCount)
                        {
                            if (1 == useCount)
                            {
                                all = statusList[0].SelfAdjust;
                            }
                            else
                            {
                                for (int i = 0; i < useCount; i++)
                                {
                                    if (statusList[i].SelfAdjust > 0)
                                    {
                                        all += statusList[i].SelfAdjust;
                                    }
                                }
                            }
                        }

                        //----------------------------
                        // 縦の単位の目盛りを指定する
                        int scale = 1;

                        // 累積計測値から目盛りタイプを決める
                        ScalePitch pitch = GetVerticalScalePitch(all);
                        switch (pitch)
                        {
                            case ScalePitch.pitch_1:
                                scale = 1;
                                break;
                            case ScalePitch.pitch_2:
                                scale = 2;
                                break;
                            case ScalePitch.pitch_5:
                                scale = 5;
                                break;
                            case ScalePitch.pitch_10:
                                scale = 10;
                                break;
                            case ScalePitch.pitch_20:
                                scale = 20;
                                break;
                            case ScalePitch.pitch_40:
                                scale = 40;
                                break;
                            case ScalePitch.pitch_80:
                                scale = 80;
                                break;
                        }

                        // 月3だったら表示範囲外の積算計測値の分だけ開始値をずらす
                        int origine = 0;
                        // The base shifts only for month_3 (more than 22 records). sum covers the
                        // whole corrected list and sum2 only the first useCount, so the base is
                        // the positive total of records beyond the 90 shown, and 0 when there are
                        // 90 or fewer.
                        if (ScalePitch.pitch_month_3 == GetAdjustHorizontalScalePitch(useCount))
                        {
                            int sum = 0;    // 全体の積算計測値
                            if (1 < useCount)
                            {
                                for (int i = (statusList.Count - 1); i >= 0; i--)
                                {
                                    if (statusList[i].SelfAdjust > 0)
                                    {
                                        sum += statusList[i].SelfAdjust;
                                    }
                                }
                            }

                            int sum2 = 0;   // 有効なデータを表示済みの積算計測値
                            if (1 < useCount)
                            {
                                for (int i = (useCount - 1); i >= 0; i--)
                                {
                                    if (statusList[i].SelfAdjust > 0)
                                    {
                                        sum2 += statusList[i].SelfAdjust;
                                    }
                                }
                            }

                            {
                                // 全部見て最後の数字を求める
                                origine = (sum - sum2);
                            }
                        }

                        // Adds nine labels from the base upward in scale steps; base 0 with scale
                        // 5 gives 0 to 40.
                        for (int i = 0; i < 9; i++)
                        {
                            strings.Add((origine + (scale * i)).ToString());
                        }
                    }
                    break;
            }
            // Reverses the whole list the caller passed, so the highest value comes first and any
            // entries already in it are reordered too.
            strings.Reverse();

        } // CreateVerticalLabelStrings


        // getter

        /// <summary>
        /// 縦軸の目盛りタイプを取得
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        private static ScalePitch GetVerticalScalePitch(int count)
        {
            // Upper bounds 8, 16, 40, 80, 160 and 320 select steps 1, 2, 5, 10, 20 and 40, so each
            // bound equals step × 8, the axis top. Larger totals get 80, and zero or negative
            // totals get 1.
            if (count <= 8)
            {
                return ScalePitch.pitch_1;
            }
            else if (count > 8 && count <= 16)
            {
                return ScalePitch.pitch_2;
            }
            else if (count > 16 && count <= 40)
            {
                return ScalePitch.pitch_5;
            }
            else if (count > 40 && count <= 80)
            {
                return ScalePitch.pitch_10;
            }
            else if (count > 80 && count <= 160)
            {
                return ScalePitch.pitch_20;
            }
            else if (count > 160 && count <= 320)
            {
                return ScalePitch.pitch_40;
            }
            else
            {
                return ScalePitch.pitch_80;
            }
        } // GetVerticalScalePitch

        /// <summary>
        /// 横軸の目盛りタイプを取得
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        private static ScalePitch GetAdjustHorizontalScalePitch(int count)
        {
            // Bounds are record counts: up to 4, up to 7, up to 22, then month_3. A count of 0
            // also gives day_3.
            if (count <= 4)
            {
                return ScalePitch.pitch_day_3;
            }
            else if (count <= 7)
            {
                return ScalePitch.pitch_day_6;
            }
            else if (count <= 22)
            {
                return ScalePitch.pitch_week_3;
            }
            else
            {
                return ScalePitch.pitch_month_3;
            }
        } // GetAdjustHorizontalScalePitch

        /// <summary>
        /// 横軸の目盛りタイプを取得
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        private static ScalePitch GetChargeHorizontalScalePitch(int count)
        {
            // div treats 30 records as a month: up to 120 gives month_1, up to 360 gives month_4,
            // and anything more gives month_12.
            int div = 30;
            if (count <= (4 * div))
            {
                return ScalePitch.pitch_month_1;
            }
            else if (count <= (12 * div))
            {
                return ScalePitch.pitch_month_4;
            }
            else
            {
                return ScalePitch.pitch_month_12;
            }
        } // GetChargeHorizontalScalePitch
        
    } // HomeStatusUtils

} // EvtaBex
