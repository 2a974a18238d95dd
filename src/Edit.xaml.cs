/*
 * Lists the comma-separated entries of the file named by Add.Course() and lets the user delete the
 * selected one. Remove asks for confirmation, then drops the entry at the same index from both the
 * Add.Course() and Add.Pass() files, so the two files are treated as parallel lists. It rewrites
 * both files and reloads the list. Any exception, including the empty-selection check, ends in an
 * error alert instead of leaving the page.
 */
using System;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MediaElement
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Edit : ContentPage
	{
        private ListView ListView;
        public Edit()
		{
			InitializeComponent();
            // FindByName can only find the XAML element named Courses after InitializeComponent
            // has built the page.
            ListView = this.FindByName<ListView>("Courses");
            SetListView();
        }
        void SetListView()
        {
            if (File.Exists(Add.Course()))
            {
                // Empty entries are dropped, so "a,,b," shows a and b. When the file is absent,
                // ItemsSource is left as it was.
                ListView.ItemsSource = File.ReadAllText(Add.Course()).Split(new string[] { ",", }, StringSplitOptions.RemoveEmptyEntries);
            }
        }
        async void Remove(object sender, EventArgs e)
        {
            try
            {
                if (ListView.SelectedItem == null)
                    throw new Exception("Please select a course to remove!");
                bool answer = await DisplayAlert("Are you sure!", "You wouldn't be able to recover password if removed. Do you want to continue ?", "Yes", "No");
                if (answer)
                {
                    var courseText = File.ReadAllText(Add.Course());
                    var passText = File.ReadAllText(Add.Pass());
                    var courses = courseText.Split(new string[] { ",", }, StringSplitOptions.RemoveEmptyEntries);
                    var passes = passText.Split(new string[] { ",", }, StringSplitOptions.RemoveEmptyEntries);
                    // Each match rebuilds both texts from the original arrays, so with duplicate
                    // courses only the last match is removed. If nothing matches, both files are
                    // rewritten with their original text.
                    for (int i = 0; i < courses.Length; i++)
                    {
                        // Only the course equal to the selection matches.
                        if (courses[i].Trim() == ListView.SelectedItem.ToString().Trim())
                        {
                            // Each file keeps its other entries, in order, each ending with a comma.
                            courseText = string.Concat(courses.Where((c, j) => j != i).Select(c => c + ","));
                            // The index j is the course's position, so a pass entry is dropped
                            // only if it lines up with that course.
                            passText = string.Concat(passes.Where((p, j) => j != i).Select(p => p + ","));
                        }
                    }
                    // If either file is missing, ReadAllText has already thrown, and the catch
                    // shows the message.
                    File.WriteAllText(Add.Course(), courseText);
                    File.WriteAllText(Add.Pass(), passText);
                    SetListView();
                    await DisplayAlert("Success", "License removed successfully.", "Ok");
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "Ok");
            }
        }
    }
}
