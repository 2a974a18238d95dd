// Stand-in for Plugin.FilePicker (not served): the device's document picker, on the console.
// It asks for a file path; an empty answer or the end of input cancels (null).
using System;
using System.Threading.Tasks;
using Plugin.FilePicker.Abstractions;

namespace Plugin.FilePicker
{
    public static class CrossFilePicker
    {
        public static FilePicker Current { get; } = new FilePicker();
    }

    public class FilePicker
    {
        public Task<FileData> PickFile(string[] allowedTypes)
        {
            Console.WriteLine("Choose a file (" + string.Join(", ", allowedTypes) + "), its path or nothing to cancel:");
            var path = Console.ReadLine();
            return Task.FromResult(string.IsNullOrEmpty(path) ? null : new FileData { FilePath = path });
        }
    }
}

namespace Plugin.FilePicker.Abstractions
{
    public class FileData
    {
        public string FilePath { get; set; }
    }
}
