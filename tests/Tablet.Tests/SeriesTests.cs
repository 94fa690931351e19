/*
 * End-to-end tests that drive the tablet app through a DeviceRun against a live ServerRun and then
 * check both the captured screens and the server's printed log. Each test passes its commands in
 * order and reads the returned list as s[0] for the first screen and s[i] for the screen after the
 * i-th command. The log checks compare whole runs of lines, so they also fix the order in which
 * the server records events.
 */
using Xunit;

namespace Tablet.Tests
{
    public class SeriesTests
    {
        [Fact]
        public void ASeriesIsWorkedThroughItemByItemToItsCompletedMessage()
        {
            using (var server = new ServerRun())
            {
                // Command 3 opens the video and "complete" finishes it. "press Accept" leads to
                // the exam, one correct answer and Done give the success dialog, and the two OK
                // presses step back through SeriesActivity to CategoryActivity.
                var s = new DeviceRun(server).Run("item lstMenu 1", "item lstCategory 0", "item lstCategory 1",
                    "complete", "press Accept", "check rdoAnswers 0", "click btnDone", "press OK", "press OK");
                Assert.Contains("[VideoActivity]", s[3]);
                Assert.Contains("V1_forklift.mp4 playing", s[3]);
                Assert.Contains("[ExamQuestionsActivity]", s[5]);
                Assert.Contains("TextView #txtExamName \"Forklift Check\"", s[5]);
                Assert.Contains("[dialog] \"All answers are correct. You may continue.\" [OK]", s[7]);
                Assert.Contains("[SeriesActivity]", s[8]);
                Assert.Contains("[dialog] \"You have completed Forklift Certification.\" [OK]", s[8]);
                Assert.Contains("[CategoryActivity]", s[9]);
                // The series index moves to 1 only after the video is accepted, so Accepted must
                // come before the index line.
                Assert.Contains("LOG alice S1: OpenSeries\nLOG alice V1: OpenMedia\nLOG alice V1: CloseMedia\nLOG alice V1: Accepted\nLOG alice S1: series index 1\n", server.Log);
                Assert.Contains("LOG alice E2: exam completed\nLOG alice S1: series index 2\nLOG alice S1: series completed\nLOG alice S1: CloseSeries\n", server.Log);
            }
        }

        [Fact]
        public void ItemsPastTheFurthestReachedAreLockedUnlessTheSeriesCanContinuePast()
        {
            using (var server = new ServerRun())
            {
                // Declining the video leaves the furthest item reached at 0. Tapping row 1 at s[6]
                // therefore stays on SeriesActivity. Menu 2, category 4 then opens a series whose
                // row 1 can be opened directly.
                var s = new DeviceRun(server).Run("item lstMenu 1", "item lstCategory 0", "item lstCategory 1", "back", "press Decline",
                    "item lstSeries 1", "back", "back", "back", "item lstMenu 2", "item lstCategory 4", "back", "item lstSeries 1");
                Assert.Contains("[SeriesActivity]", s[5]);
                // A locked row shows the grey background and marks both the image and the text
                // disabled.
                Assert.Contains("[1] LinearLayout #rowLayout bg=#888888\n      ImageView #imgItem src=http://127.0.0.1:" + server.Port + "/Images/100/exam.png disabled\n      TextView #txtText \"Forklift Check\" color=#333333 size=31.1 disabled", s[5]);
                Assert.Contains("[SeriesActivity]", s[6]);
                Assert.Contains("[AudioActivity]", s[11]);
                Assert.Contains("[1] LinearLayout #rowLayout bg=#FFFFFF\n      ImageView #imgItem src=http://127.0.0.1:" + server.Port + "/Images/100/video.png\n      TextView #txtText \"Launch Video\" color=#333333 size=31.1", s[12]);
                Assert.Contains("[VideoActivity]", s[13]);
                // Proves the locked exam row never opened the exam on the server.
                Assert.DoesNotContain("E2: OpenExam", server.Log);
            }
        }
    }
}
