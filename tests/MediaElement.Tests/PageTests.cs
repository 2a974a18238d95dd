/*
 * Drives the Edit, Help, About and Exit toolbar items through AppDriver, with each test on fresh
 * storage. Edit is checked against the two licence files, which hold comma-terminated lists in
 * which a course and its key share the same position.
 */
using System;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace MediaElement.Tests
{
    public class PageTests
    {
        [Fact]
        public void EditRemovesOnlyTheSelectedCourseAndItsKey()
        {
            using var app = new AppDriver();
            // "A" is also part of "AB" and "BA", so only a removal by position leaves those two
            // whole; k1 is A's key.
            File.WriteAllText(app.File("course.licns"), "A,AB,BA,");
            File.WriteAllText(app.File("pass.licns"), "k1,k2,k3,");
            var edit = app.Tap("Edit");
            var courses = edit.FindByName<ListView>("Courses");
            var remove = courses.Parent.LogicalChildren.OfType<Button>().Single();

            // With nothing selected, there is only an alert and the file stays as it was.
            AppDriver.Click(remove);
            Assert.Equal("Please select a course to remove!", app.Alerts.Single().Message);
            Assert.Equal("A,AB,BA,", File.ReadAllText(app.File("course.licns")));

            // Every later alert is answered with its accept button.
            app.Answer = true;
            courses.SelectedItem = "A";
            AppDriver.Click(remove);
            Assert.Equal("AB,BA,", File.ReadAllText(app.File("course.licns")));
            Assert.Equal("k2,k3,", File.ReadAllText(app.File("pass.licns")));
            Assert.Equal(new[] { "AB", "BA" }, courses.ItemsSource);
            Assert.Equal("License removed successfully.", app.Alerts.Last().Message);
        }

        [Fact]
        public void HelpShowsTheHelpPage()
        {
            using var app = new AppDriver();
            var help = app.Tap("Help");
            Assert.IsType<SytaRo_Media_Player.Help>(help);
            Assert.Equal("Help", help.Title);
            Assert.Contains(((IElementController)help).Descendants().OfType<Label>(), label => label.Text.Contains(".ded"));
        }

        [Fact]
        public void AboutOpensItsThreeAddresses()
        {
            using var app = new AppDriver();
            var about = app.Tap("About");
            var browser = new StringWriter();
            // Captures the console, where the browser stub writes each address it opens.
            Console.SetOut(browser);
            foreach (var button in ((IElementController)about).Descendants().OfType<ImageButton>())
                AppDriver.Click(button);
            Assert.Equal("Browser: http://playersite.example/\nBrowser: http://t.me/examplechannel\n" +
                         "Browser: http://www.youtube.com/examplechannel\n", browser.ToString());
        }

        [Fact]
        public void ExitAsksAndNoStaysOnTheMainPage()
        {
            using var app = new AppDriver();
            // Answer is still false, so the exit question is declined.
            app.Tap("Exit");
            var alert = app.Alerts.Single();
            Assert.Equal(("Are you sure!", "Do you want to exit?", "Yes", "No"), (alert.Title, alert.Message, alert.Accept, alert.Cancel));
            Assert.Same(app.Navigation.RootPage, app.Navigation.CurrentPage);
        }
    }
}
