using System.Linq;
using Xunit;

namespace Tablet.Tests
{
    public class BrowseTests
    {
        [Fact]
        public void ACategoryListsItsSubCategoriesAndMediaAndEachTypeOpensItsScreen()
        {
            using (var server = new ServerRun())
            {
                // Safety Training (menu 1) holds a sub-category at row 0 and the Safety Quiz exam
                // at row 3. Leaving the unfinished exam asks for confirmation, hence "press Yes".
                // Product Knowledge (menu 2) then opens an audio at row 1 and a video at row 2.
                // Last it opens the row whose opening is logged as OpenSeries for S2.
                var s = new DeviceRun(server).Run(
                    "item lstMenu 1", "item lstCategory 0", "back", "item lstCategory 3", "back", "press Yes", "back",
                    "item lstMenu 2", "item lstCategory 1", "back", "item lstCategory 2", "back", "item lstCategory 4");
                Assert.Contains("[CategoryActivity]", s[1]);
                Assert.Contains("[0] LinearLayout #rowLayout bg=#FFFFFF\n      ImageView #imgItem src=http://127.0.0.1:" + server.Port + "/Images/100/forklift.png\n      TextView #txtText \"Forklift Operation\"", s[1]);
                Assert.Contains("[3] LinearLayout #rowLayout bg=#FFFFFF\n      ImageView #imgItem src=http://127.0.0.1:" + server.Port + "/Images/100/exam.png\n      TextView #txtText \"Safety Quiz\"", s[1]);
                // s[2] is the sub-category screen, listing its own media.
                Assert.Contains("TextView #txtText \"Forklift Safety Video\"", s[2]);
                Assert.Contains("TextView #txtText \"Forklift Certification\"", s[2]);
                Assert.Contains("[ExamQuestionsActivity]", s[4]);
                Assert.Contains("[AudioActivity]", s[9]);
                Assert.Contains("TextView #txtTitle \"Product Podcast\"", s[9]);
                Assert.Contains("[VideoActivity]", s[11]);
                // Only the log shows that the series was opened. The line has the form
                // MediaService.Log writes: LOG, the user, the media ID, a colon, then the action.
                Assert.Contains("LOG alice S2: OpenSeries", server.Log);
            }
        }

        [Fact]
        public void SearchListsTheMediaWhoseTitleMatchesAndAResultOpensByItsType()
        {
            using (var server = new ServerRun())
            {
                var s = new DeviceRun(server).Run(
                    "item lstMenu 3", "type txtSearchTitle forklift", "click btnSearch", "item lstResults 0", "back", "press Accept", "back",
                    "type txtSearchTitle nothing like this", "click btnSearch");
                Assert.Contains("[ResultsActivity]", s[3]);
                Assert.Contains("[0] LinearLayout #rowLayout bg=#FFFFFF\n      ImageView #imgItem src=http://127.0.0.1:" + server.Port + "/Images/100/video.png\n      TextView #txtText \"Forklift Safety Video\"", s[3]);
                Assert.Contains("[1] LinearLayout #rowLayout bg=#FFFFFF\n      ImageView #imgItem src=http://127.0.0.1:" + server.Port + "/Images/100/exam.png\n      TextView #txtText \"Forklift Check\"", s[3]);
                Assert.Contains("TextView #txtText \"Forklift Certification\"", s[3]);
                // There is no fourth row, so exactly three media match.
                Assert.DoesNotContain("[3]", s[3]);
                Assert.Contains("[VideoActivity]", s[4]);
                Assert.Contains("[ResultsActivity]", s[9]);
                // A search with no match still opens the results screen, only with no rows.
                Assert.DoesNotContain("#rowLayout", s[9]);
            }
        }

