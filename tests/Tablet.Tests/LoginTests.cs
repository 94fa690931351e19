/*
 * Checks how the tablet app gets its settings and logs in: by registering through the Settings
 * screen against the controller, by starting from a saved settings file, and in both ways of being
 * refused. A DeviceRun built without a server has no settings file, so the app opens on Settings.
 * One built with a server starts from a saved file for the given user.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Tablet.Tests
{
    public class LoginTests
    {
        /// <summary>
        /// The four menu rows in the order the app must show them. MenuOf fills {0} with the URL of
        /// the run server's image folder.
        /// </summary>
        const string Menu = "[0] LinearLayout #rowLayout bg=#FFFFFF\n      ImageView #imgMenuItem src={0}required.png\n      TextView #txtText \"Required Viewing\" color=#333333 size=31.1\n"
            + "    [1] LinearLayout #rowLayout bg=#FFFFFF\n      ImageView #imgMenuItem src={0}safety.png\n      TextView #txtText \"Safety Training\" color=#333333 size=31.1\n"
            + "    [2] LinearLayout #rowLayout bg=#FFFFFF\n      ImageView #imgMenuItem src={0}product.png\n      TextView #txtText \"Product Knowledge\" color=#333333 size=31.1\n"
            + "    [3] LinearLayout #rowLayout bg=#FFFFFF\n      ImageView #imgMenuItem src={0}search.png\n      TextView #txtText \"Search\" color=#333333 size=31.1";

        static string MenuOf(ServerRun server)
        {
            return string.Format(Menu, "http://127.0.0.1:" + server.Port + "/Images/100/");
        }

        [Fact]
        public void RegisteringSavesTheSettingsAndShowsTheSkinnedMenu()
        {
            using (var server = new ServerRun())
            {
                // There is no settings file, so this run begins at the Settings screen; only the
                // controller address is given.
                var device = new DeviceRun { ControllerUrl = server.ControllerUrl };
                string menu = device.Run("type txtEmail tablet@example.com", "type txtKey 4321", "click btnSave").Last();
                Assert.Contains("[MainActivity]", menu);
                Assert.Contains("LinearLayout #parentLayout bg=#F4F6F8", menu);
                Assert.Contains("ImageView #imgLogo src=http://127.0.0.1:" + server.Port + "/Images/100/logo.png", menu);
                Assert.Contains("TextView #txtHeaderText \"Training Center\" color=#FFFFFF", menu);
                Assert.Contains("View #hrBar bg=#C8102E", menu);
                Assert.Contains(MenuOf(server), menu);
                Assert.Equal(new[] { "127.0.0.1", server.Port.ToString(), "alice", "secret", "aPhone" }, File.ReadAllLines(Path.Combine(device.Home, "MediaAPI.dat")));
            }
        }

        [Fact]
        public void AnUnknownEmailOrKeyIsRefusedAndNothingIsSaved()
        {
            using (var server = new ServerRun())
            {
                var device = new DeviceRun { ControllerUrl = server.ControllerUrl };
                // Key 1111 matches no device, so the controller returns empty fields. The app
                // stays on Settings and writes no file.
                string screen = device.Run("type txtEmail tablet@example.com", "type txtKey 1111", "click btnSave").Last();
                Assert.Contains("[SettingsActivity]", screen);
                Assert.Contains("[dialog] title=\"Invalid Information\" \"Please Check Your Entry\"", screen);
                Assert.False(File.Exists(Path.Combine(device.Home, "MediaAPI.dat")));
            }
        }

        [Fact]
        public void SavedSettingsLogInAndShowTheMenuInTheCodesOrder()
        {
            using (var server = new ServerRun())
            {
                // quit is the only command, and s[0], the screen at start, is already the menu.
                string menu = new DeviceRun(server).Run("quit")[0];
                Assert.Contains("[MainActivity]", menu);
                Assert.Contains(MenuOf(server), menu);
                Assert.DoesNotContain("[dialog]", menu);
            }
        }

        [Fact]
        public void AUserWhomTheServerRefusesGetsInvalidLoginAtStartAndAfterRegistering()
        {
            using (var server = new ServerRun())
            {
                // carol with password expired matches no user, so Authenticate returns her with an
                // empty account ID. The app answers with the Invalid Login dialog instead of menu
                // rows.
                string screen = new DeviceRun(server, "carol", "expired").Run("quit")[0];
                Assert.Contains("[dialog] title=\"Invalid Login\" \"Please Check the Settings\"", screen);
                Assert.DoesNotContain("#rowLayout", screen);
                var device = new DeviceRun { ControllerUrl = server.ControllerUrl };
                // The controller registers this device, but the user it maps to is not accepted at
                // login. The main screen therefore opens with no rows and shows the same dialog.
                screen = device.Run("type txtEmail retired@example.com", "type txtKey 9999", "click btnSave").Last();
                Assert.Contains("[MainActivity]", screen);
                Assert.Contains("[dialog] title=\"Invalid Login\" \"Please Check the Settings\"", screen);
                Assert.DoesNotContain("#rowLayout", screen);
            }
        }
    }
}
