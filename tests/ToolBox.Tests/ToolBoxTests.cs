/*
 * End-to-end tests drive the editor with text commands such as menu, click N, type N text, key,
 * add, set, select, close and play. They assert on three things: the rendered window text, the
 * server's records (requests, dbChecks, counter) and files written to the project. Click and field
 * numbers follow the numbered rows of the latest window draw. Each test builds its own Session,
 * with server state set up through Grant or by editing serverFiles. Tests that change the server
 * while the editor is running use Start, WaitFor and Quit instead of Run. Some tests call Run
 * twice on one Session to check what persists.
 */
using System.IO;
using Xunit;

namespace Belrerel {

    public class ToolBoxTests {

        [Fact]
        public void OpensWithItsTabsAndStaysOpenWhenCurrent() {
            Session session = new Session();
            // Click 2 selects the Store tab and click 3 the Info tab; each redraw keeps tabs at
            // rows 1 to 3 and puts that tab's label at row 4.
            string output = session.Run("menu Belrerel/SolleVio", "click 2", "click 3");
            Assert.Contains("== Belrerel's ToolBox (600x600) ==\n[1] Tab: Community (selected)\n[2] Tab: Store\n[3] Tab: Info\n[4] Label: Community\n", output);
            Assert.Contains("[2] Tab: Store (selected)\n[3] Tab: Info\n[4] Label: Store\n", output);
            Assert.Contains("[3] Tab: Info (selected)\n[4] Label: Info\n", output);
            // With only the shipped server files, opening must not close the window, start the
            // updater or write CommunitySuperUnits.dll.
            Assert.DoesNotContain("Closed", output);
            Assert.DoesNotContain("ToolBoxUpdater", output);
            Assert.Null(session.Asset("Assets/Belrerel/Editor/CommunitySuperUnits.dll"));
        }

        [Fact]
        public void InfoButtonsOpenTheirAddresses() {
            // Click 3 first switches to Info, so clicks 5 to 8 land on its four address buttons.
            string output = new Session().Run("menu Belrerel/SolleVio", "click 3", "click 5", "click 6", "click 7", "click 8");
            Assert.Contains("OpenURL: mailto:contact@mail.example\n", output);
            Assert.Contains("OpenURL: http://discordapp.com/invite/EXAMPLE\n", output);
            Assert.Contains("OpenURL: http://Twitch.tv/examplechannel\n", output);
            Assert.Contains("OpenURL: http://Youtube.com/examplechannel\n", output);
        }

        [Fact]
        public void DonateImageOpensTheWebView() {
            string output = new Session().Run("menu Belrerel/SolleVio", "click 11");
            Assert.Contains("WebView: WebView https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=YOUR_DONATE_BUTTON_ID&source=url\n", output);
        }

        [Fact]
        public void PaypalEmailIsSavedWhenTheWindowClosesAndShownWhenItOpens() {
            Session session = new Session();
            // Type 5 fills the Paypal Email field on the Store tab; the value reaches
            // SolleVio.asset when the window is closed.
            string output = session.Run("menu Belrerel/SolleVio", "click 2", "type 5 buyer@mail.example", "close");
            Assert.Contains("buyer@mail.example", session.Asset("Assets/Belrerel/Editor/SolleVio.asset"));
            // Closing with nothing imported must not build unit options, unlike the import test
            // below.
            Assert.DoesNotContain("Unit options built", output);
            // A second Run reuses the same project, so the reopened Store tab shows the saved
            // email.
            Assert.Contains("[5] Field: Paypal Email = buyer@mail.example\n", session.Run("menu Belrerel/SolleVio", "click 2"));
        }

        [Fact]
        public void OpeningCountsAndUpdateChecksTheDatabaseWithTheEmail() {
            Session session = new Session();
            // Uses Start rather than Run because the database check happens while the editor is
            // running; waiting on dbChecks keeps quit from cutting it off.
            session.Start("menu Belrerel/SolleVio", "click 2", "type 5 buyer@mail.example");
            session.WaitFor(() => session.server.dbChecks.Contains("buyer@mail.example"));
            session.Quit();
            // One menu opening gives a counter of exactly 1.
            Assert.Equal(1, session.server.counter);
            Assert.Contains("buyer@mail.example", session.server.dbChecks);
        }
    }

    public class StoreTests {