        [Fact]
        public void RequiredViewingListsTheRequiredMediaAndAudioCarriesItsCaptions()
        {
            using (var server = new ServerRun())
            {
                // Required Viewing lists the media flagged as required, in data order; row 1 is an
                // audio item.
                var s = new DeviceRun(server).Run("item lstMenu 0", "item lstResults 1");
                Assert.Contains("[RequiredViewActivity]", s[1]);
                Assert.Contains("[0] LinearLayout #rowLayout bg=#FFFFFF\n      ImageView #imgItem src=http://127.0.0.1:" + server.Port + "/Images/100/doc.png\n      TextView #txtText \"Employee Handbook\"", s[1]);
                Assert.Contains("TextView #txtText \"Welcome Message\"", s[1]);
                Assert.Contains("TextView #txtText \"Forklift Safety Video\"", s[1]);
                Assert.Contains("[AudioActivity]", s[2]);
                // The \\n here matches a backslash followed by n in the printed screen, not a line
                // break.
                Assert.Contains("TextView #txtCaption \"Welcome to the team.\\nPlease listen to the end.\"", s[2]);
            }
        }

        [Fact]
        public void AConnectionLostWhileADocumentIsOpenOrAwaitsAcceptanceIsShown()
        {
            // Each case starts its own server and stops it once the screens before
            // DeviceRun.ServerStops are printed. It then takes a step that reaches the server in
            // the passing runs: either going back from an open document, which logs CloseMedia, or
            // answering the acceptance dialog.
            string lost = "[dialog] \"Lost Connection To Server\" [OK]";
            Assert.Contains(lost, LastScreen("item lstMenu 0", "item lstResults 0", DeviceRun.ServerStops, "back"));
            Assert.Contains(lost, LastScreen("item lstMenu 0", "item lstResults 0", "back", DeviceRun.ServerStops, "press Accept"));
            Assert.Contains(lost, LastScreen("item lstMenu 3", "type txtSearchTitle checklist", "click btnSearch", "item lstResults 0", DeviceRun.ServerStops, "back"));
            Assert.Contains(lost, LastScreen("item lstMenu 1", "item lstCategory 1", DeviceRun.ServerStops, "back"));
        }

        /// <summary>
        /// Runs the commands against a server of its own, disposed right after, and keeps only the
        /// last screen printed.
        /// </summary>
        static string LastScreen(params string[] commands)
        {
            using (var server = new ServerRun())
                return new DeviceRun(server).Run(commands).Last();
        }

        [Fact]
        public void ADocumentOpensInTheViewerAndItsAcceptanceIsLogged()
        {
            using (var server = new ServerRun())
            {
                // D1 is opened twice, once from Safety Training and once from Required Viewing.
                // Both times leaving it asks for acceptance again, even after the first Accept.
                // D2, found by searching "checklist", asks nothing when left.
                var s = new DeviceRun(server).Run(
                    "item lstMenu 1", "item lstCategory 1", "back", "press Accept", "back",
                    "item lstMenu 0", "item lstResults 0", "back", "press Decline", "back",
                    "item lstMenu 3", "type txtSearchTitle checklist", "click btnSearch", "item lstResults 0", "back");
                Assert.Contains("[ViewerActivity]", s[2]);
                // The viewer line gives the document's URL under the Medias folder, then its byte
                // count and content type.
                Assert.Contains("http://127.0.0.1:" + server.Port + "/Medias/100/docs/D1_handbook.pdf: 32 bytes, application/pdf", s[2]);
                Assert.Contains("[dialog] \"I have read and understood this material.\" [Accept] [Decline]", s[3]);
                Assert.DoesNotContain("[dialog]", s[4]);
                Assert.Contains("[dialog] \"I have read and understood this material.\" [Accept] [Decline]", s[8]);
                Assert.Contains("D2_checklist.pdf", s[14]);
                Assert.Contains("[ResultsActivity]", s[15]);
                Assert.DoesNotContain("[dialog]", s[15]);
                // These eight lines must appear in this order with nothing between them, so each
                // open, close and answer reaches the server as it happens.
                Assert.Contains("LOG alice D1: OpenMedia\nLOG alice D1: CloseMedia\nLOG alice D1: Accepted\n"
                    + "LOG alice D1: OpenMedia\nLOG alice D1: CloseMedia\nLOG alice D1: Declined\n"
                    + "LOG alice D2: OpenMedia\nLOG alice D2: CloseMedia\n", server.Log);
            }
        }
    }
}
