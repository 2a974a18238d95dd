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
            File.WriteAllText(app.File("course.licns"), "A,AB,BA,");
            File.WriteAllText(app.File("pass.licns"), "k1,k2,k3,");
            var edit = app.Tap("Edit");
            var courses = edit.FindByName<ListView>("Courses");
            var remove = courses.Parent.LogicalChildren.OfType<Button>().Single();

            AppDriver.Click(remove);
            Assert.Equal("Please select a course to remove!", app.Alerts.Single().Message);
            Assert.Equal("A,AB,BA,", File.ReadAllText(app.File("course.licns")));

            app.Answer = true;
            courses.SelectedItem = "A";
            AppDriver.Click(remove);
            Assert.Equal("AB,BA,", File.ReadAllText(app.File("course.licns")));
            Assert.Equal("k2,k3,", File.ReadAllText(app.File("pass.licns")));
            Assert.Equal(new[] { "AB", "BA" }, courses.ItemsSource);
            Assert.Equal("License removed successfully.", app.Alerts.Last().Message);
        }
    }
}
