/*
 * Holds fixed texts for the main window's menus, context menu and buttons, plus icon properties
 * that each return an empty image. Each image property builds a new 16×16 bitmap through Blank on
 * every read. Nothing is cached or shared between callers, so two reads of the same property give
 * two separate objects.
 */
using System.Drawing;

namespace PrinoVex.Product.BKFRepair.Properties
{
    /// <summary>
    /// Texts and images of the main window. The images are blank placeholders.
    /// </summary>
    internal static class Resources
    {
        internal const string BACKUP_MENU_EXIT = "Exit";
        internal const string BACKUP_MENU_EXTRACT = "Extract";
        internal const string BACKUP_MENU_LOAD = "Load";
        internal const string BACKUP_MENU_VIEWWEBSITE = "Website";
        internal const string BACKUP_MENU_VISIT_WEBSITE = "Visit Website";
        internal const string BACKUP_ACTION_CONTEXTMENU_REMOVE = "Remove";
        internal const string BACKUP_ACTION_CONTEXTMENU_EXTRACTFOLDER = "Extract Folder";
        internal const string BACKUP_ACTION_CONTEXTMENU_EXTRACT = "Extract";
        internal const string BACKUP_ACTION_CONTEXTMENU_OPEN = "Open";
        internal const string BACKUP_ACTION_CONTEXTMENU_VIEWFILE = "View File";
        internal const string BACKUP_MENU_ABOUT = "About";
        internal const string BACKUP_MENU_CLOSE = "Close";
        internal const string BACKUP_MENU_CONTENTS = "Help Contents";
        internal const string BACKUP_MESSAGE_SEARCH = "<Search>";
        internal const string BACKUP_FILEMENU_ACTIONS = "Action";
        internal const string BACKUP_FILEMENU_ABOUT = "Help";
        internal const string BACKUP_ACTION_BUTTON_STOP = "Stop";

        internal static Bitmap save { get { return Blank(); } }
        internal static Bitmap closefile { get { return Blank(); } }
        internal static Bitmap upgrade { get { return Blank(); } }
        internal static Bitmap Exit { get { return Blank(); } }
        internal static Bitmap Preview_File { get { return Blank(); } }
        internal static Bitmap help { get { return Blank(); } }
        internal static Bitmap buy_cart { get { return Blank(); } }
        internal static Bitmap BKF_Header { get { return Blank(); } }

        /// <summary>
        /// Returns a fresh 16×16 bitmap with nothing drawn on it. A Bitmap made this way starts
        /// with every pixel zero, which its default 32-bit ARGB format shows as fully transparent.
        /// Each call allocates a new GDI+ image that belongs to whoever asked for it.
        /// </summary>
        private static Bitmap Blank()
        {
            return new Bitmap(16, 16);
        }
    }
}
