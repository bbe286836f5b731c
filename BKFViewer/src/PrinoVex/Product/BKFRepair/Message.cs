namespace PrinoVex.Product.BKFRepair
{
    /// <summary>
    /// Product strings shown by the viewer.
    /// </summary>
    public static class Message
    {
        /// <summary>
        /// Used as the caption of the dialogs' alerts. Being const, it is copied into the code of
        /// every assembly that uses it.
        /// </summary>
        public const string CAPTION = "PrinoVex BKF Viewer";
        public const string PRODUCTNAME = "PrinoVex BKF Viewer";
        public const string VERSIONNUMBER = "1.0";
        // set by the form: "FREEWARE", or the version with "Demo Version"/"Full version"
        public static string VERSIONTYPE = "FREEWARE";
        public const string WEBSITE = "http://www.bkfviewer.example";
        public const string EXCHANGEBKFWEBSITE = "http://help.tapeviewer.example";
        public const string ONLINEBUYSITE = "http://www.bkfviewer.example/buy";
    }
}
