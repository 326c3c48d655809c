/*
 * Shows one watch's self-adjust history as a small HTML page inside a WebView. The constructor
 * builds the page once from StatusData.Instance.WatchStatusList for the watch's Identifier. It
 * writes one "date,value" line for each entry whose SelfAdjust is zero or more, or "No data." when
 * the list is null or empty.
 */
using SyraZo;
using DORDARIO_UI_Kit;
using Xamarin.Forms;
using System.Text;

namespace EvtaBex
{
    public class DordarioMenuSelfAdjustLogsDetailsPage : GarrezoAppPage
    {
        private RegisteredWatch mRegisteredWatch;
        private ScrollView mScrollView;

        public DordarioMenuSelfAdjustLogsDetailsPage(RegisteredWatch aRegisteredWatch)
        {

            Title = aRegisteredWatch.NickName;
            mRegisteredWatch = aRegisteredWatch;

            StatusBarBackgroundVisible = true;


            Content = InitContent();
        }


        View InitContent()
        {
            var contents = MakeHtmlContents();

            var labelLayout = new WebView
            {
                AutomationId = "ATWebView_Content",
                Margin = new Thickness(15, 30, 15, 38),
                Source = new HtmlWebViewSource
                {
                    Html = contents
                }
            };

            return labelLayout;
        }
        string MakeHtmlContents()
        {
            // The format-detection meta stops the web view from turning digit runs such as dates
            // into phone-number links.
            var stringBuilder = new StringBuilder("<html><head><meta name=\"format-detection\" content=\"telephone=no\"></head><body>");

            var watchStatusList = StatusData.Instance.WatchStatusList(mRegisteredWatch.Identifier);

            if (watchStatusList == null || watchStatusList.Count == 0) {
                stringBuilder.Append("No data.");
            } else {
                foreach (var data in watchStatusList) {
                    // Negative values are skipped. A non-empty list whose entries are all negative
                    // therefore produces an empty body, not "No data."
                    if (data.SelfAdjust < 0) {
                        continue;
                    }
                    // For example, an entry with SelfAdjust 3 gives "<Date>,3<br>", with the date
                    // written by its own ToString. The <br> makes the line break, and the trailing
                    // AppendLine only affects the HTML source.
                    stringBuilder.AppendFormat("{0},{1}<br>", data.Date, data.SelfAdjust).AppendLine();
                }
            }

            stringBuilder.Append("</body></html>");

            return stringBuilder.ToString();
        }

        //==============================
        // Layout Verification
        //==============================
        public override bool VerifyLayoutCompletion()
        {
            return base.VerifyStackLayoutCompletion();
        }
    }
}
