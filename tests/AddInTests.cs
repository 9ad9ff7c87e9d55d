/*
 * Drives the add-in through a test Outlook host: the host loads it, tests click its command-bar
 * buttons by caption, and assertions read the folders, the log and the add-in's fields. Private
 * members such as the service timer are reached by reflection, so renaming those members breaks
 * these tests at run time rather than at compile time. Tests that expect a sync to happen set
 * iValid to 2 first. Tests that leave it as loaded expect the 'Software Not Active!' refusal
 * instead.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OFSbasic.Tests
{
    /// <summary>Load, unload, the registration check, the timer, Cancel and Sync Delete.</summary>
    public class AddInTests
    {
        /// <summary>
        /// Reads the private myServiceTimer field of Connect; the cast throws if that field is not
        /// a Windows Forms Timer.
        /// </summary>
        private static Timer fnServiceTimer(Connect oAddIn)
        {
            return (Timer)typeof(Connect).GetField("myServiceTimer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(oAddIn);
        }

        /// <summary>
        /// Calls the timer's protected OnTick, which raises Tick at once, so a test can step the
        /// timer without waiting out its interval.
        /// </summary>
        private static void fnTick(Timer oTimer)
        {
            typeof(Timer).GetMethod("OnTick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(oTimer, new object[] { EventArgs.Empty });
        }

        [Fact]
        public void LoadAddsTheButtonsAndStartsTheTimer()
        {
            using (OutlookHost oHost = new OutlookHost())
            {
                foreach (string sCaption in new[] { "Sync Now", "Sync Delete", "Cancel", "OFS Properties" })
                {
                    Assert.NotNull(oHost.fnButton(sCaption));
                }
                // Loading against this host must leave the add-in in Exchange mode.
                Assert.True(oHost.oAddIn.bUsingExchange);
                Timer oTimer = fnServiceTimer(oHost.oAddIn);
                Assert.True(oTimer.Enabled);
                // 60000 ms makes each tick one minute; the refresh-rate test below counts syncs in
                // these ticks.
                Assert.Equal(60000, oTimer.Interval);
                Assert.Contains("OFS Connection at", oHost.Log);
            }
        }

        [Fact]
        public void UnloadRemovesTheButtonsAndToleratesARepeat()
        {
            // Not in a using block, because the test shuts the add-in down by hand and then
            // disposes the host itself.
            OutlookHost oHost = new OutlookHost();
            Array aCustom = new object[0];
            oHost.oAddIn.OnBeginShutdown(ref aCustom);
            Assert.Null(oHost.fnButton("Sync Now"));
            Assert.Null(oHost.fnButton("OFS Properties"));
            Assert.Equal(1, oHost.Explorer.CommandBars.Count);
            Assert.False(fnServiceTimer(oHost.oAddIn).Enabled);
            // Dispose tears the host down after the shutdown has already run; the log must still
            // show the disconnection line and no 'Error', so this second teardown has to be
            // harmless.
            oHost.Dispose();
            Assert.Contains("OFS Disconnection at", oHost.Log);
            Assert.DoesNotContain("Error", oHost.Log);
        }

        [Fact]
        public void RegistrationWithoutCodesOrWithAWrongCodeIsNotValid()
        {
            // The lambda edits the stored registration before the add-in loads; only iPromptErrors
            // changes, so neither a key code nor an activation code exists.
            using (OutlookHost oHost = new OutlookHost(o => o.iPromptErrors = 1))
            {
                Assert.Equal(0, oHost.oAddIn.iValid);
                Assert.Contains("Hash Missing!", oHost.Log);
            }
            // A key code paired with a mismatched activation code must also leave the registration
            // invalid.
            using (OutlookHost oHost = new OutlookHost(o => { o.sKeyCode = "ABCD1234EFGH5678"; o.sActCode = "WRONGCODE"; }))
            {
                Assert.Equal(0, oHost.oAddIn.iValid);
            }
        }

        [Fact]
        public void WithoutRegistrationSyncAndDeleteDoNothing()
        {
            using (OutlookHost oHost = new OutlookHost())
            {
                oHost.fnShare(0, "Calendar", "Both", oHost.oGlobal["Calendar"], oHost.oLocal["Calendar"]);
                Outlook.AppointmentItem oItem = OutlookHost.fnAppointment(oHost.oGlobal["Calendar"], "Review", 1, "Room 1");
                oHost.fnClick("Sync Now");
                oHost.Explorer.CurrentFolder = oHost.oGlobal["Calendar"];
                oHost.Explorer.AddToSelection(oItem);
                oHost.fnClick("Sync Delete");
                Assert.Empty(OutlookHost.fnItems<object>(oHost.oLocal["Calendar"]));
                Assert.Single(OutlookHost.fnItems<object>(oHost.oGlobal["Calendar"]));
                // Splitting the log on the message and subtracting one counts its occurrences: one
                // for Sync Now and one for Sync Delete, so both buttons refused and neither folder
                // changed.
                Assert.Equal(2, oHost.Log.Split(new[] { "Software Not Active!" }, StringSplitOptions.None).Length - 1);
            }
        }

        [Fact]
        public void TheTimerSyncsOnTheRefreshRateTick()
        {
            // With a refresh rate of 3 the first two ticks must do nothing and the third must run
            // the pass; at the 60000 ms interval that is a sync about every three minutes.
            using (OutlookHost oHost = new OutlookHost(o => o.iRefreshRate = 3))
            {
                oHost.oAddIn.iValid = 2;
                oHost.fnShare(0, "Calendar", "Global To Local Only", oHost.oGlobal["Calendar"], oHost.oLocal["Calendar"]);
                OutlookHost.fnAppointment(oHost.oGlobal["Calendar"], "Review", 1, "Room 1");
                Timer oTimer = fnServiceTimer(oHost.oAddIn);
                fnTick(oTimer);
                fnTick(oTimer);
                Assert.Empty(OutlookHost.fnItems<object>(oHost.oLocal["Calendar"]));
                fnTick(oTimer);
                Assert.Single(OutlookHost.fnItems<object>(oHost.oLocal["Calendar"]));
                // The timer must keep running after the pass it triggered.
                Assert.True(oTimer.Enabled);
            }
        }

        [Fact]
        public void CancelBeforeThePassLeavesTheShareUnsynced()
        {
            using (OutlookHost oHost = new OutlookHost())
            {
                oHost.oAddIn.iValid = 2;
                oHost.fnShare(0, "Calendar", "Global To Local Only", oHost.oGlobal["Calendar"], oHost.oLocal["Calendar"]);
                OutlookHost.fnAppointment(oHost.oGlobal["Calendar"], "Review", 1, "Room 1");
                // Cancel is pressed while no pass is running; it must still hold until the next
                // pass starts and stop that pass.
                oHost.fnClick("Cancel");
                oHost.fnClick("Sync Now");
                Assert.Empty(OutlookHost.fnItems<object>(oHost.oLocal["Calendar"]));
                // The cancel ends with that pass: the next Sync Now runs.
                oHost.fnClick("Sync Now");
                Assert.Single(OutlookHost.fnItems<object>(oHost.oLocal["Calendar"]));
            }
        }

        [Fact]
        public void SyncDeleteRemovesTheSelectedItemAndItsCopy()
        {
            using (OutlookHost oHost = new OutlookHost())
            {
                oHost.oAddIn.iValid = 2;
                oHost.fnShare(0, "Calendar", "Global To Local Only", oHost.oGlobal["Calendar"], oHost.oLocal["Calendar"]);
                Outlook.AppointmentItem oGone = OutlookHost.fnAppointment(oHost.oGlobal["Calendar"], "Review", 1, "Room 1");
                OutlookHost.fnAppointment(oHost.oGlobal["Calendar"], "Lunch", 2, "Canteen");
                // Both items are copied first, so the delete has a local copy to follow.
                oHost.fnClick("Sync Now");
                Assert.Equal(2, OutlookHost.fnItems<object>(oHost.oLocal["Calendar"]).Length);
                oHost.Explorer.CurrentFolder = oHost.oGlobal["Calendar"];
                // Sync Delete acts on the explorer's current folder and its selection, so both are
                // set before the click.
                oHost.Explorer.AddToSelection(oGone);
                oHost.fnClick("Sync Delete");
                // Only the selected item and its copy go; the other pair stays on both sides.
                Assert.Equal("Lunch", Assert.Single(OutlookHost.fnItems<Outlook.AppointmentItem>(oHost.oGlobal["Calendar"])).Subject);
                Assert.Equal("Lunch", Assert.Single(OutlookHost.fnItems<Outlook.AppointmentItem>(oHost.oLocal["Calendar"])).Subject);
            }
        }
    }
}
