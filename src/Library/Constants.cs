namespace ResizePhoto.Library
{
    /// <summary>
    /// Process exit codes returned by ImageProcessing and Main.
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// Code pour une erreur 
        /// </summary>
        public const int ERROR_CODE = -1;

        /// <summary>
        /// Code pour la réussite 
        /// </summary>
        public const int SUCCES_CODE = 0;
    }
}