        [Fact]
        public void StoreAsksForTheEmailsItemsAndOffersToBuy() {
            Session session = new Session();
            Assert.Contains("[12] Button: $29.99 - Buy Belrerel Json\n", session.Run("menu Belrerel/SolleVio", "click 2"));
            // Before any email is typed, the store sends no CheckDBItems request.
            Assert.DoesNotContain(session.server.requests, request => request.Contains("CheckDBItems"));
            // Grants an item other than cj1, so the Json button still reads Buy; the count 5 shows
            // as Cloud Space Available.
            session.server.Grant("buyer@mail.example", "other", 5);
            // Clicks 12, 13, 10 and 11 map, in that order, to the four OpenURL assertions below.
            string output = session.Run("menu Belrerel/SolleVio", "click 2", "type 5 buyer@mail.example", "click 12", "click 13", "click 10", "click 11");
            Assert.Contains("[7] Label: Cloud Space Available: 5\n", output);
            Assert.Contains("OpenURL: https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=YOUR_JSON_BUTTON_ID\n", output);
            Assert.Contains("OpenURL: https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=YOUR_CLOUD_BUTTON_ID\n", output);
            Assert.Contains("OpenURL: https://youtu.be/EXAMPLE_VIDEO\n", output);
            Assert.Contains("OpenURL: http://www.downloads.example/Unity/BelrerelJsonManual.pdf\n", output);
        }

        [Fact]
        public void ReturnAsksTheServerAgain() {
            Session session = new Session();
            session.Start("menu Belrerel/SolleVio", "click 2", "type 5 buyer@mail.example");
            // Waits until the email is drawn and the window's last line is the invoice link, so
            // the Store tab is fully drawn before the grant changes the server.
            session.WaitFor(() => session.Output.Contains("= buyer@mail.example") && session.Output.EndsWith("Link Asset Store Invoice\n"));
            session.server.Grant("buyer@mail.example", "cj1", 4);
            string output = session.Quit("key Return");
            // Searching from the typed email onward shows that the draw before Return still
            // offered Buy, because the grant came later.
            Assert.Contains("[12] Button: $29.99 - Buy Belrerel Json\n", output.Substring(output.IndexOf("= buyer@mail.example")));
            // The last "==" begins the final window header, which is the redraw after Return; it
            // shows the new grant of 4 and an Import button.
            string redrawn = output.Substring(output.LastIndexOf("=="));
            Assert.Contains("[7] Label: Cloud Space Available: 4\n", redrawn);
            Assert.Contains("[12] Button: Import\n", redrawn);
        }

        [Fact]
        public void ImportInstallsBelrerelJsonAndClosingBuildsUnitOptions() {
            Session session = new Session();
            // Granting cj1 with 3 turns row 12 into Import; importing lowers Cloud Space Available
            // from 3 to 2.
            session.server.Grant("buyer@mail.example", "cj1", 3);
            string output = session.Run("menu Belrerel/SolleVio", "click 2", "type 5 buyer@mail.example", "click 12", "close");
            Assert.Contains("Notification: Installing BelrerelJson\n", output);
            Assert.Contains("[7] Label: Cloud Space Available: 2\n", output);
            // The installed BelrerelJson.dll must match the server's 1.0.3.dll text exactly.
            Assert.Equal(File.ReadAllText(session.serverFiles + "/Unity/CJUpdate/1.0.3.dll"), session.Asset("Assets/Belrerel/CustomUnits/BelrerelJson.dll"));
            Assert.NotNull(session.Asset("Assets/Belrerel/Editor/BelrerelJsonDescriptor.dll"));
            // After an import, closing builds unit options and then leaves no window open.
            Assert.EndsWith("Closed SolleVio\nUnit options built\n(no window open)\n", output);
        }

        [Fact]
        public void OpeningLoadsTheInstalledBelrerelJson() {
            Session session = new Session();
            // Copying the dll into CustomUnits sets up an earlier install without going through
            // the store.
            Directory.CreateDirectory(session.project + "/Assets/Belrerel/CustomUnits");
            File.Copy(session.serverFiles + "/Unity/CJUpdate/1.0.3.dll", session.project + "/Assets/Belrerel/CustomUnits/BelrerelJson.dll");
            Assert.Contains("Opened SolleVio\nBelrerelJson loaded\n", session.Run("menu Belrerel/SolleVio"));
        }

