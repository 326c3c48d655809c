/*
 * Android implementation of a shared utility interface, registered with the Xamarin.Forms
 * DependencyService by the assembly attribute. The text measurement methods build a Paint or a
 * detached TextView with a typeface from CreateDesignFont. They scale font sizes from
 * density-independent units to pixels with the display density, measure, then divide by density
 * again so results come back in the shared layer's units. The other members read bundled text and
 * HTML assets through LoadTextAsset, save the visible content area as a PNG file, and open Android
 * settings, permission and picker screens. The music picker keeps its callback in a field between
 * the launch and the activity result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

using System.Threading.Tasks;

using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Database;
using Android.Graphics;
using Android.Locations;
using Android.OS;
using Android.Text;
using Android.Util;

using Android.Views;
using Android.Widget;

using SyraZo;
using DORDARIO_UI_Kit;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(EvtaBex.Droid.DependencyUtilsImpl))]
namespace EvtaBex.Droid
{
    public class DependencyUtilsImpl : IDependencyUtils
    {
        /// <summary>
        /// Casts to Label to read the inherited Text and FontSize, and takes the font name from
        /// DesignFont. The result is a single-line width in density-independent units.
        /// </summary>
        public double GetMeasureText(DordarioLabel aLabel)
        {
            return GetMeasureTextImpl(
                ((Label)aLabel).Text,
                aLabel.DesignFont,
                ((Label)aLabel).FontSize);
        }

        double IDependencyUtils.GetMeasureText(string aText, string aDesignFont, double aFontSize)
        {
            return GetMeasureTextImpl(aText, aDesignFont, aFontSize);
        }

        private double GetMeasureTextImpl(string aText, string aDesignFont, double aFontSize)
        {
            double measureText = -1;

            using (var typeface = CreateDesignFont(aDesignFont))
            using (var paint = new Paint())
            {
                var density = global::Android.App.Application.Context.Resources.DisplayMetrics.Density;

                paint.SetTypeface(typeface);
                // Font sizes arrive in density-independent units, so they are scaled to pixels;
                // for example, size 14 at density 2 gives a 28 px paint.
                paint.TextSize = (float)(aFontSize * density);

                measureText = paint.MeasureText(aText);
                // Converts the pixel width back: a 100 px measurement at density 2 is returned as
                // 50.
                measureText /= density;
            }

            return measureText;
        }

        double IDependencyUtils.GetFontMetricsDescent(string aDesignFont, double aFontSize)
        {
            double descent = -1;

            using (var typeface = CreateDesignFont(aDesignFont))
            using (var paint = new Paint())
            {
                var density = global::Android.App.Application.Context.Resources.DisplayMetrics.Density;

                paint.SetTypeface(typeface);
                paint.TextSize = (float)(aFontSize * density);

                // Descent is the positive pixel distance below the baseline; dividing by density
                // returns it in the same units as the font size.
                descent = paint.GetFontMetrics().Descent / density;
            }

            return descent;
        }

        /// <summary>
        /// Estimates wrapped height by breaking the label text greedily, character by character
        /// with no regard for word boundaries, and counting lines whose height is descent minus
        /// ascent. Text must be non-null.
        /// </summary>
        double IDependencyUtils.GetHeight(DordarioLabel aLabel, double aWidth)
        {
            double height = -1;

            using (var typeface = CreateDesignFont(aLabel.DesignFont))
            using (var paint = new Paint())
            {
                var text = ((Label)aLabel).Text;
                var density = global::Android.App.Application.Context.Resources.DisplayMetrics.Density;

                paint.SetTypeface(typeface);
                paint.TextSize = (float)(((Label)aLabel).FontSize * density);

                var fontMetrics = paint.GetFontMetrics();
                var ascent = fontMetrics.Ascent;
                // Ascent is negative, so this difference is the full line height in pixels.
                var offsetHeight = fontMetrics.Descent - fontMetrics.Ascent;

                height = 0;
                // A negative width means no wrapping: the loop is skipped and the result is one
                // line.
                if (aWidth >= 0)
                {
                    var textWidth = aWidth * density;
                    var startIndex = 0;
                    var subText = "";
                    // Grows the current line one character at a time. When the line first exceeds
                    // the width, it restarts at the character that did not fit. For example, if
                    // "abc" fits and "abcd" does not, endIndex 4 moves startIndex to 3 and adds
                    // one line, so "abcd" yields two lines after the final addition below.
                    for (var endIndex = 1; endIndex <= text.Length; ++endIndex)
                    {
                        subText = text.Substring(startIndex, endIndex - startIndex);

                        if (paint.MeasureText(subText) > textWidth)
                        {
                            startIndex = endIndex - 1;
                            height += offsetHeight;

                            subText = text.Substring(startIndex, 1);
                        }
                    }
                }
                // Adds the last or only line, so empty text still reports one line height.
                height += offsetHeight;
                height /= density;
            }

            return height;
        }

        /// <summary>
        /// Measures height the way a real TextView would lay the text out. It configures a detached
        /// TextView with the label's text, font, line limit, spacing, padding, auto-shrink and
        /// ellipsizing, then measures that view.
        /// </summary>
        double IDependencyUtils.GetHeight2(DordarioLabel aLabel, double aWidth)
        {
            double height = -1;

            // extract width minus margin
            var width = aWidth - aLabel.Margin.Left - aLabel.Margin.Right;
            using (var typeface = CreateDesignFont(aLabel.DesignFont))
            {
                var density = global::Android.App.Application.Context.Resources.DisplayMetrics.Density;

                var textView = new TextView(global::Android.App.Application.Context);
                textView.Text = ((Label)aLabel).Text;
                textView.SetTextSize(ComplexUnitType.Sp, (float)(((Label)aLabel).FontSize));
                textView.Typeface = typeface;
                // Font padding is turned off so the measured height comes from the line metrics
                // plus the explicit padding and spacing set next.
                textView.SetIncludeFontPadding(false);

                // Must run before FitText and UpdateMultilineEllipsize, because both build
                // StaticLayouts from the TextView's padding and line spacing.
                UpdateProperty(aLabel, textView);

                // Both steps receive the width in pixels; with a negative aWidth they see a
                // negative value and do nothing.
                FitText(aLabel, textView, width * density);
                UpdateMultilineEllipsize(aLabel, textView, width * density);

                // A negative aWidth lets the view take its natural width. Otherwise the view is
                // forced to the margin-reduced width in pixels, truncated to an int.
                var widthSpec = (aWidth < 0) ? Android.Views.View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified) : Android.Views.View.MeasureSpec.MakeMeasureSpec((int)(width * density), MeasureSpecMode.Exactly);
                var heightSpec = Android.Views.View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);

                textView.Measure(widthSpec, heightSpec);
                // Converts the measured pixel height back to density-independent units.
                height = textView.MeasuredHeight / density;
            }

            return height;
        }

        /// <summary>
        /// Copies line limit, line spacing and padding from the label to the TextView. A MaxLines
        /// of 0 or less leaves the view's own limit unchanged, and only values above 1 turn off
        /// single-line mode.
        /// </summary>
        private void UpdateProperty(DordarioLabel aLabel, TextView aTextView)
        {
            float density = global::Android.App.Application.Context.Resources.DisplayMetrics.Density;

            if (aLabel.MaxLines > 0)
            {
                aTextView.SetMaxLines(aLabel.MaxLines);
            }
            if (aLabel.MaxLines > 1)
            {
                aTextView.SetSingleLine(false);
            }

            var fontMetricDescent = GetFontMetricDescent(aLabel, aTextView);
            // Part of the requested extra spacing is treated as already supplied by the font's
            // descent, and only the remainder is added between lines, never a negative amount. For
            // example, LineSpacingExtra 6 with a descent of 4 adds 2, which becomes 4 px at
            // density 2.
            var extraAdjust = (float)Math.Max(aLabel.LineSpacingExtra - fontMetricDescent, 0);
            aTextView.SetLineSpacing(extraAdjust * density, aTextView.LineSpacingMultiplier);

            var padding = aLabel.Padding;
            // Padding values are converted to pixels and rounded; for example, 7.3 at density 1.5
            // gives 11.
            int paddingBottom = (int)Math.Round(padding.Bottom * density);
            int paddingTop = (int)Math.Round(padding.Top * density);
            int paddingRight = (int)Math.Round(padding.Right * density);
            int paddingLeft = (int)Math.Round(padding.Left * density);

            var extra = aLabel.LineSpacingExtra;
            if (extra > 0)
            {
                // Half of the extra line spacing, truncated, is added to both top and bottom
                // padding, and this amount is not multiplied by density. For LineSpacingExtra 5,
                // each side gets 2 more pixels.
                var transform = (int)(extra / 2);
                paddingTop += transform;
                paddingBottom += transform;
            }

            aTextView.SetPadding(paddingLeft, paddingTop, paddingRight, paddingBottom);
        }

        /// <summary>
        /// Shrinks the text size one sp at a time until the text wraps into at most MaxLines lines
        /// (one if MaxLines is unset) at the given pixel width. Runs only when both MinimumFontSize
        /// and the width are positive.
        /// </summary>
        private void FitText(DordarioLabel aLabel, TextView aTextView, double aWidth)
        {
            if (aLabel.MinimumFontSize > 0 && aWidth > 0)
            {
                var maxLine = aLabel.MaxLines > 0 ? aLabel.MaxLines : 1;
                var ellipsize = aTextView.Ellipsize;
                // Starts from the font size truncated to an integer, so 16.5 is tried as 16, then
                // 15, and so on down to MinimumFontSize. If no size fits, the loop ends with
                // MinimumFontSize applied. If FontSize is below the minimum, the loop body never
                // runs.
                for (var fontSize = (int)((Label)aLabel).FontSize; aLabel.MinimumFontSize <= fontSize; --fontSize)
                {
                    aTextView.SetTextSize(ComplexUnitType.Sp, fontSize);

                    var t = aTextView.Paint;
                    var spacingMulti = aTextView.LineSpacingMultiplier;
                    var spacingAdd = aTextView.LineSpacingExtra;
                    var includepad = aTextView.IncludeFontPadding;
                    // A detached view may have no Layout yet; in that case normal alignment is
                    // used.
                    var align = (aTextView.Layout != null) ? aTextView.Layout.GetAlignment() : Android.Text.Layout.Alignment.AlignNormal;

                    // Lays the text out off-screen to count its lines at the current size, using
                    // the width left after horizontal padding, clamped at zero.
                    StaticLayout layout = new StaticLayout(((Label)aLabel).Text, t, Math.Max(0, (int)aWidth - aTextView.PaddingLeft - aTextView.PaddingRight), align, spacingMulti, spacingAdd, includepad);
                    if (layout.LineCount <= maxLine)
                    {
                        break;
                    }
                }
                // Restores the ellipsize setting that was read before the loop.
                aTextView.Ellipsize = ellipsize;
            }
        }

        /// <summary>
        /// For the Multiline truncate mode, cuts the text so it ends with an ellipsis after
        /// MaxLines lines. A single line uses the TextView's own end ellipsizing; more lines use
        /// the manual cut below.
        /// </summary>
        private void UpdateMultilineEllipsize(DordarioLabel aLabel, TextView aTextView, double aWidth)
        {
            if (aLabel.Ellipsize == DordarioLabel.DordarioLabelTruncate.Multiline)
            {
                var ellipsize = TextUtils.TruncateAt.End;
                if (aWidth <= 0)
                {
                    return;
                }

                var maxLine = aLabel.MaxLines > 0 ? aLabel.MaxLines : 1;
                var maxWidth = 0f;

                if (maxLine == 1)
                {
                    aTextView.Ellipsize = ellipsize;
                    aTextView.SetHorizontallyScrolling(true);
                    return;
                }

                // Turns off built-in ellipsizing and horizontal scrolling so the view wraps the
                // text set below over several lines.
                aTextView.Ellipsize = null;
                aTextView.SetHorizontallyScrolling(false);

                var t = aTextView.Paint;
                var spacingMulti = aTextView.LineSpacingMultiplier;
                var spacingAdd = aTextView.LineSpacingExtra;
                var includepad = aTextView.IncludeFontPadding;
                var align = (aTextView.Layout != null) ? aTextView.Layout.GetAlignment() : Android.Text.Layout.Alignment.AlignNormal;

                var layout = new StaticLayout(((Label)aLabel).Text, t, Math.Max(0, (int)aWidth - aTextView.PaddingLeft - aTextView.PaddingRight), align, spacingMulti, spacingAdd, includepad);
                // Text that already fits in maxLine lines is left unchanged.
                if (layout.LineCount <= maxLine)
                {
                    return;
                }

                // Sums the widths of the first maxLine wrapped lines. TextUtils.Ellipsize then
                // cuts the whole text to that combined width as if it were one line and appends an
                // ellipsis. For example, lines of 300, 290 and 310 px give a 900 px budget.
                for (int i = 0; i < maxLine; ++i)
                {
                    maxWidth += layout.GetLineMax(i);
                }

                var editText = TextUtils.Ellipsize(((Label)aLabel).Text, aTextView.Paint, maxWidth, ellipsize);
                aTextView.Text = editText;
            }
        }

        /// <summary>
        /// Reads the descent from the TextView's current paint, in density-independent units, so
        /// the result depends on the text size set before the call.
        /// </summary>
        private double GetFontMetricDescent(DordarioLabel aLabel, TextView aTextView)
        {
            var density = global::Android.App.Application.Context.Resources.DisplayMetrics.Density;
            return aTextView.Paint.GetFontMetrics().Descent / density;
        }

        /// <summary>
        /// Maps a design font name to a Typeface. An empty name under a Japanese UI culture gives
        /// system sans-serif, and HIRA_KAKU_PRO_N_W6 gives bold system sans-serif. Roboto and
        /// Helvetica Neue names load Roboto asset files, CO2 and Crimson Text names load their own
        /// assets, and any unmatched name falls back to system sans-serif.
        /// </summary>
        private Typeface CreateDesignFont(string designFont)
        {
            Typeface typeface = null;
            // Uses the .NET current UI culture name rather than the Android locale, so both "ja"
            // and "ja-JP" count as Japanese.
            var isJapanese = CultureInfo.CurrentUICulture.Name.StartsWith("ja");

            if (string.IsNullOrWhiteSpace(designFont))
            {
                if (isJapanese)
                {
                    typeface = Typeface.SansSerif;
                }
                else
                {
                    typeface = Typeface.CreateFromAsset(Forms.Context.Assets, "Roboto-Regular.ttf");
                }
            }
            else if (DordarioLabel.HIRA_KAKU_PRO_N_W6.Equals(designFont))
            {
                typeface = Typeface.Create(Typeface.SansSerif, TypefaceStyle.Bold);
            }
            else if (DordarioLabel.ROBOTO_LIGHT.Equals(designFont))
            {
                typeface = Typeface.CreateFromAsset(Forms.Context.Assets, "Roboto-Light.ttf");
            }
            else if (DordarioLabel.ROBOTO_MEDIUM.Equals(designFont))
            {
                typeface = Typeface.CreateFromAsset(Forms.Context.Assets, "Roboto-Medium.ttf");
            }
            else if (DordarioLabel.ROBOTO_REGULAR.Equals(designFont))
            {
                typeface = Typeface.CreateFromAsset(Forms.Context.Assets, "Roboto-Regular.ttf");
            }
            else if (DordarioLabel.ROBOTO_BOLD.Equals(designFont))
            {
                typeface = Typeface.CreateFromAsset(Forms.Context.Assets, "Roboto-Bold.ttf");
            }
            else if (DordarioLabel.CO2_REGULAR.Equals(designFont))
            {
                typeface = Typeface.CreateFromAsset(Forms.Context.Assets, "CO2-Regular.ttf");
            }
            else if (DordarioLabel.HELVETICA_NEUE_LIGHT.Equals(designFont))
            {
                typeface = Typeface.CreateFromAsset(Forms.Context.Assets, "Roboto-Light.ttf");
            }
            else if (DordarioLabel.HELVETICA_NEUE_MEDIUM.Equals(designFont))
            {
                typeface = Typeface.CreateFromAsset(Forms.Context.Assets, "Roboto-Medium.ttf");
            }
            else if (DordarioLabel.HELVETICA_NEUE_REGULAR.Equals(designFont))
            {
                typeface = Typeface.CreateFromAsset(Forms.Context.Assets, "Roboto-Regular.ttf");
            }
            else if (DordarioLabel.HELVETICA_NEUE_BOLD.Equals(designFont))
            {
                typeface = Typeface.CreateFromAsset(Forms.Context.Assets, "Roboto-Bold.ttf");
            }
            else if (DordarioLabel.CRIMSONTEXT_ROMAN.Equals(designFont))
            {
                typeface = Typeface.CreateFromAsset(Forms.Context.Assets, "CrimsonText-Roman.ttf");
            }
            else
            {
                typeface = Typeface.SansSerif;
            }

            return typeface;
        }

        public string GetOSSLicenseSummary()
        {
            return LoadTextAsset(@"Licenses/summary.txt");
        }

        /// <summary>
        /// A fixed count, independent of which numbered folders exist under Licenses in the assets.
        /// </summary>
        public int GetOSSLicenseCount()
        {
            return 2;
        }

        public string GetOSSLicenseTitle(int index)
        {
            return LoadTextAsset(GetOSSLicenseTitleFileName(index));
        }

        /// <summary>
        /// Folder names are padded to two digits: index 3 gives Licenses/03/title.txt, and index 12
        /// gives Licenses/12/title.txt.
        /// </summary>
        private string GetOSSLicenseTitleFileName(int index) { return string.Format(@"Licenses/{0:D2}/title.txt", index); }
        private string GetOSSLicenseNoticeFileName(int index) { return string.Format(@"Licenses/{0:D2}/notice.txt", index); }
        private string GetOSSLicenseCopyrightFileName(int index) { return string.Format(@"Licenses/{0:D2}/copyright.txt", index); }
        private string GetOSSLicenseLicenseFileName(int index) { return string.Format(@"Licenses/{0:D2}/license.txt", index); }

        public string GetOSSLicenseBody(int index)
        {
            var sb = new StringBuilder();

            var notice = LoadTextAsset(GetOSSLicenseNoticeFileName(index))?.TrimEnd();
            var copyright = LoadTextAsset(GetOSSLicenseCopyrightFileName(index))?.TrimEnd();
            var license = LoadTextAsset(GetOSSLicenseLicenseFileName(index))?.TrimEnd();
            if (!string.IsNullOrEmpty(notice))
            {
                sb.AppendLine(notice);
                sb.AppendLine();
            }
            if (!string.IsNullOrEmpty(copyright))
            {
                sb.AppendLine(copyright);
                sb.AppendLine();
            }
            if (!string.IsNullOrEmpty(license))
            {
                sb.AppendLine(license);
                sb.AppendLine();
            }

            return sb.ToString();
        }

        /// <summary>
        /// Picks the EULA file by an ordinal prefix of the culture name, with English as the
        /// default. A null name, "zh-Hant" and any other language all get the English file.
        /// </summary>
        public string GetEulaHtml(string cultureName)
        {
            string localizedFileName = @"html/eula_en.html";

            if (null != cultureName)
            {
                if (cultureName.StartsWith(@"ja", StringComparison.Ordinal))
                {
                    localizedFileName = @"html/eula_ja.html";
                }
                else if (cultureName.StartsWith(@"en", StringComparison.Ordinal))
                {
                    localizedFileName = @"html/eula_en.html";
                }
                else if (cultureName.StartsWith(@"zh-Hans", StringComparison.Ordinal))
                {
                    localizedFileName = @"html/eula_zh.html";
                }
            }

            return LoadTextAsset(localizedFileName);
        }

        /// <summary>
        /// Follows the same pattern as GetEulaHtml with more languages. Any name starting with
        /// "pt", such as "pt-PT", maps to the pt-BR file, and null or unmatched names get English.
        /// </summary>
        public string GetPrivacyNoticeHtml(string cultureName)
        {
            string localizedFileName = @"html/privacy_notice_en.html";

            if (null != cultureName)
            {
                if (cultureName.StartsWith(@"de", StringComparison.Ordinal))
                {
                    localizedFileName = @"html/privacy_notice_de.html";
                }
                else if (cultureName.StartsWith(@"es", StringComparison.Ordinal))
                {
                    localizedFileName = @"html/privacy_notice_es.html";
                }
                else if (cultureName.StartsWith(@"fr", StringComparison.Ordinal))
                {
                    localizedFileName = @"html/privacy_notice_fr.html";
                }
                else if (cultureName.StartsWith(@"it", StringComparison.Ordinal))
                {
                    localizedFileName = @"html/privacy_notice_it.html";
                }
                else if (cultureName.StartsWith(@"ja", StringComparison.Ordinal))
                {
                    localizedFileName = @"html/privacy_notice_ja.html";
                }
                else if (cultureName.StartsWith(@"pt", StringComparison.Ordinal))
                {
                    localizedFileName = @"html/privacy_notice_pt-BR.html";
                }
                else if (cultureName.StartsWith(@"en", StringComparison.Ordinal))
                {
                    localizedFileName = @"html/privacy_notice_en.html";
                }
                else if (cultureName.StartsWith(@"zh-Hans", StringComparison.Ordinal))
                {
                    localizedFileName = @"html/privacy_notice_zh.html";
                }
            }

            return LoadTextAsset(localizedFileName);
        }

        /// <summary>
        /// Reads a file from the APK assets as UTF-8 text. Any failure is logged and yields an
        /// empty string rather than null.
        /// </summary>
        private string LoadTextAsset(string fileName)
        {
            var src = string.Empty;
            var assets = global::Android.App.Application.Context.Assets;

            try
            {
                using (var sr = new StreamReader(assets.Open(fileName), Encoding.GetEncoding(Encoding.UTF8.BodyName)))
                {
                    src = sr.ReadToEnd();
                }
            }
            catch (Java.IO.FileNotFoundException ex)
            {
                // A missing asset is logged only at debug level; other exceptions are logged at
                // error level, and both cases fall through to the empty result.
                SyraZo.Log.Debug(string.Empty, "LoadTextAsset() FileNotFoundException. Message={0}", ex.Message);
            }
            catch (Exception ex)
            {
                SyraZo.Log.Error(string.Empty, "LoadTextAsset() Exception. Message={0}", ex.Message);
            }

            return src;
        }

        /// <summary>
        /// Saves the part of the screen matching the app's content area as a PNG in the private
        /// drawing_cache directory and returns the file's absolute path. The capture runs on the UI
        /// thread through BeginInvokeOnMainThread, and the task returns the path once that work has
        /// been queued.
        /// </summary>
        Task<string> IDependencyUtils.CaptureScreen(string filename, double scale)
        {
            // Any scale other than 1.0 counts as scaled.
            var isScaled = Math.Abs(scale - 1.0) > double.Epsilon;

            return Task.Run(() =>
            {
                var context = global::Android.App.Application.Context;
                var file = new Java.IO.File(context.GetDir("drawing_cache", Android.Content.FileCreationMode.Private), filename);
                var absoluteFilepath = file.AbsolutePath;

                Device.BeginInvokeOnMainThread(() =>
                {
                    var activity = Forms.Context as Activity;

                    double density = context.Resources.DisplayMetrics.Density;
                    var w = context.Resources.DisplayMetrics.WidthPixels;
                    var h = context.Resources.DisplayMetrics.HeightPixels;
                    // The content area height comes from the shared navigation model in
                    // density-independent units and is converted to pixels.
                    var contentHeight = (int)(App.Model.Navigation.ContentsArea.Height * density);

                    var view = activity.Window.DecorView.RootView;

                    // TextViews are put on software layers while the drawing cache is built, then
                    // switched to hardware layers afterwards, whatever type they had before.
                    ChangeLayerType(view, LayerType.Software);

                    view.DrawingCacheEnabled = true;
                    view.BuildDrawingCache(true);

                    Bitmap bmp;
                    if (isScaled)
                    {
                        var w2 = (int)(w * scale);
                        var h2 = (int)(contentHeight * scale);
                        bmp = Bitmap.CreateBitmap(w2, h2, Bitmap.Config.Rgb565);
                        // Copies the bottom contentHeight rows of the cached screen into a smaller
                        // RGB565 bitmap. For example, w 1080, h 1920, contentHeight 1600 and scale
                        // 0.5 read rows 320 to 1920 into a 540 by 800 bitmap.
                        new Canvas(bmp).DrawBitmap(view.DrawingCache, new Rect(0, h - contentHeight, w, h), new Rect(0, 0, w2, h2), null);
                    }
                    else
                    {
                        // The unscaled path crops the same bottom region directly, starting at y =
                        // h - contentHeight.
                        bmp = Bitmap.CreateBitmap(view.DrawingCache, 0, h - contentHeight, w, contentHeight);
                    }

                    view.DrawingCacheEnabled = false;
                    view.DestroyDrawingCache();

                    ChangeLayerType(view, LayerType.Hardware);

                    // FileMode.Create overwrites any earlier capture with the same file name.
                    using (var fileOutputStream = new FileStream(absoluteFilepath, FileMode.Create))
                    {
                        var quality = isScaled ? 50 : 100;
                        bmp.Compress(Bitmap.CompressFormat.Png, quality, fileOutputStream);
                    }

                    bmp?.Recycle();
                    bmp?.Dispose();
                    bmp = null;
                });

                return absoluteFilepath;
            });
        }

        /// <summary>
        /// Walks the view tree recursively: each ViewGroup passes the call to every child, and only
        /// TextView leaves get the new layer type. Exceptions from SetLayerType are ignored, so one
        /// view cannot stop the walk.
        /// </summary>
        private void ChangeLayerType(Android.Views.View aRoot, LayerType aLayerType)
        {
            if (aRoot is ViewGroup viewGroup)
            {
                for (int i = 0; i < viewGroup.ChildCount; ++i)
                {
                    ChangeLayerType(viewGroup.GetChildAt(i), aLayerType);
                }
            }
            else if (aRoot is TextView textView)
            {
                try
                {
                    textView.SetLayerType(aLayerType, null);
                }
                catch (Exception)
                {
                }
            }
        }

        public bool IsApplicationInForeground()
        {
            return MyApplication.IsApplicationInForeground();
        }

        /// <summary>
        /// Opens this app's system details settings page. NewTask is needed because the activity is
        /// started from the application context, not from an activity.
        /// </summary>
        public void LaunchApplicationDetailsSettings()
        {
            var intent = new Intent("android.settings.APPLICATION_DETAILS_SETTINGS")
                            .AddFlags(ActivityFlags.NewTask)
                            .SetData(Android.Net.Uri.FromParts("package", global::Android.App.Application.Context.PackageName, null));

            global::Android.App.Application.Context.StartActivity(intent);
        }

        /// <summary>
        /// On API 23 and later, returns whether fine location is granted at runtime. Older versions
        /// grant permissions at install time, so the method returns true.
        /// </summary>
        public bool IsSetLocationPermission()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                var locationManager = (LocationManager)global::Android.App.Application.Context.GetSystemService(Android.Content.Context.LocationService);
                bool fineLocationIsPrivileged = (Android.Support.V4.Content.ContextCompat.CheckSelfPermission(global::Android.App.Application.Context, Manifest.Permission.AccessFineLocation) == Permission.Granted);

                if (fineLocationIsPrivileged == true)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Holds the pending picker callback between LunchMusicPicker and OnActivityResult; a
        /// second launch before a result replaces it.
        /// </summary>
        private ICasioMusicPicker mCallback = null;

        public void LunchMusicPicker(ICasioMusicPicker aCallback)
        {
            var activity = Forms.Context as MainActivity;
            var intent = new Android.Content.Intent(Android.Content.Intent.ActionPick);
            intent.SetType("audio/*");
            intent.SetData(Android.Provider.MediaStore.Audio.Media.ExternalContentUri);

            mCallback = aCallback;

            // This StartActivityForResult overload takes a result delegate, so the picker's answer
            // arrives in OnActivityResult below.
            activity.StartActivityForResult(intent, OnActivityResult);
        }

        /// <summary>
        /// Collects the picked item URIs as strings, passes them to the stored callback once, then
        /// clears the field. A cancelled or failed pick still calls back, with an empty list.
        /// </summary>
        private void OnActivityResult(Result resultCode, Intent data)
        {
            if (null != mCallback)
            {
                List<String> list = new List<String>();

                if (resultCode == Result.Ok && null != data)
                {
                    if (null != data.Data)
                    {
                        // When only one is selected
                        Android.Net.Uri uri = data.Data;
                        list.Add(uri.ToString());
                    }
                    else
                    {
                        // When multiple items are selected
                        ClipData clipData = data.ClipData;

                        for (int i = 0; i < clipData.ItemCount; i++)
                        {
                            Android.Net.Uri uri = clipData.GetItemAt(i).Uri;

                            if (null != uri)
                            {
                                list.Add(uri.ToString());
                            }
                        }
                    }
                }

                mCallback.OnMusicPicked(list);
                mCallback = null;
            }
        }

        /// <summary>
        /// On API 23 and later, asks MainActivity to request permissions. When the completion
        /// action runs, location updates start only if fine location went from denied to granted.
        /// </summary>
        public void RequestAppPermissions()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                MainActivity activity = Forms.Context as MainActivity;

                bool beforeLocationGranted = ((Context)activity).CheckSelfPermission(Android.Manifest.Permission.AccessFineLocation) == Permission.Granted;

                activity.RequestPermissions(() => {
                    bool afterLocationGranted = ((Context)activity).CheckSelfPermission(Android.Manifest.Permission.AccessFineLocation) == Permission.Granted;
                    if (beforeLocationGranted == false && afterLocationGranted == true)
                    {
                        //位置情報許諾ありに変わった
                        GTSManager.Instance.StartUpdate();
                    }
                });
            }
        }

        /// <summary>
        /// True before API 23, where drawing over other apps needs no runtime grant; otherwise true
        /// only if that permission is held.
        /// </summary>
        public bool IsEnableLunchDemoModePage()
        {
            return (Build.VERSION.SdkInt < BuildVersionCodes.M) || Android.Provider.Settings.CanDrawOverlays(Forms.Context);
        }

        /// <summary>
        /// Opens the overlay-permission settings screen for this package and calls callback
        /// whenever that screen returns, whatever the result; the grant can then be rechecked with
        /// IsEnableLunchDemoModePage.
        /// </summary>
        public void LunchPermissionPageForDemoMode(Action callback)
        {
            MainActivity activity = Forms.Context as MainActivity;

            var intent = new Intent(Android.Provider.Settings.ActionManageOverlayPermission,
                                    Android.Net.Uri.Parse("package:" + activity.PackageName));
            activity.StartActivityForResult(intent, (result, resultIntent) => { callback(); });
        }

        private static readonly string SANS_SERIF_LIGHT = "sans-serif-light";
        private static readonly string SANS_SERIF_MEDIUM = "sans-serif-medium";
        private static readonly string SANS_SERIF = "sans-serif";

        public void EnableCrashlytics()
        {
            SyraZo.Log.Debug(nameof(DependencyUtilsImpl), $"EnableCrashlytics()");
            EnableCrashlyticsImpl();
        }

        /// <summary>
        /// Because of the Conditional attribute, calls to this method are compiled only when the
        /// __CRASHLYTICS__ symbol is defined; without it, EnableCrashlytics only logs.
        /// </summary>
        [System.Diagnostics.Conditional("__CRASHLYTICS__")]
        private void EnableCrashlyticsImpl()
        {
            SyraZo.Log.Debug(nameof(DependencyUtilsImpl), $"EnableCrashlyticsImpl()");
            var context = global::Android.App.Application.Context;

            // Starts crash reporting, includes managed exceptions, and records as a custom key
            // whether the app is exempt from battery optimizations.
            Fabric.Fabric.With(context, new Crashlytics.Crashlytics());
            Crashlytics.Crashlytics.HandleManagedExceptions(true);
            bool isIgnoringBatteryOptimizations = PowerManager.FromContext(context).IsIgnoringBatteryOptimizations(context.PackageName);
            Crashlytics.Crashlytics.SetBool("IsIgnoringBatteryOptimizations", isIgnoringBatteryOptimizations);
        }

        public void SendCrashlyticsLogException(Exception e)
        {
        }
    }
}
