/*
 * The MediaService web reference: a SOAP proxy with one method per web method that CDatabase calls.
 */
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace com.fenrevio.android.objects.MediaAPI
{
    /// <summary>
    /// Every method follows one pattern. The SOAPAction string in its attribute must match the
    /// server's operation. The arguments go into an object array in parameter order. Invoke
    /// serializes that array as wrapped document-literal XML whose child elements carry the
    /// parameter names, so renaming or reordering a parameter changes what the server receives.
    /// Invoke returns the response's values, and element 0 is the method's return value. The
    /// endpoint comes from the inherited Url property.
    /// </summary>
    [WebServiceBinding(Name = "MediaServiceSoap", Namespace = "http://tempuri.org/")]
    public class MediaService : SoapHttpClientProtocol
    {
        /// <summary>
        /// The CUser sent is serialized, and the one returned is a new object built from the
        /// response. Fields the server fills in therefore appear only on the returned instance.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/Authenticate", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public CUser Authenticate(CUser user)
        {
            return (CUser)Invoke("Authenticate", new object[] { user })[0];
        }

        /// <summary>
        /// The CUser is sent whole, as in every method here, so each request carries all of its
        /// fields alongside categoryID.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/GetCategories", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public CCategory[] GetCategories(CUser user, string categoryID)
        {
            return (CCategory[])Invoke("GetCategories", new object[] { user, categoryID })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/GetMediaById", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public CMedia GetMediaById(CUser user, string mediaID)
        {
            // The cast needs the reply's first part to deserialize as CMedia. A SOAP fault from
            // the server is thrown by Invoke as a SoapException before the cast is reached.
            return (CMedia)Invoke("GetMediaById", new object[] { user, mediaID })[0];
        }

        /// <summary>
        /// This sends the same two elements as GetCategories, user and categoryID, but reads the
        /// reply as CMedia[] rather than CCategory[].
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/GetMediaByCategory", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public CMedia[] GetMediaByCategory(CUser user, string categoryID)
        {
            return (CMedia[])Invoke("GetMediaByCategory", new object[] { user, categoryID })[0];
        }

        /// <summary>
        /// The search text travels in an element named title, taken from the parameter name.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/Search", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public CMedia[] Search(CUser user, string title)
        {
            return (CMedia[])Invoke("Search", new object[] { user, title })[0];
        }

        /// <summary>
        /// Only the user is passed, so the request body holds a single child element.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/GetRequiredViewMedia2", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public CMedia[] GetRequiredViewMedia2(CUser user)
        {
            return (CMedia[])Invoke("GetRequiredViewMedia2", new object[] { user })[0];
        }

        /// <summary>
        /// This returns a plain string, and imageType is passed through as text with no check here.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/GetAudioImage", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string GetAudioImage(CUser user, string imageType)
        {
            return (string)Invoke("GetAudioImage", new object[] { user, imageType })[0];
        }

        /// <summary>
        /// This returns CMedia[] for a mediaID, while GetMediaSeriesInfo below sends the same two
        /// arguments and returns one CMediaSeries.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/GetMediaSeries", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public CMedia[] GetMediaSeries(CUser user, string mediaID)
        {
            return (CMedia[])Invoke("GetMediaSeries", new object[] { user, mediaID })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/GetMediaSeriesInfo", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public CMediaSeries GetMediaSeriesInfo(CUser user, string mediaID)
        {
            return (CMediaSeries)Invoke("GetMediaSeriesInfo", new object[] { user, mediaID })[0];
        }

        /// <summary>
        /// seriesIndex is serialized as an xs:int element. The method returns nothing, and the
        /// parts Invoke returns are dropped.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/UpdateMediaSeriesInfo", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void UpdateMediaSeriesInfo(CUser user, string mediaID, int seriesIndex)
        {
            Invoke("UpdateMediaSeriesInfo", new object[] { user, mediaID, seriesIndex });
        }

        [SoapDocumentMethod("http://tempuri.org/GetQuestionIDs", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string[] GetQuestionIDs(CUser user, string mediaID)
        {
            return (string[])Invoke("GetQuestionIDs", new object[] { user, mediaID })[0];
        }

        /// <summary>
        /// The returned CExamQuestion carries its CAnswer array nested inside, so one call brings
        /// back the question and all its answers.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/GetQuestion", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public CExamQuestion GetQuestion(CUser user, string questionID)
        {
            return (CExamQuestion)Invoke("GetQuestion", new object[] { user, questionID })[0];
        }

        /// <summary>
        /// answerIDs is serialized as one element holding a string child per ID, so several answer
        /// IDs for one question go in a single request.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/SaveUserAnswer", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void SaveUserAnswer(CUser user, string questionID, string[] answerIDs)
        {
            Invoke("SaveUserAnswer", new object[] { user, questionID, answerIDs });
        }

        /// <summary>
        /// Void methods like this one still wait for the response. Invoke's result array is
        /// ignored, and only a fault, thrown as SoapException, tells the caller the call failed.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/CompleteExam", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void CompleteExam(CUser user, string mediaID)
        {
            Invoke("CompleteExam", new object[] { user, mediaID });
        }

        /// <summary>
        /// The (bool) cast unboxes the first response part, which holds whatever the server reports
        /// for this user and mediaID.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/SeriesCompleted", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool SeriesCompleted(CUser user, string mediaID)
        {
            return (bool)Invoke("SeriesCompleted", new object[] { user, mediaID })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/CompleteSeries", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void CompleteSeries(CUser user, string mediaID)
        {
            Invoke("CompleteSeries", new object[] { user, mediaID });
        }

        /// <summary>
        /// This is keyed by mediaID, like CompleteExam and ScoreExam, rather than by question ID as
        /// SaveUserAnswer is.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/GetUserAnswers", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string[] GetUserAnswers(CUser user, string mediaID)
        {
            return (string[])Invoke("GetUserAnswers", new object[] { user, mediaID })[0];
        }

        /// <summary>
        /// ExamCompleted, CanContinueAfterExam and ShowScore share one shape: the same two
        /// arguments, and a bool unboxed from element 0 of the reply.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/ExamCompleted", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool ExamCompleted(CUser user, string mediaID)
        {
            return (bool)Invoke("ExamCompleted", new object[] { user, mediaID })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/CanContinueAfterExam", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool CanContinueAfterExam(CUser user, string mediaID)
        {
            return (bool)Invoke("CanContinueAfterExam", new object[] { user, mediaID })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/ShowScore", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool ShowScore(CUser user, string mediaID)
        {
            return (bool)Invoke("ShowScore", new object[] { user, mediaID })[0];
        }

        /// <summary>
        /// The score arrives as the two decimal fields of CExamScore.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/ScoreExam", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public CExamScore ScoreExam(CUser user, string mediaID)
        {
            return (CExamScore)Invoke("ScoreExam", new object[] { user, mediaID })[0];
        }

        /// <summary>
        /// action is free text sent as it is; nothing here limits its values.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/LogMediaAction", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void LogMediaAction(CUser user, string mediaID, string action)
        {
            Invoke("LogMediaAction", new object[] { user, mediaID, action });
        }

        /// <summary>
        /// duration and position go out as xs:int elements, in that order; nothing here fixes a
        /// unit for them.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/LogMediaDuration", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void LogMediaDuration(CUser user, string mediaID, int duration, int position)
        {
            Invoke("LogMediaDuration", new object[] { user, mediaID, duration, position });
        }

        /// <summary>
        /// accepted is serialized as xs:boolean, true or false.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/LogMediaAcceptance", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void LogMediaAcceptance(CUser user, string mediaID, bool accepted)
        {
            Invoke("LogMediaAcceptance", new object[] { user, mediaID, accepted });
        }
    }
}
