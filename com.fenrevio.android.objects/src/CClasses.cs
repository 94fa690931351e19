/*
 * Holds the row models for category lists and CDatabase, a thin wrapper around the MediaService
 * web service proxy. Each instance method passes CGlobals.User as read at call time, so the user
 * that ValidateLogin stores is the one sent with later calls. Results that come back as arrays are
 * copied into new Lists. Any failure is rethrown as a plain Exception with no message or inner
 * exception. GetAudioImage is the one exception: it returns an empty string on failure. The static
 * GetDeviceInfo calls a separate Controller service and also writes
 * CGlobals.Settings.RequireLogin.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

using com.fenrevio.android.objects;
using com.fenrevio.android.objects.MediaAPI;
using com.fenrevio.android.objects.ControlAPI;


namespace com.fenrevio.android.objects
{
    /// <summary>
    /// ToString returns CategoryName, so list controls bound to these items display the category
    /// name. Category starts as a new instance, so it is not null unless someone reassigns it.
    /// </summary>
    public class CCategorySelectItem
    {
        public CCategory Category = new CCategory();

        public override string ToString()
        {
            return Category.CategoryName;
        }
    }

    /// <summary>
    /// Row model for CategoryAdapter. The adapter checks Category first and uses Media only when
    /// Category is null.
    /// </summary>
    public class CCategoryItem
    {
        public CCategory Category { get; set; }
        public CMedia Media { get; set; }

        
    }

    public class CDatabase
    {
        MediaService client;

        /// <summary>
        /// The Url is read from CGlobals.mainDBURL only once, here, so changing it later affects
        /// only instances created afterwards.
        /// </summary>
        public CDatabase()
        {
            client = new MediaService();
            client.Url = CGlobals.mainDBURL;
        }

        /// <summary>
        /// Static and independent of client. The ControlAPI and MediaAPI proxies each define their
        /// own CDeviceInfo, so the fields are copied one by one from the controller's type into the
        /// media type.
        /// </summary>
        public static com.fenrevio.android.objects.MediaAPI.CDeviceInfo GetDeviceInfo(Context cntx, string name, string pass, string device)
        {

            Controller control = new Controller();
            control.Url = Environment.GetEnvironmentVariable("CONTROLLER_URL") ?? "https://controller.example/Controller.asmx";

            com.fenrevio.android.objects.ControlAPI.CDeviceInfo deviceInfo = new com.fenrevio.android.objects.ControlAPI.CDeviceInfo();
            com.fenrevio.android.objects.MediaAPI.CDeviceInfo dInfo = new com.fenrevio.android.objects.MediaAPI.CDeviceInfo();

            try
            {

                deviceInfo = control.GetDeviceInfo2(name, pass, device, "");

                dInfo.Device = deviceInfo.Device;
                dInfo.Port = deviceInfo.Port;
                dInfo.Server = deviceInfo.Server;
                dInfo.UserName = deviceInfo.UserName;
                dInfo.UserPass = deviceInfo.UserPass;
                dInfo.RequireLogin = deviceInfo.RequireLogin;

                // This is inside the try, so the setting changes only when the controller call
                // succeeds.
                CGlobals.Settings.RequireLogin = deviceInfo.RequireLogin;

            }
            catch (Exception ex)
            {
                // Any failure, from the call or from copying the fields, reaches the caller as a
                // plain Exception.
                throw new Exception();
            }

            return dInfo;

        }

        public void LogMediaAction(string mediaID, string action)
        {
            try
            {
                client.LogMediaAction(CGlobals.User, mediaID, action);
            }
            catch (Exception e)
            {
                throw new Exception();
            }
        }
        public void LogMediaDuration(string mediaID, int duration, int position)
        {
            try
            {
                client.LogMediaDuration(CGlobals.User, mediaID, duration, position);
            }
            catch (Exception e)
            {
                throw new Exception();
            }
        }

        public void LogMediaAcceptance(string mediaID, bool accepted )
        {
            try
            {
                client.LogMediaAcceptance(CGlobals.User, mediaID,accepted);
            }
            catch (Exception e)
            {
                throw new Exception();
            }
        }

        public void ValidateLogin()
        {
            try
            {
                // The returned user replaces the global one. If Authenticate throws, the
                // assignment never runs and CGlobals.User keeps its old value.
                CGlobals.User = client.Authenticate(CGlobals.User);
            }
            catch (Exception e)
            {
                throw new Exception();
            }
        }

        #region Categories

        
        /// <summary>
        /// Unlike the other queries, this takes the user as an argument instead of reading
        /// CGlobals.User. A null array from the service makes the List constructor throw, and that
        /// is also rethrown as a plain Exception.
        /// </summary>
        public List<CCategory> GetCategories(CUser user, string categoryID)
        {
            try
            {
                return new List<CCategory>(client.GetCategories(user, categoryID));
            }
            catch (Exception e)
            {
                throw new Exception();
            }
        }

        #endregion

        #region Media

        public CMedia GetMediaById(string mediaId)
        {
            try
            {
                return client.GetMediaById(CGlobals.User, mediaId);
            }
            catch (Exception e)
            {
                throw new Exception();
            }
        }

        public List<CMedia> GetMediaByCategory(string categoryID)
        {
            try
            {
                return new List<CMedia>(client.GetMediaByCategory(CGlobals.User, categoryID ));
            }
            catch (Exception e)
            {
                throw new Exception();
            }
        }

        #endregion

        #region Search

        public List<CMedia> GetResults(string title)
        {
            try
            {
                return new List<CMedia>(client.Search(CGlobals.User, title));  
            }
            catch (Exception e)
            {
                throw new Exception();
            }
        }
        #endregion

        #region MobileView
        public List<CMedia> GetRequiredViewMedia()
        {
            try
            {
                return new List<CMedia>(client.GetRequiredViewMedia2(CGlobals.User));
            }
            catch (Exception e)
            {
                throw new Exception();
            }
        }
        #endregion

        #region Audio
        /// <summary>
        /// Failure here gives an empty string instead of an exception, so callers must handle an
        /// empty result rather than catch.
        /// </summary>
        public string GetAudioImage(string imageType)
        {
            try
            {

                return client.GetAudioImage(CGlobals.User, imageType);
                
            }
            catch
            {
                return "";
            }
        }
        #endregion

        #region MediaSeries

        public List<CMedia> GetMediaSeries(string mediaID)
        {
            try
            {
                return new List<CMedia>(client.GetMediaSeries(CGlobals.User, mediaID));
            }
            catch (Exception e)
            {
                throw new Exception();
            }
        }

        public CMediaSeries GetMediaSeriesInfo(string mediaID)
        {
            try
            {
                return client.GetMediaSeriesInfo(CGlobals.User, mediaID);
            }
            catch (Exception e)
            {
                throw new Exception();
            }
        }

        /// <summary>
        /// Sends the series index unchanged. The service decides how to store or check it.
        /// </summary>
        public void UpdateMediaSeriesInfo(string mediaID, int seriesIndex)
        {
            try
            {
                client.UpdateMediaSeriesInfo(CGlobals.User, mediaID, seriesIndex);
            }
            catch (Exception e)
            {
                throw new Exception();
            }
        }
        #endregion

        #region Exam
        public List<string> GetQuestionIDs(string mediaID)
        {
            try
            {
                return new List<string>(client.GetQuestionIDs(CGlobals.User, mediaID));
            }
            catch (Exception e)
            {
                throw new Exception();
            }
        }

        public CExamQuestion GetQuestion(string questionID)
        {
            try
            {
                return client.GetQuestion(CGlobals.User, questionID);
            }
            catch (Exception e)
            {
                throw new Exception();
            }
        }

        /// <summary>
        /// Several answer ids can be saved for one question. The list is converted to an array for
        /// the proxy, and a null list also ends up as the plain Exception.
        /// </summary>
        public void SaveUserAnswer(string questionID, List<string> answerID)
        {
            try
            {
                client.SaveUserAnswer(CGlobals.User, questionID, answerID.ToArray());
            }
            catch (Exception e)
            {
                throw new Exception();
            }
        }

        public void CompleteExam(string mediaID)
        {
            try
            {
                client.CompleteExam(CGlobals.User, mediaID);
            }
            catch (Exception e)
            {
                throw new Exception();
            }
        }

        /// <summary>
        /// Passes the service's answer through unchanged. This method only reports whether the
        /// series is completed; CompleteSeries is the call that records it.
        /// </summary>
        public bool SeriesCompleted(string mediaID)
        {
            try
            {
                return client.SeriesCompleted(CGlobals.User, mediaID);
            }
            catch (Exception e)
            {
                throw new Exception();
            }
        }

        public void CompleteSeries(string mediaID)
        {
            try
            {
                client.CompleteSeries(CGlobals.User, mediaID);
            }
            catch (Exception e)
            {
                throw new Exception();
            }
        }

        /// <summary>
        /// Returns the user's saved answers for the media as a new List copied from the service
        /// array.
        /// </summary>
        public List<string> GetUserAnswers(string mediaID)
        {
            try
            {
                return new List<string>(client.GetUserAnswers(CGlobals.User, mediaID));
            }
            catch (Exception e)
            {
                throw new Exception();
            }
        }

        public bool ExamCompleted(string mediaID)
        {
            try
            {
                return client.ExamCompleted(CGlobals.User, mediaID);
            }
            catch (Exception e)
            {
                throw new Exception();
            }
        }

        public bool CanContinueAfterExam(string mediaID)
        {
            try
            {
                return client.CanContinueAfterExam(CGlobals.User, mediaID);
            }
            catch (Exception e)
            {
                throw new Exception();
            }
        }

        /// <summary>
        /// Only asks whether the score should be shown. ScoreExam is the call that fetches the
        /// score.
        /// </summary>
        public bool ShowScore(string mediaID)
        {
            try
            {
                return client.ShowScore(CGlobals.User, mediaID);
            }
            catch (Exception e)
            {
                throw new Exception();
            }
        }

        /// <summary>
        /// Returns the service's score object directly, without copying it or checking for null.
        /// </summary>
        public CExamScore ScoreExam(string mediaID)
        {
            try
            {
                return client.ScoreExam(CGlobals.User, mediaID);
            }
            catch (Exception e)
            {
                throw new Exception();
            }
        }
        #endregion
    }
}
