/*
 * Tests the Apps tab's resident lookup and progress-note lookup by driving AppOnPhone and checking
 * the text it renders. Each test opens its own phone at a screen given by a path of labels, then
 * taps, types and reads Show or its Plain form. The expected names, counts and note texts come
 * from the seeded residents, staff and notes. A resident's detail is reached both from a lookup
 * row and from a census report row. The last test stops the servers after the tab opens and before
 * the lookup loads.
 */
using System;
using System.IO;
using Xunit;

namespace Quavenor.Tests
{
    public class AppsTests
    {

        [Fact]
        public void ResidentLookupSearchNarrowsTheList()
        {
            var phone = AppOnPhone.Open("Apps", "RESIDENT LOOKUP");
            Assert.Contains("Carter, Dennis", phone.Show());

            // The lowercase "bak" must still find Baker, Alice, so the search ignores case, and it
            // must drop Carter, Dennis.
            phone.Type("Search residents", "bak");

            var screen = phone.Show();
            Assert.Contains("Baker, Alice", screen);
            Assert.DoesNotContain("Carter, Dennis", screen);
        }

        [Fact]
        public void ResidentDetailShowsTheResidentsDemographicsVitalsLabsAndNotes()
        {
            var phone = AppOnPhone.Open("Apps", "RESIDENT LOOKUP");
            phone.Tap("Baker, Alice");
            // Each section header is tapped before the screen is read. The asserts then expect
            // each header followed by its count, for example Current Vitals with 8 and Labs - Last
            // 7D with 3, and the rows beneath it.
            phone.Tap("Current Vitals");
            phone.Tap("Labs - Last 7D");
            phone.Tap("Progress Notes - Last 24H");

            var screen = AppOnPhone.Plain(phone.Show());
            Assert.StartsWith("== Baker, Alice ==", screen);
            Assert.Contains("Dr. Alan Reyes", screen);
            Assert.Contains("Current Vitals\n8", screen);
            Assert.Contains("Temperature\n101.3 F", screen);
            Assert.Contains("Labs - Last 7D\n3", screen);
            Assert.Contains("Potassium\nBasic Metabolic Panel", screen);
            Assert.Contains("6.9 mmol/L", screen);
            Assert.Contains("Progress Notes - Last 24H\n1", screen);
        }

        [Fact]
        public void ResidentDetailCallsThePhysicianAndOpensANote()
        {
            var phone = AppOnPhone.Open("Apps", "RESIDENT LOOKUP");
            phone.Tap("Baker, Alice");
            // Console output is redirected only around the physician tap, so the dialer line lands
            // in dialed. The finally restores the previous writer even if Tap throws, so later
            // tests still write to the real console.
            var output = Console.Out;
            var dialed = new StringWriter();
            Console.SetOut(dialed);
            try
            {
                phone.Tap("Dr. Alan Reyes");
            }
            finally
            {
                Console.SetOut(output);
            }
            phone.Tap("Progress Notes - Last 24H");
            // The note page opened from the 24-hour list is titled first name first, unlike the
            // "Last, First" labels in the lists.
            phone.Tap("Nursing");

            Assert.Contains("[dialer] 555-0101", dialed.ToString());
            var screen = phone.Show();
            Assert.StartsWith("== Alice Baker - Progress Note ==", screen);
            Assert.Contains("Resident had a fall in the bathroom", screen);
        }

        [Fact]
        public void AReportRowOpensItsResident()
        {
            var phone = AppOnPhone.Open("Reports", "Census", "HOSPITAL TRANSFERS");

            // A Hospital Transfers row opens the same resident detail as the lookup. This shows in
            // the "Last, First" title and the Discharge Date field.
            phone.Tap("Turner, Olive");

            var screen = phone.Show();
            Assert.StartsWith("== Turner, Olive ==", screen);
            Assert.Contains("Grace Holt", screen);
            Assert.Contains("Discharge Date", screen);
        }

        [Fact]
        public void ProgressNotesFollowTheWindowTheKeywordsAndTheNoteTypes()
        {
            var phone = AppOnPhone.Open("Apps", "PROGRESS NOTES LOOKUP");
            var day = phone.Show();

            // The first pass widens the window to 3 Days. The second opens the note-type picker,
            // where tapping All and then Therapy must leave Therapy alone selected, as the absence
            // of Nursing rows confirms.
            phone.Tap(AppOnPhone.FilterIcon);
            phone.Tap("3 Days");
            phone.Tap("APPLY");
            var threeDays = phone.Show();

            phone.Tap(AppOnPhone.FilterIcon);
            phone.Tap("\uF417");
            phone.Tap("All");
            phone.Tap("Therapy");
            phone.Tap("\uF12C");
            phone.Tap("APPLY");
            var therapy = phone.Show();

            Assert.Contains("Ellis, James | Dietary", day);
            Assert.DoesNotContain("Therapy", day);
            Assert.Contains("Baker, Alice | Therapy", threeDays);
            Assert.DoesNotContain("Ellis, James | Physician", threeDays);
            Assert.Contains("Baker, Alice | Therapy", therapy);
            Assert.DoesNotContain("Nursing", therapy);
        }

        [Fact]
        public void AKeywordNarrowsTheNotesAndOpensTheNoteWithItInBold()
        {
            var phone = AppOnPhone.Open("Apps", "PROGRESS NOTES LOOKUP");

            // Typing "fall" offers it as a keyword, which must then be tapped. The chosen keyword
            // narrows the list, and it comes back wrapped in asterisks inside the opened note.
            phone.Type("Search keywords", "fall");
            phone.Tap("fall");

            var screen = phone.Show();
            Assert.Contains("Baker, Alice | Nursing | By Jane Cole, RN", screen);
            Assert.DoesNotContain("Carter, Dennis", screen);
            phone.Tap("Baker, Alice");
            Assert.Contains("Resident had a *fall* in the bathroom", phone.Show());
        }

        [Fact]
        public void WithTheBackendDownResidentLookupOffersRetryAndNoFilter()
        {
            var phone = AppOnPhone.Open("Apps");
            // Stopping the servers before the lookup is tapped makes its first load fail. A later
            // tap on the filter icon must leave the Retry screen in place.
            AppOnPhone.StopServers();
            phone.Tap("RESIDENT LOOKUP");

            phone.Tap(AppOnPhone.FilterIcon);

            var screen = phone.Show();
            Assert.StartsWith("== Resident Lookup ==", screen);
            Assert.Contains("Could not load app. Try again later.\n[Retry]", screen);
        }
    }
}
