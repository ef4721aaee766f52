using System.Collections.Generic;
using Aspose.Email.Clients.Exchange.WebService;
using Aspose.Email.Clients.Imap;

namespace CalnoTro
{
    /// <summary>
    /// The state shared by the window, the export worker, the counting threads and the progress
    /// timer.
    /// </summary>
    public static class variables
    {
        public static string demoProductName = "BrimeRel MBOX Converter - Demo Version";
        public static string personalProductName = "BrimeRel MBOX Converter - Personal License";
        public static string businessProductName = "BrimeRel MBOX Converter - Business License";

        // The product-level config file: HOME/configdir/configfile, one encrypted line per value.
        public static string configdir = ".BrimeRel";
        public static string configfile = "MBOXConverter.config";
        public static string configbasepath;
        public static string configfilepath;
        public static string configfilepathwithname;
        public static string encdeckey = "BrimeRelMBOXConverter";
        public static string productType = "1";

        // The Aspose licences as read from License1.lic.
        public static string dl;
        public static string dl1;

        public static List<SelectedPath> selectedPaths = new List<SelectedPath>();
        public static List<Node> selectedFiles = new List<Node>();

        public static string exportType;
        public static string destination;
        public static string rootname;
        public static string ext;
        public static int nameType;
        public static bool separatePST;
        public static bool embedAttach;
        public static string emailId;
        public static string password;
        public static bool connected;
        public static ImapClient imapClient;
        public static IEWSClient client;

        // Progress of the running export, read by the progress timer.
        public static bool stopExport;
        public static string exportStatus;
        public static string mboxfile;
        public static int emailCount;
        public static int fileCount;
        public static int fileCountdisp;
        public static List<string> mboxfilesList = new List<string>();
        public static List<int> totItenCountlist = new List<int>();
        public static List<int> totExportedCountlist = new List<int>();
        public static List<string> exportStatlist = new List<string>();
    }
}
