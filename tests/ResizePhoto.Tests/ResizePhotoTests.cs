/*
 * Tests run the ResizePhoto executable as a child process under mono and check its captured
 * output, its exit code and the photo it rewrites, then call ImageProcessing directly in the same
 * process. Each test instance works in its own temporary folder: the constructor creates it and
 * Dispose deletes it. MakePhoto writes a two-colour picture into that folder, and AssertJpeg
 * reopens the same path to check that the file was rewritten there as JPEG.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ResizePhoto.Library;
using Xunit;

namespace ResizePhoto.Tests
{
    /// <summary>
    /// Each job of ResizePhoto.exe run as a user runs it (Main ends in Environment.Exit, so in a
    /// child process), then the two public calls of ImageProcessing.
    /// </summary>
    public class ResizePhotoTests : IDisposable
    {
        /// <summary>
        /// A random name under the temp path keeps instances apart, since xUnit builds a new
        /// instance for every test.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public ResizePhotoTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // Recursive delete also removes the photo written inside the folder.
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Runs ResizePhoto.exe under mono; the exit code is read as a signed byte, so -1 is
        /// ERROR_CODE whether the shell shows it as 255 or not.
        /// </summary>
        private static int Run(string arguments, out string output)
        {
            string exe = typeof(ImageProcessing).Assembly.Location;
            // The exe path is quoted so spaces stay in one argument; callers quote the photo path
            // themselves in the arguments string.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments);
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            using (Process process = Process.Start(start))
            {
                // Reading standard output to the end before WaitForExit keeps the child from
                // blocking on a full pipe.
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // The cast keeps the low eight bits: 255 becomes -1, 0 stays 0.
                return (sbyte)process.ExitCode;
            }
        }

        private string MakePhoto(int width, int height, ImageFormat format)
        {
            // The name has no extension, so the file's format shows only in its content; every
            // call overwrites the same path.
            string path = Path.Combine(folder, "photo");
            using (Bitmap bitmap = new Bitmap(width, height))
            {
                using (Graphics graphic = Graphics.FromImage(bitmap))
                {
                    graphic.Clear(Color.Red);
                    // A blue top-left quarter on red, 20x15 for a 40x30 picture, gives the image
                    // more than one colour.
                    graphic.FillRectangle(Brushes.Blue, 0, 0, width / 2, height / 2);
                }
                // Saving as Gif gives the indexed-colour input that the indexedGif cases use.
                bitmap.Save(path, format);
            }
            return path;
        }

        private static void AssertJpeg(string path, int width, int height)
        {
            using (Image image = Image.FromFile(path))
            {
                // Comparing the decoded format GUID checks the content, whatever the file name.
                Assert.Equal(ImageFormat.Jpeg.Guid, image.RawFormat.Guid);
                Assert.Equal(new Size(width, height), image.Size);
            }
        }

        [Fact]
        public void NoArgumentsPrintsTheSyntaxError()
        {
            string output;
            Assert.Equal(Constants.ERROR_CODE, Run("", out output));
            Assert.Contains("La syntaxe de la commande est incorrecte", output);
        }

        [Fact]
        public void HelpPrintsTheFiveSwitches()
        {
            string output;
            Assert.Equal(Constants.ERROR_CODE, Run("/?", out output));
            foreach (string line in new[] { "/P photo", "/W largeur", "/H hauteur", "/X xDpi", "/Y yDpi" })
                Assert.Contains(line, output);
        }

        /// <summary>
        /// Lowercase /w still expects a 100x50 result, and runs with only DPI switches expect the
        /// size to stay 40x30.
        /// </summary>
        [Theory]
        [InlineData("", false, 40, 30)]
        [InlineData("", true, 40, 30)]
        [InlineData("/w 100 /H 50 ", false, 100, 50)]
        [InlineData("/X 300 /Y 150 ", false, 40, 30)]
        [InlineData("/X 300 /Y 150 ", true, 40, 30)]
        [InlineData("/Y 150 ", false, 40, 30)]
        public void EachJobRewritesThePhotoAsJpeg(string switches, bool indexedGif, int width, int height)
        {
            string photo = MakePhoto(40, 30, indexedGif ? ImageFormat.Gif : ImageFormat.Png);
            string output;
            // The switches end in a space, so the call is, for example, /X 300 /Y 150 /P
            // "folder/photo".
            Assert.Equal(Constants.SUCCES_CODE, Run(switches + "/P \"" + photo + "\"", out output));
            AssertJpeg(photo, width, height);
        }

        [Fact]
        public void ErrorsExitWithErrorCodeAndLeaveThePhoto()
        {
            string output;
            string missing = Path.Combine(folder, "missing.png");
            Assert.Equal(Constants.ERROR_CODE, Run("/P \"" + missing + "\"", out output));
            // A failed run must not create a file at the missing path.
            Assert.False(File.Exists(missing));

            string photo = MakePhoto(40, 30, ImageFormat.Png);
            byte[] before = File.ReadAllBytes(photo);
            // A non-numeric width must fail, and the byte comparison proves the photo was not
            // rewritten.
            Assert.Equal(Constants.ERROR_CODE, Run("/W abc /H 50 /P \"" + photo + "\"", out output));
            Assert.Equal(before, File.ReadAllBytes(photo));
        }

        [Fact]
        public void ResizeImageByWidthKeepsTheAspectRatio()
        {
            using (Bitmap original = new Bitmap(1000, 750))
            using (Image resized = ImageProcessing.ResizeImageByWidth(original, 400))
            {
                // 1000x750 scaled to width 400 gives a height of 750 * 400 / 1000 = 300.
                Assert.Equal(new Size(400, 300), resized.Size);
            }
        }

        [Fact]
        public void DisplayImageResolutionPrintsBothResolutions()
        {
            // Output goes to a StringWriter, and the finally block restores it so a throwing call
            // leaves later tests unaffected.
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // The sample JPEG is read from the test output directory and carries 300 by 150
                // dpi.
                ImageProcessing.DisplayImageResolution(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dpi300x150.jpg"));
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("Horizontal resolution = 300 dpi", output.ToString());
            Assert.Contains("Vertical resolution = 150 dpi", output.ToString());
        }
    }
}
