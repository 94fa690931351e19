/*
 * Plays audio and video items through the tablet app and checks the player's buttons, its [media]
 * state line, the acceptance dialog and the server's log. Audio is reached as Welcome Message (row
 * 1 of Required Viewing) or from Product Knowledge rows. Video is reached from rows 2 and 3 of
 * Product Knowledge or row 2 of Required Viewing. The commands call, power and complete stand for
 * a phone state change, the screen switching and the end of playback.
 */
using Xunit;

namespace Tablet.Tests
{
    public class PlaybackTests
    {
        [Fact]
        public void AudioPlaysWithItsSkinnedButtonsAndIsAcceptedOnTheWayBack()
        {
            using (var server = new ServerRun())
            {
                // Play is disabled while playing and Pause while paused. After Stop, both Pause
                // and Stop are disabled, and Play starts playback again (s[6]).
                var s = new DeviceRun(server).Run("item lstMenu 0", "item lstResults 1", "click btnPause", "click btnPlay", "click btnStop", "click btnPlay", "back", "press Accept");
                string images = "http://127.0.0.1:" + server.Port + "/Images/100/";
                Assert.Contains("TextView #txtTitle \"Welcome Message\"", s[2]);
                Assert.Contains("ImageButton #btnPlay src=" + images + "play.png disabled\n  ImageButton #btnPause src=" + images + "pause.png\n  ImageButton #btnStop src=" + images + "stop.png\n", s[2]);
                Assert.Contains("[media] playing at", s[2]);
                // Playback has already started by the first player screen, so no Loading text
                // remains.
                Assert.DoesNotContain("Loading...", s[2]);
                Assert.Contains("#btnPlay src=" + images + "play.png\n  ImageButton #btnPause src=" + images + "pause.png disabled\n", s[3]);
                Assert.Contains("[media] not playing at", s[3]);
                Assert.Contains("[media] playing at", s[4]);
                Assert.Contains("#btnPause src=" + images + "pause.png disabled\n  ImageButton #btnStop src=" + images + "stop.png disabled\n", s[5]);
                Assert.Contains("[media] playing at", s[6]);
                Assert.Contains("[dialog] \"I have read and understood this material.\" [Accept] [Decline]", s[7]);
                Assert.Contains("[RequiredViewActivity]", s[8]);
                // Acceptance is asked only on leaving, after CloseMedia has been logged.
                Assert.Contains("LOG alice A1: OpenMedia\nLOG alice A1: CloseMedia\nLOG alice A1: Accepted\n", server.Log);
            }
        }

        [Fact]
        public void APhoneCallPausesPlayingAudioAndResumesItAfterwards()
        {
            using (var server = new ServerRun())
            {
                // Ringing and off-hook both pause playback, and each return to idle resumes it, so
                // the state alternates from s[2] to s[6].
                var s = new DeviceRun(server).Run("item lstMenu 2", "item lstCategory 1", "call ringing", "call idle", "call offhook", "call idle");
                Assert.Contains("[media] playing at", s[2]);
                Assert.Contains("[media] not playing at", s[3]);
                Assert.Contains("[media] playing at", s[4]);
                Assert.Contains("[media] not playing at", s[5]);
                Assert.Contains("[media] playing at", s[6]);
            }
        }

        [Fact]
        public void AudioWhoseFileCannotBeHadShowsTheErrorAndGoesBack()
        {
            using (var server = new ServerRun())
            {
                // Row 5 of Product Knowledge is an audio whose file cannot be fetched. The first
                // back leaves the player up, since btnPlay is still clicked by the fourth command.
                // Play fails again the same way, and OK on that dialog returns to the category
                // (s[5]).
                var s = new DeviceRun(server).Run("item lstMenu 2", "item lstCategory 5", "back", "click btnPlay", "press OK");
                Assert.Contains("TextView #txtTitle \"Missing Audio\"", s[2]);
                Assert.Contains("[dialog] \"Lost Connection To Server\" [OK]", s[2]);
                // With nothing loaded, Pause and Stop stay disabled.
                Assert.Contains("pause.png disabled\n  ImageButton #btnStop src=http://127.0.0.1:" + server.Port + "/Images/100/stop.png disabled\n", s[2]);
                Assert.DoesNotContain("Loading...", s[2]);
                Assert.Contains("[dialog] \"Lost Connection To Server\" [OK]", s[4]);
                Assert.Contains("pause.png disabled\n  ImageButton #btnStop src=http://127.0.0.1:" + server.Port + "/Images/100/stop.png disabled\n", s[4]);
                Assert.Contains("[CategoryActivity]", s[5]);
            }
        }

        [Fact]
        public void VideoPlaysToItsEndAndGoesBack()
        {
            using (var server = new ServerRun())
            {
                // V2 plays with no dialog, and the screen switching off and on reaches the app as
                // broadcasts to ScreenReceiver. When V2 ends, the app returns to the category
                // without asking for acceptance. V3 cannot be played, yet after OK it still asks
                // for acceptance, and both its open and its close are logged.
                var s = new DeviceRun(server).Run("item lstMenu 2", "item lstCategory 2", "power off", "power on", "complete", "item lstCategory 3", "press OK", "press Accept");
                Assert.Contains("[VideoActivity]", s[2]);
                Assert.Contains("VideoView #videoView1 uri=http://127.0.0.1:" + server.Port + "/Medias/100/video/V2_launch.mp4 playing", s[2]);
                Assert.DoesNotContain("[dialog]", s[2]);
                Assert.Contains("broadcast android.intent.action.SCREEN_OFF to ScreenReceiver", s[3]);
                Assert.Contains("broadcast android.intent.action.SCREEN_ON to ScreenReceiver", s[4]);
                Assert.Contains("[CategoryActivity]", s[5]);
                Assert.Contains("[dialog] \"Can't play this video.\" [OK]", s[6]);
                Assert.Contains("[dialog] \"I have read and understood this material.\" [Accept] [Decline]", s[7]);
                Assert.Contains("[CategoryActivity]", s[8]);
                Assert.Contains("LOG alice V2: OpenMedia\nLOG alice V2: CloseMedia\nLOG alice V3: OpenMedia\nLOG alice V3: CloseMedia\nLOG alice V3: Accepted\n", server.Log);
            }
        }

        [Fact]
        public void AVideoThatNeedsAcceptanceAsksAtItsEndAndLogsADecline()
        {
            using (var server = new ServerRun())
            {
                // When V1 ends, playback stops and acceptance is asked on the same screen. Decline
                // returns to the list and is logged.
                var s = new DeviceRun(server).Run("item lstMenu 0", "item lstResults 2", "complete", "press Decline");
                Assert.Contains("[media] not playing at", s[3]);
                Assert.Contains("[dialog] \"I have read and understood this material.\" [Accept] [Decline]", s[3]);
                Assert.Contains("[RequiredViewActivity]", s[4]);
                Assert.Contains("LOG alice V1: OpenMedia\nLOG alice V1: CloseMedia\nLOG alice V1: Declined\n", server.Log);
            }
        }
    }
}
