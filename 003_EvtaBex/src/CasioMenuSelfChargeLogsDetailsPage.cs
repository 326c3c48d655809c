/*
 * Shows the self-charge history of one watch as plain HTML lines in a web view. The constructor
 * stores the watch and builds the content at once, so StatusData is read once per page instance
 * and the view is not refreshed afterwards. MakeHtmlContents turns each status entry into a
 * "date,value" line, and InitContent wraps the resulting string in an HtmlWebViewSource.
 */
using System.Collections.Generic;
using System.Text;
using SyraZo;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;

using Xamarin.Forms;

namespace EvtaBex
{
    public class CasioMenuSelfChargeLogsDetailsPage : GarrezoAppPage
    {
        // ==========================================
        #region Constructors

        public CasioMenuSelfChargeLogsDetailsPage(RegisteredWatch aRegisteredWatch)
        {
            Title = aRegisteredWatch.NickName;
            mRegisteredWatch = aRegisteredWatch;
            StatusBarBackgroundVisible = true;

            // mRegisteredWatch must be set before this call, because MakeHtmlContents looks up the
            // status list by its Identifier.
            Content = InitContent();
        }

        #endregion
        // ==========================================

        // ==========================================
        #region Private methods

        private View InitContent()
        {
            string lHtml = MakeHtmlContents();

            WebView lWebView = new WebView()
            {
                AutomationId = "ATWebView_Content",
                Margin = new Thickness(15, 30, 15, 38),
                Source = new HtmlWebViewSource { Html = lHtml }
            };

            return lWebView;
        }

        private string MakeHtmlContents()
        {
            // The format-detection meta keeps the web view from turning digit runs in the log
            // lines into telephone links.
            StringBuilder lBuilder = new StringBuilder("<html><head><meta name=\"format-detection\" content=\"telephone=no\"></head><body>");

            List<WatchStatus> lWatchStatusList = StatusData.Instance.WatchStatusList(mRegisteredWatch.Identifier);

            // A null list and an empty list both give the text "No data.". A list whose entries
            // all have negative values gives an empty body instead.
            if (lWatchStatusList == null || lWatchStatusList.Count == 0)
            {
                lBuilder.Append("No data.");
            }
            else
            {
                foreach (WatchStatus lWatchStatus in lWatchStatusList)
                {
                    // Negative self-charge values are left out. An entry with value 42 becomes
                    // "<date>,42<br>" followed by a newline, with the date in its default string
                    // form.
                    if (lWatchStatus.SelfCharge >= 0)
                    {
                        lBuilder.AppendFormat("{0},{1}<br>", lWatchStatus.Date, lWatchStatus.SelfCharge).AppendLine();
                    }
                }
            }

            lBuilder.Append("</body></html>");

            return lBuilder.ToString();
        }

        #endregion
        // ==========================================

        # region ILayout implementation

        public override bool VerifyLayoutCompletion()
        {
            return base.VerifyStackLayoutCompletion();
        }

        #endregion ILayout implementation

        // ==========================================
        #region Fields

        private RegisteredWatch mRegisteredWatch;
        private ScrollView mScrollView;

        #endregion
        // ==========================================
    }
}
