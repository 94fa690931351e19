/*
 * The data types of the MediaService web reference, as the wire carries them. The server stand-in
 * compiles this same file.
 */
using System.Xml.Serialization;

namespace com.fenrevio.android.objects.MediaAPI
{
    /// <summary>
    /// Every MediaService method takes a CUser first, so these five fields, Password included, go
    /// into each request. They are serialized as elements named after the properties, in
    /// declaration order.
    /// </summary>
    [XmlType(Namespace = "http://tempuri.org/")]
    public class CUser
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Device { get; set; }
        public string AccountID { get; set; }
        public string UserGID { get; set; }
    }

    /// <summary>
    /// This matches ControlAPI.CDeviceInfo field for field and maps to the same XML type name, yet
    /// it is a distinct C# type. Converting between the two means copying each property.
    /// </summary>
    [XmlType(Namespace = "http://tempuri.org/")]
    public class CDeviceInfo
    {
        public string Device { get; set; }
        public string Port { get; set; }
        public string Server { get; set; }
        public string UserName { get; set; }
        public string UserPass { get; set; }
        public bool RequireLogin { get; set; }
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class CCategory
    {
        public string CategoryGID { get; set; }
        public string CategoryName { get; set; }
        public string CategoryIcon { get; set; }
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class CMedia
    {
        public string MediaGID { get; set; }
        public string MediaTitle { get; set; }
        public string MediaIcon { get; set; }
        /// <summary>
        /// MediaType is a plain int on the wire; no set of values is declared here.
        /// </summary>
        public int MediaType { get; set; }
        public string MediaStorage { get; set; }
        public string MediaFileName { get; set; }
        public bool IsRequiredAccept { get; set; }
        /// <summary>
        /// This is serialized as a wrapper element with one string child per entry.
        /// </summary>
        public string[] ClosedCaptions { get; set; }
        public string ParentID { get; set; }
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class CMediaSeries
    {
        public int FurthestSeriesIndex { get; set; }
        public bool CanContinuePast { get; set; }
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class CExamQuestion
    {
        public string ExamQuestionID { get; set; }
        public int QuestionIndex { get; set; }
        public string QuestionText { get; set; }
        /// <summary>
        /// The answers are nested inside each question as an array.
        /// </summary>
        public CAnswer[] Answers { get; set; }
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class CAnswer
    {
        public string AnswerID { get; set; }
        public string AnswerText { get; set; }
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class CExamScore
    {
        /// <summary>
        /// Both fields are decimal and are sent as xs:decimal, so fractional values such as 7.5
        /// points keep their exact digits through serialization.
        /// </summary>
        public decimal ExamUserPoints { get; set; }
        public decimal NumberOfQuestions { get; set; }
    }
}
