/*
 * Holds app-wide static state (service endpoints, settings, current user, screen receiver) and
 * applies a per-account XML skin to Android views. LoadSkin fetches the skin into docSkin. Every
 * GetSkin, GetFieldLabelSkin and GetSkinMessage overload then searches the root's children for the
 * one whose Name attribute equals the requested view name. Colors go through Color.ParseColor and
 * sizes through GetSize. Each lookup runs in a try with an empty catch, so a missing node or
 * attribute, or a bad value, ends that lookup silently and leaves whatever was already applied in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;
using Android.Content;
using Android.Graphics.Drawables;
using Android.App;
using Android.Widget;
using Android.Graphics;
using Android.Util;
using Android.Net;
using Android.OS;
using System.Security.Cryptography;
using Android.Media;
using Android.Preferences;
using com.fenrevio.android.objects.MediaAPI;
using Java.Lang;
using Android.Views;

namespace com.fenrevio.android.objects {
	public class CGlobals {
		/// <summary>
		/// Base service endpoint; ReadSettings replaces it with one built from the stored server
		/// and port.
		/// </summary>
		public static string mainDBURL = "http://media-dev.example:9091/MediaService.asmx";
		
		/// <summary>
		/// Root for skin and logo paths, which are built by appending to it, so it must keep its
		/// trailing slash; ReadSettings rebuilds it the same way.
		/// </summary>
		public static string mainURI = "http://media-dev.example:9091/";
		
        public static int IsSeries = 0;
		public static int SeriesIndex = 0;

		/// <summary>
		/// Connection settings that ReadSettings fills in and WriteSettings writes back.
		/// </summary>
		public static CAppSetting Settings = new CAppSetting ();

		/// <summary>
		/// Current user; its AccountID picks both the skin file and the logo image folder.
		/// </summary>
		public static CUser User = new CUser ();

		/// <summary>
		/// Shared skin document; before LoadSkin succeeds its DocumentElement is null, so every
		/// lookup throws inside its try and returns having changed nothing.
		/// </summary>
		public static XmlDocument docSkin = new XmlDocument ();

		public static ScreenReceiver mReceiver = null;

		/// <summary>
		/// Replaces UrlImageViewHelper's pending tables with new empty HashTable instances, then
		/// loads the skin for the current account; User.AccountID and mainURI must be set first.
		/// </summary>
		public static void LoadSkin ()
		{
			UrlImageViewHelper.pendingViews = new HashTable<Android.Widget.ImageView, string> ();    
			UrlImageViewHelper.pendingDownloads = new HashTable<string, System.Collections.Generic.List<Android.Widget.ImageView>> ();

			// XmlDocument.Load fetches the URL synchronously on the calling thread and throws on
			// network or parse failure, which this method does not catch.
			docSkin.Load(mainURI + "Skins/" + User.AccountID + ".xml");
		}

		/// <summary>
		/// Within the matching view's Messages child, takes the first element whose tag name equals
		/// message and copies its Title and Body text into the ref arguments. If nothing matches,
		/// both keep the caller's values. If the matching message has a Title but no Body, only
		/// title is updated.
		/// </summary>
		public static void GetSkinMessage (string viewName, string message, ref string title, ref string body)
		{
            XmlElement root = docSkin.DocumentElement;
            try {
			    foreach (XmlElement el in root)
			    {
				    if (el.Attributes ["Name"].Value == viewName) {
					    if (el ["Messages"] != null) {
						    foreach (XmlElement msg in el["Messages"])
						    {
							    if (msg.Name == message)
							    {
								    title = msg ["Title"].InnerText;
								    body = msg ["Body"].InnerText;
								    return;
							    }
						    }
					    }

				    }	
			    }
            } catch {
            }
		}

		/// <summary>
		/// Same lookup as the overload above, but replaces every "%MediaTitle%" in Body with
		/// media.MediaTitle; Title gets no substitution. A null MediaTitle makes Replace remove the
		/// placeholder. A null media throws after both values are assigned, so the raw body is
		/// returned.
		/// </summary>
		public static void GetSkinMessage (string viewName, string message, ref string title, ref string body, ref CMedia media)
		{
			XmlElement root = docSkin.DocumentElement;
            try {
			    foreach (XmlElement el in root)
			    {
				    if (el.Attributes ["Name"].Value == viewName) {
					    if (el ["Messages"] != null) {
						    foreach (XmlElement msg in el["Messages"])
						    {
							    if (msg.Name == message)
							    {
								    title = msg ["Title"].InnerText;
								    body = msg ["Body"].InnerText;
								    body = body.Replace("%MediaTitle%", media.MediaTitle);								    
								    return;
							    }
						    }
					    }

				    }	
			    }
            } catch {
            }
		}

		/// <summary>
		/// Applies styles in order: layout background, optional logo, rule bar, header text, view
		/// text, then the title's color and size taken from ViewText. A failure partway leaves the
		/// earlier steps applied. The loop does not stop at a match, so if several elements share
		/// the name, the last one's values win.
		/// </summary>
		public static void GetSkin (string viewName, ref LinearLayout parentLayout, ref TextView txtHeaderText, ref TextView txtViewText, ref View hrBar, ref TextView txtTitle, ref ImageView logo)			
		{
            XmlElement root = docSkin.DocumentElement;
            try {
                foreach (XmlElement el in root) {
				    if (el.Attributes ["Name"].Value == viewName) {
					    parentLayout.SetBackgroundColor (Color.ParseColor (el ["BackgroundColor"].InnerText));

					    if (el ["Logo"] != null) {
						    if (el ["Logo"].InnerText != "") {
							    logo.Visibility = Android.Views.ViewStates.Visible;
							    UrlImageViewHelper.SetUrlDrawable (logo, mainURI + "Images/" + User.AccountID + "/" + el["Logo"].InnerText, Resource.Drawable.thumb_loading_small);
						    } else {
							    logo.Visibility = Android.Views.ViewStates.Gone;
						    }
					    } else {
						    logo.Visibility = Android.Views.ViewStates.Gone;
					    }
					    hrBar.SetBackgroundColor (Color.ParseColor (el["RuleColor"].InnerText));
					    XmlElement n = el["HeaderText"];
					    txtHeaderText.Text = n ["Text"].InnerText;
					    txtHeaderText.SetTextColor (Color.ParseColor(n ["TextColor"].InnerText));
                        float.Parse(n["TextSize"].InnerText, CultureInfo.InvariantCulture);
                        txtHeaderText.SetTextSize(ComplexUnitType.Dip, GetSize(n["TextSize"].InnerText));

					    XmlElement v = el["ViewText"];
					    txtViewText.Text = v ["Text"].InnerText;
					    txtViewText.SetTextColor (Color.ParseColor(v ["TextColor"].InnerText));
                        float.Parse(v["TextSize"].InnerText, CultureInfo.InvariantCulture);
                        txtViewText.SetTextSize(ComplexUnitType.Dip, GetSize(v["TextSize"].InnerText));

					    // txtTitle is optional, and null skips only this block; its text is left
					    // to the caller.
					    if (txtTitle != null) {
						    XmlElement vt = el["ViewText"];
						    txtTitle.SetTextColor (Color.ParseColor(vt ["TextColor"].InnerText));
                            float.Parse(vt["TextSize"].InnerText, CultureInfo.InvariantCulture);
                            txtTitle.SetTextSize(ComplexUnitType.Dip, GetSize(vt["TextSize"].InnerText));
					    }
				    }	
			    }
            } catch {
            }
		}

		/// <summary>
		/// Same as the logo overload minus the logo: background, rule bar, header text, view text,
		/// then optional title styling from ViewText.
		/// </summary>
		public static void GetSkin (string viewName, ref LinearLayout parentLayout, ref TextView txtHeaderText, ref TextView txtViewText, ref View hrBar, ref TextView txtTitle)			
		{
            XmlElement root = docSkin.DocumentElement;
            try {
			    foreach (XmlElement el in root) {
				    if (el.Attributes ["Name"].Value == viewName) {
					    parentLayout.SetBackgroundColor (Color.ParseColor (el ["BackgroundColor"].InnerText));
					
					    hrBar.SetBackgroundColor (Color.ParseColor (el["RuleColor"].InnerText));
					    XmlElement n = el["HeaderText"];
					    txtHeaderText.Text = n ["Text"].InnerText;
					    txtHeaderText.SetTextColor (Color.ParseColor(n ["TextColor"].InnerText));
                        float.Parse(n["TextSize"].InnerText, CultureInfo.InvariantCulture);
                        txtHeaderText.SetTextSize(ComplexUnitType.Dip, GetSize(n["TextSize"].InnerText));

					    XmlElement v = el["ViewText"];
					    txtViewText.Text = v ["Text"].InnerText;
					    txtViewText.SetTextColor (Color.ParseColor(v ["TextColor"].InnerText));
                        float.Parse(v["TextSize"].InnerText, CultureInfo.InvariantCulture);
					    txtViewText.SetTextSize(ComplexUnitType.Dip, GetSize(v["TextSize"].InnerText));

					    if (txtTitle != null) {
						    XmlElement vt = el["ViewText"];
						    txtTitle.SetTextColor (Color.ParseColor(vt ["TextColor"].InnerText));
                            float.Parse(vt["TextSize"].InnerText, CultureInfo.InvariantCulture);
                            txtTitle.SetTextSize(ComplexUnitType.Dip, GetSize(vt["TextSize"].InnerText));
					    }
				    }	
			    }
            } catch {
            }
		}

		/// <summary>
		/// Also paints the list with the view's BackgroundColor so it matches the parent. A null
		/// lstList throws here, stopping the lookup after the parent background is set.
		/// </summary>
		public static void GetSkin (string viewName, ref LinearLayout parentLayout, ref TextView txtHeaderText, ref TextView txtViewText, ref View hrBar, ref TextView txtTitle, ref ListView lstList)			
		{
			XmlElement root = docSkin.DocumentElement;
            try {
			    foreach (XmlElement el in root)
			    {
				    if (el.Attributes ["Name"].Value == viewName) {
					    parentLayout.SetBackgroundColor (Color.ParseColor (el ["BackgroundColor"].InnerText));
					    lstList.SetBackgroundColor (Color.ParseColor (el ["BackgroundColor"].InnerText));

					
					    hrBar.SetBackgroundColor (Color.ParseColor (el["RuleColor"].InnerText));
					    XmlElement n = el["HeaderText"];
					    txtHeaderText.Text = n ["Text"].InnerText;
					    txtHeaderText.SetTextColor (Color.ParseColor(n ["TextColor"].InnerText));
                        float.Parse(n["TextSize"].InnerText, CultureInfo.InvariantCulture);
                        txtHeaderText.SetTextSize(ComplexUnitType.Dip, GetSize(n["TextSize"].InnerText));

					    XmlElement v = el["ViewText"];
					    txtViewText.Text = v ["Text"].InnerText;
					    txtViewText.SetTextColor (Color.ParseColor(v ["TextColor"].InnerText));
                        float.Parse(v["TextSize"].InnerText, CultureInfo.InvariantCulture);
                        txtViewText.SetTextSize(ComplexUnitType.Dip, GetSize(v["TextSize"].InnerText));

					    if (txtTitle != null) {
						    XmlElement vt = el["ViewText"];
						    txtTitle.SetTextColor (Color.ParseColor(vt ["TextColor"].InnerText));
                            float.Parse(vt["TextSize"].InnerText, CultureInfo.InvariantCulture);
                            txtTitle.SetTextSize(ComplexUnitType.Dip, GetSize(vt["TextSize"].InnerText));
					    }
				    }	
			    }
            } catch {
            }
		}

		/// <summary>
		/// Reads the skin's TextSize as points and converts to dips, at 160 per inch against 72
		/// points per inch: "12" gives 12 × 160 / 72 ≈ 26.67. The invariant culture makes "10.5"
		/// parse the same under any device locale. Unparseable text throws FormatException, which
		/// callers' catch blocks absorb.
		/// </summary>
		public static float GetSize (string ptSize)
		{
            return float.Parse(ptSize, CultureInfo.InvariantCulture) * 160f / 72f;
		}
        /// <summary>
        /// Applies only the named view's ViewText color and size to a field label, leaving its text
        /// and background untouched.
        /// </summary>
        public static void GetFieldLabelSkin(string viewName, ref TextView txtFieldLabel)
        {
            XmlElement root = docSkin.DocumentElement;
            try {
                foreach (XmlElement el in root)
                {
                    if (el.Attributes["Name"].Value == viewName)
                    {
                        XmlElement v = el["ViewText"];
                        txtFieldLabel.SetTextColor(Color.ParseColor(v["TextColor"].InnerText));
                        float.Parse(v["TextSize"].InnerText, CultureInfo.InvariantCulture);
                        txtFieldLabel.SetTextSize(ComplexUnitType.Dip, GetSize(v["TextSize"].InnerText));
                    }
                }
            } catch {
            }
		}
		
		/// <summary>
		/// Styles a list row: the row background comes from the view element. The text is styled
		/// from the Question child when present (background, color, size). Otherwise it uses
		/// TextColor and TextSize placed directly on the view element, and in that case its
		/// background is not set.
		/// </summary>
		public static void GetSkin (string viewName, ref LinearLayout rowLayout, ref TextView txtText)			
		{
			XmlElement root = docSkin.DocumentElement;
            try {
			    foreach (XmlElement el in root)
			    {
				    if (el.Attributes ["Name"].Value == viewName) {
					    rowLayout.SetBackgroundColor (Color.ParseColor (el ["BackgroundColor"].InnerText));
					
					    XmlElement Question = el["Question"];
					    if (Question != null) {
                            txtText.SetBackgroundColor(Color.ParseColor(Question["BackgroundColor"].InnerText));
						    txtText.SetTextColor (Color.ParseColor(Question ["TextColor"].InnerText));
                            float.Parse(Question["TextSize"].InnerText, CultureInfo.InvariantCulture);
                            txtText.SetTextSize(ComplexUnitType.Dip, GetSize(Question["TextSize"].InnerText));
					    } else {
						    txtText.SetTextColor (Color.ParseColor(el ["TextColor"].InnerText));
                            float.Parse(el["TextSize"].InnerText, CultureInfo.InvariantCulture);
                            txtText.SetTextSize(ComplexUnitType.Dip, GetSize(el["TextSize"].InnerText));
					    }
				    }	
			    }
            } catch {
            }
		}
		
		/// <summary>
		/// Styles txtText2 from HeaderText, which here needs its own BackgroundColor. Without a
		/// HeaderText node the lookup throws before txtText is styled by the Question-or-fallback
		/// rule.
		/// </summary>
		public static void GetSkin (string viewName, ref LinearLayout rowLayout, ref TextView txtText, ref TextView txtText2)			
		{
			XmlElement root = docSkin.DocumentElement;
            try {
			    foreach (XmlElement el in root)
			    {
				    if (el.Attributes ["Name"].Value == viewName) {
					    rowLayout.SetBackgroundColor (Color.ParseColor (el ["BackgroundColor"].InnerText));

                        XmlElement HeaderText = el["HeaderText"];
                        txtText2.SetBackgroundColor(Color.ParseColor(HeaderText["BackgroundColor"].InnerText));
                        txtText2.SetTextColor(Color.ParseColor(HeaderText["TextColor"].InnerText));
                        float.Parse(HeaderText["TextSize"].InnerText, CultureInfo.InvariantCulture);
                        txtText2.SetTextSize(ComplexUnitType.Dip, GetSize(HeaderText["TextSize"].InnerText));
					
					    XmlElement Question = el["Question"];
					    if (Question != null) {
                            txtText.SetBackgroundColor(Color.ParseColor(Question["BackgroundColor"].InnerText));
						    txtText.SetTextColor (Color.ParseColor(Question ["TextColor"].InnerText));
                            float.Parse(Question["TextSize"].InnerText, CultureInfo.InvariantCulture);
                            txtText.SetTextSize(ComplexUnitType.Dip, GetSize(Question["TextSize"].InnerText));
					    } else {
						    txtText.SetTextColor (Color.ParseColor(el ["TextColor"].InnerText));
                            float.Parse(el["TextSize"].InnerText, CultureInfo.InvariantCulture);
                            txtText.SetTextSize(ComplexUnitType.Dip, GetSize(el["TextSize"].InnerText));
					    }
				    }	
			    }
			}catch {
			}
		}

		/// <summary>
		/// Styles a radio group and one button from the Answers child; with no Answers node nothing
		/// changes. Only the passed button is styled, so each button needs its own call.
		/// </summary>
		public static void GetSkin (string viewName, ref RadioGroup rdoGroup, ref RadioButton rdoItem)			
		{
			XmlElement root = docSkin.DocumentElement;
            try {
			    foreach (XmlElement el in root)
			    {
				    if (el.Attributes ["Name"].Value == viewName) {
					    XmlElement Answers = el["Answers"];
					
					    if (Answers != null) {
						    rdoGroup.SetBackgroundColor (Color.ParseColor (Answers ["BackgroundColor"].InnerText));
						    rdoItem.SetTextColor (Color.ParseColor(Answers ["TextColor"].InnerText));
                            float.Parse(Answers["TextSize"].InnerText, CultureInfo.InvariantCulture);
                            rdoItem.SetTextSize(ComplexUnitType.Dip, GetSize(Answers["TextSize"].InnerText));
					    }
				    }	
			    }
			}catch {
			}
		}
		
		/// <summary>
		/// Same Answers styling as the radio overload, applied to a free-text answer field instead
		/// of a button.
		/// </summary>
		public static void GetSkin (string viewName, ref RadioGroup rdoGroup, ref EditText txtItem)			
		{
			XmlElement root = docSkin.DocumentElement;
            try {
			    foreach (XmlElement el in root)
			    {
				    if (el.Attributes ["Name"].Value == viewName) {
					    XmlElement Answers = el["Answers"];
					
					    if (Answers != null) {
						    rdoGroup.SetBackgroundColor (Color.ParseColor (Answers ["BackgroundColor"].InnerText));
						    txtItem.SetTextColor (Color.ParseColor(Answers ["TextColor"].InnerText));
                            float.Parse(Answers["TextSize"].InnerText, CultureInfo.InvariantCulture);
                            txtItem.SetTextSize(ComplexUnitType.Dip, GetSize(Answers["TextSize"].InnerText));
					    }
				    }	
			    }
			}catch {
			}
		}
		
	}
}