        [Fact]
        public void AFailedImportDownloadInstallsNothing() {
            Session session = new Session();
            // With the served dll deleted the download fails, and no BelrerelJson.dll may be left
            // in the project.
            File.Delete(session.serverFiles + "/Unity/CJUpdate/1.0.3.dll");
            session.server.Grant("buyer@mail.example", "cj1", 3);
            session.Run("menu Belrerel/SolleVio", "click 2", "type 5 buyer@mail.example", "click 12");
            Assert.Null(session.Asset("Assets/Belrerel/CustomUnits/BelrerelJson.dll"));
        }
    }

    public class UpdateTests {

        [Fact]
        public void ANewerToolBoxIsInstalledByToolBoxUpdater() {
            Session session = new Session();
            // A 1.0.2 file under ToolboxUpdate must make opening hand over to ToolBoxUpdater.
            File.WriteAllText(session.serverFiles + "/Unity/ToolboxUpdate/1.0.2.dll", "toolbox 1.0.2");
            string output = session.Run("menu Belrerel/SolleVio");
            // A lower bound of 0 requires the updater line to exist, and the upper bound places it
            // before "Closed SolleVio"; if that close line is missing, the range becomes 0 to -1
            // and fails.
            Assert.InRange(output.IndexOf("Opened ToolBoxUpdater"), 0, output.IndexOf("Closed SolleVio"));
            Assert.Contains("Closed ToolBoxUpdater\n", output);
            Assert.Equal("toolbox 1.0.2", session.Asset("Assets/Belrerel/Editor/ToolBox.dll"));
        }

        [Fact]
        public void ANewerCommunitySuperUnitsIsInstalled() {
            Session session = new Session();
            File.WriteAllText(session.serverFiles + "/Unity/CSUUpdate/1.0.1.dll", "csu 1.0.1");
            Assert.Contains("Notification: Updating Community Super Units...\n", session.Run("menu Belrerel/SolleVio"));
            Assert.Equal("csu 1.0.1", session.Asset("Assets/Belrerel/Editor/CommunitySuperUnits.dll"));
        }

        [Fact]
        public void FailedVersionRequestsKeepTheToolBoxOpenAndCommunitySuperUnitsInstalled() {
            Session session = new Session();
            // Removing both update folders makes every version request fail; the window stays open
            // and the existing csu 1.0.0 file is left unchanged.
            Directory.Delete(session.serverFiles + "/Unity/ToolboxUpdate", true);
            Directory.Delete(session.serverFiles + "/Unity/CSUUpdate", true);
            File.WriteAllText(Directory.CreateDirectory(session.project + "/Assets/Belrerel/Editor").FullName + "/CommunitySuperUnits.dll", "csu 1.0.0");
            Assert.DoesNotContain("Closed", session.Run("menu Belrerel/SolleVio"));
            Assert.Equal("csu 1.0.0", session.Asset("Assets/Belrerel/Editor/CommunitySuperUnits.dll"));
        }

        [Fact]
        public void AFailedToolBoxDownloadWritesNothing() {
            Session session = new Session();
            // A symbolic link with a missing target keeps the file name present, but reading it
            // fails; the updater still closes and writes no ToolBox.dll.
            File.CreateSymbolicLink(session.serverFiles + "/Unity/ToolboxUpdate/1.0.2.dll", "missing");
            Assert.Contains("Closed ToolBoxUpdater\n", session.Run("menu Belrerel/SolleVio"));
            Assert.Null(session.Asset("Assets/Belrerel/Editor/ToolBox.dll"));
        }
    }

    public class CommunitySuperUnitsTests {

        [Fact]
        public void BoltSuperUnitsOpensTheCommunityWindowWithTheServersUnits() {
            Session session = new Session();
            // Jump.asset is listed when the window opens and is deleted before Download is
            // clicked, so the download has nothing to fetch and must not report Downloaded.
            string jump = Directory.CreateDirectory(session.serverFiles + "/Unity/CSU").FullName + "/Jump.asset";
            File.WriteAllText(jump, "");
            session.Start("menu Belrerel/SolleVio", "click 5");
            session.WaitFor(() => session.Output.Contains("[3] Button: Download\n"));
            File.Delete(jump);
            string output = session.Quit("click 3");
            Assert.Contains("== CommunitySuperUnits (500x750) ==\n[1] Label: Community Super Units\n[2] Label: Jump\n[3] Button: Download\n", output);
            Assert.DoesNotContain("Downloaded", output);
        }

