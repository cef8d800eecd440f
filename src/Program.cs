/*
 * Reads slash switches from the command line, then runs one ImageProcessing operation on the photo
 * and makes its return code the process exit code. No arguments prints a usage hint and "/?"
 * prints help; both exit with Constants.ERROR_CODE (-1).
 */
using System;
using ResizePhoto.Library;

namespace ResizePhoto
{
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("La syntaxe de la commande est incorrecte. Veuillez consulter :\n\n{0} /?",
                    Environment.GetCommandLineArgs()[0]);
                Environment.Exit(Constants.ERROR_CODE);
            }

            if (args[0].Equals("/?"))
            {
                PrintHelp();
                Environment.Exit(Constants.ERROR_CODE);
            }

            // Zero here means the switch was not given, which the operation choice below relies
            // on.
            int imgWidth = 0;
            int imgHeight = 0;
            string imgPath = string.Empty;

            //Dpis
            float xDpi = 0;
            float yDpi = 0;
            
            // The operation is chosen in this order: resize when both /W and /H are positive,
            // otherwise a DPI change when one DPI is positive and neither is negative, otherwise a
            // plain JPEG re-save. For example, /X 300 alone gives 300 × 0 = 0, so it changes the
            // DPI. /X 300 /Y -1 gives -300, so it only re-saves.
            try
            {
                // The loop stops one short of the end, so a switch given as the last argument has
                // no value and is ignored. args[++i] consumes the value after each switch.
                for (int i = 0; i < args.Length - 1; ++i)
                {
                    // Switches are matched in any case, and unknown tokens are skipped.
                    switch (args[i].ToUpper())
                    {
                        case "/W":
                            imgWidth = Int32.Parse(args[++i]);
                            break;

                        case "/H":
                            imgHeight = Int32.Parse(args[++i]);
                            break;

                        case "/P":
                            imgPath = args[++i];
                            break;

                        case "/X":
                            xDpi = float.Parse(args[++i]);
                            break;

                        case "/Y":
                            yDpi = float.Parse(args[++i]);
                            break;

                        default:
                            break;
                    }
                }

                //If width and height is supplied, resize the photo
                if (imgWidth > 0 && imgHeight > 0)
                    Environment.Exit(ImageProcessing.ResizeImage(imgPath, imgWidth, imgHeight));
                else if((xDpi > 0 || yDpi > 0) && (xDpi * yDpi >= 0))
                    Environment.Exit(ImageProcessing.ChangeResolution(imgPath, xDpi, yDpi));
                else
                    Environment.Exit(ImageProcessing.SaveToJPEG(imgPath));
            }
            catch
            {
                // A non-numeric /W, /H, /X or /Y value makes Parse throw, and the process ends
                // here with -1.
                Environment.Exit(Constants.ERROR_CODE);
            }
        }

        /// <summary>
        /// Print help in the consol
        /// </summary>
        private static void PrintHelp()
        {
            Console.WriteLine("Reduire la taille d'une photo.\n");
            Console.WriteLine("{0} [/W largeur /H hauteur] /P photo\n", Environment.GetCommandLineArgs()[0]);
            Console.WriteLine("  /P photo\t--> Chemin complet de la photo.");
            Console.WriteLine("  /W largeur\t--> La nouvelle largeur.");
            Console.WriteLine("  /H hauteur\t--> La nouvelle hauteur.");
            Console.WriteLine("  /X xDpi\t--> Le nombre de points par pouces en horizontal.");
            Console.WriteLine("  /Y yDpi\t--> Le nombre de points par pouces en vertical.");
        }
    }
}