        [Fact]
        public void UploadsTheSelectedMacroAndDownloadsAListedUnit() {
            Session session = new Session();
            // The first click 2 runs with nothing selected and only shows a notice. After the
            // Enemy macro is added and selected, the second click 2 uploads it, and click 3
            // downloads the listed unit.
            string output = session.Run("menu Belrerel/SolleVio", "click 5", "click 2", "add Cube Enemy", "select Assets/Macros/Enemy.asset", "click 2", "click 3");
            Assert.Contains("Notification: Select a Super Unit Macro to Upload\n", output);
            // Exactly one upload POST is expected, from the second click 2 only.
            Assert.Single(session.server.requests, "POST /Unity/CSU/upload.php");
            Assert.Contains("[2] Label: Enemy\n[3] Button: Download\n", output);
            string macro = session.Asset("Assets/Macros/Enemy.asset");
            // The same macro text must appear in the project, on the server and in the SuperUnits
            // folder.
            Assert.Equal(macro, File.ReadAllText(session.serverFiles + "/Unity/CSU/Enemy.asset"));
            Assert.Equal(macro, session.Asset("Assets/Belrerel/SuperUnits/Enemy.asset"));
        }
    }

    public class SceneTests {

        /// <summary>
        /// This is the printed state of an object holding the Enemy macro, up to its variable
        /// declarations; tests append the declarations and closing brace.
        /// </summary>
        const string Enemy = "Transform{} FlowMachine{\"nest\":{\"macro\":{\"name\":\"Enemy\"}}} Variables{\"declarations\":";

        [Fact]
        public void XferCopiesTheSelectedVariablesToObjectsOfTheSameMacro() {
            // Click 7 runs Xfer on the selected A, and Yes confirms. Then B (same macro) gets hp
            // 5, C (macro Other) keeps hp 1, and D (no macro) stays empty.
            string output = new Session().Run("add A Enemy", "add B Enemy", "add D", "add C Other", "set A hp 5", "set C hp 1", "select A",
                "menu Belrerel/SolleVio", "click 7", "Yes", "select B", "select C", "select D");
            Assert.Contains("Notification: Variables Copied", output);
            Assert.Contains("Selected B " + Enemy + "{\"hp\":\"5\"}}", output);
            Assert.Contains("Variables{\"declarations\":{\"hp\":\"1\"}}", output.Substring(output.IndexOf("Selected C")));
            Assert.Contains("Selected D Transform{} FlowMachine{\"nest\":{}} Variables{\"declarations\":{}}", output);
        }

        [Fact]
        public void XferCopiesNothingWithoutASelectionOrAYes() {
            // The first Xfer has no selection and only shows a notice. The second has A selected
            // but is answered No, so B's declarations stay empty.
            string output = new Session().Run("add A Enemy", "add B Enemy", "set A hp 5", "menu Belrerel/SolleVio", "click 7", "Yes", "select A", "click 7", "No", "select B");
            Assert.Contains("Notification: Object Doesn't have Flow Machine", output);
            Assert.DoesNotContain("Variables Copied", output);
            Assert.Contains("Selected B " + Enemy + "{}}", output);
        }

        [Fact]
        public void AutoSaveSavesTheOpenSceneOnPlayOnlyWhenOn() {
            Session session = new Session();
            // Splitting on the close line separates the first opening from the second. The play
            // before click 9 saves nothing, and click 9 shows the toggle on. After reopening, the
            // toggle is still on and play saves the scene.
            string[] openings = session.Run("add A Enemy", "menu Belrerel/SolleVio", "play", "click 9", "close", "menu Belrerel/SolleVio", "play").Split("Closed SolleVio");
            Assert.Contains("Toggle: Auto Save [on]", openings[0]);
            Assert.DoesNotContain("Saved", openings[0]);
            Assert.Contains("[9] Toggle: Auto Save [on]\n[10] Label: AutoSaves Open Scenes on Play\n[11] Button: image\nSaved Assets/Scenes/SampleScene.unity\n", openings[1]);
            // The saved scene file begins with object A's printed state.
            Assert.StartsWith("A " + Enemy, session.Asset("Assets/Scenes/SampleScene.unity"));
        }
    }
}
