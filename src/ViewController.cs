/*
 * Runs a four-tab wizard on macOS: pick MBOX files and folders, tick them in a tree, choose an
 * output type and its options, then run the export and watch its progress. The button handlers
 * decide what to do by checking which tab is selected, copy the user's choices into the shared
 * static variables class, and start the background work. getTreeview and startlogin are started on
 * new threads but post their whole body to the main thread, while Exportbgw_DoWork runs on a
 * BackgroundWorker and calls one Export method for the chosen type. A one-second timer redraws
 * progress from counters in variables, and Exportbgw_RunWorkerCompleted ends the run.
 * ViewWillAppear loads library licenses and reads a product type from a line-decrypted config
 * file, and that product type decides which export types are offered.
 */
using System;
using AppKit;
using Foundation;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using SystemConfiguration;
using CoreFoundation;

using Aspose.Email.Clients.Imap;
using System.Text;
using Aspose.Email;
using Aspose.Words;
using System.Data;
using System.Linq;
using System.Timers;
using System.Diagnostics;
using Aspose.Email.Clients;
using Timer = System.Timers.Timer;

namespace CalnoTro
{
	public partial class ViewController : NSViewController
    {
		/// <summary>
		/// Data source for the checkbox tree. getTreeview creates a new one on each build, and
		/// NextButtonClick attaches it to Tab2Table again when leaving the tree tab.
		/// </summary>
		private Tab2TableDataSource Tab2DataSourceObj;
		/// <summary>
		/// NextButtonClick points this at the same root node as nodeTree. getTreeview checks its
		/// child count to warn when nothing usable was found. BackButtonClick clears only nodeTree,
		/// so this field keeps the previous root until the next build.
		/// </summary>
		protected Node nodeTreeRoot;
		/// <summary>
		/// Root whose children are the listed files and folders. getTreeview fills it and
		/// NextButtonClick walks it for ticked leaves, so it must be non-null whenever the tree
		/// tab's Next runs.
		/// </summary>
		protected Node nodeTree;
        private bool connect;

        /// <summary>
        /// Rows shown in fileFolders. Its Paths list is kept in step with variables.selectedPaths:
        /// every add and remove touches both lists at the same index, and remSelectedbtn depends on
        /// that.
        /// </summary>
        PathTableDataSource DataSource = new PathTableDataSource();
        List<String> files = new List<String>();

        /// <summary>
        /// Per-file progress rows. exportTimer_Elapsed clears this and refills it from the shared
        /// counter lists on every tick.
        /// </summary>
        ExportTableDataSource exportTable = new ExportTableDataSource();

		/// <summary>
		/// Drives the progress refresh for file exports started from the options tab, and
		/// Exportbgw_RunWorkerCompleted stops it. Account exports use a separate timer created in
		/// startlogin.
		/// </summary>
		public Timer exportTimer = new Timer();

        public ViewController(IntPtr handle) : base(handle)
        {
			
        }

        public override void ViewDidLoad()
        {
			// Any exception from the base setup is swallowed, so view loading carries on.
			try
			{
				base.ViewDidLoad();
			}
			catch
			{
			}
		}

		/// <summary>
		/// System.Timers.Timer raises Elapsed on a pool thread, so every view update here is posted
		/// to the main thread.
		/// </summary>
		private void exportTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			BeginInvokeOnMainThread(() =>
			{
                // The first spinner shows until emailCount rises above zero, and then the second
                // one takes over. The second is hidden once fileCount equals the number of
                // selected files, so at the end of a run both are hidden.
                ShowExportCursor();
                if (variables.emailCount > 0)
				{
					HideExportCursor();
					ShowExport2Cursor();
				}
				if (variables.fileCount == variables.selectedFiles.Count)
				{
					HideExport2Cursor();
				}


                // The bar counts whole files. MaxValue is set to selectedFiles.Count before the
                // worker starts, so with 3 files selected and 2 done the bar is two-thirds full.
                exportProgress.DoubleValue = variables.fileCount;

                totalFiles.StringValue = "Total file(s) exported : " + variables.fileCount.ToString();


                // The table is rebuilt from scratch on each tick from four parallel lists, read at
                // indexes 0 to fileCountdisp-1. Each list must hold at least fileCountdisp
                // entries, or the indexing throws inside the main-thread block.
                exportTable.ExportList.Clear();

                string tot = null;
                for (int i = 0; i < variables.fileCountdisp; i++)
                {
                    // A count of zero or less shows as pending. For example, with fileCountdisp 2
                    // and totItenCountlist [120, 0], the rows read "120" and "Fetching...".
                    if (variables.totItenCountlist[i] > 0)
                    {
                        tot = variables.totItenCountlist[i].ToString();
                    }
                    else
                    {
                        tot = "Fetching...";
                    }
                    exportTable.ExportList.Add(new ExportTable(variables.mboxfilesList[i], tot, variables.totExportedCountlist[i].ToString(), variables.exportStatlist[i]));
                }

                // The data source is set again with a new delegate, and then ReloadData redraws
                // the rows from the refilled list.
                ExportTable.DataSource = exportTable;
                ExportTable.Delegate = new ExportTableDelegate(exportTable);
                this.ExportTable.ReloadData();
            });
		}
		
        public override void AwakeFromNib()
        {
            
            base.AwakeFromNib();

            

        }

        public override NSObject RepresentedObject
        {
            get
            {
                return base.RepresentedObject;
            }
            set
            {
                base.RepresentedObject = value;
            }
        }

        public object SyncfusionLicenseProvider
        {
            get;
            private set;
        }

        /// <summary>
        /// Gives true only when an entry's MBOXPath equals path exactly, using ordinal and
        /// case-sensitive string equality. If the lookup throws, the result is false, so the caller
        /// adds the path.
        /// </summary>
        public bool fileexistsinlist(String path)
        {
            try
            {
                bool same = true;
                if (variables.selectedPaths.Count == 0)
                {
                    same = false;
                }
                // Only the same path counts as already listed. With an empty list, Find returns
                // null, so the result is false.
                if(variables.selectedPaths.Find(x => x.MBOXPath == path) == null)
                {
                    same = false;
                }
                return same;
            }
            catch
            { return false; }
        }
        
        /// <summary>
        /// Ends an export run started either from NextButtonClick or from startlogin. stopExport
        /// chooses between the aborted alert and the completed alert. Both branches then stop
        /// exportTimer, enable Back, write to the run log, open SavingLog.txt in its default app
        /// and, for file types only, open the destination folder. Last, it swaps Next for the
        /// report button and clears stopExport, so the next run does not start out marked as
        /// aborted.
        /// </summary>
        void Exportbgw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (variables.stopExport == true)
            {
             
                var msg = new NSAlert()
                {
                    MessageText = "Aborted",
                    InformativeText = "Conversion process is aborted.",
                    Icon = NSImage.ImageNamed(NSImageName.Caution)
                };
                // RunModal blocks until the alert is dismissed, so the buttons change and the log
                // opens only after the user clicks.
                msg.RunModal();
				Back.Enabled = true;
				Back.Hidden = false;
				exportTimer.Stop();
                Log.WriteLog("\n");
                Log.WriteLog("Conversion completed successfully");
                // This is the same Desktop subfolder that Exportbgw_DoWork creates at the start of
                // the run, so the log file is found there.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "/BrimeRel/MBOXConverter/SavingLog.txt") { UseShellExecute = true });
                // The account types have no local output folder. variables.destination is set only
                // on the file-export path of NextButtonClick.
                if (variables.exportType != "Office 365" && variables.exportType != "Gmail" && variables.exportType != "Yahoo" && variables.exportType != "Outlook.com" && variables.exportType != "IMAP")
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(variables.destination) { UseShellExecute = true });

                }

            }

            else
            {


                var msg = new NSAlert();
                
                
                // Product type "1" is the demo level. The readconfigfile method also returns "1"
                // when the config file is missing, unreadable or holds no product type.
                if (variables.productType == "1")
                {
                    
                    msg.MessageText = "Conversion Completed";
                    msg.InformativeText = "Demo version will convert upto 25 emails from each MBOX files. To convert all emails, please purchase full version of the software.";
                    
                    msg.Icon = NSImage.ImageNamed(NSImageName.Caution);
                    var result = msg.RunModal();
                    
                }
                else
                {
                    msg.MessageText = "Conversion Completed";
                    msg.InformativeText = "You have successfully converted all your MBOX files.";
                    msg.Icon = NSImage.ImageNamed(NSImageName.Caution);
                    var result = msg.RunModal();

                    
                }
                exportTimer.Stop();
                Back.Enabled = true;
                Back.Hidden = false;
                Log.WriteLog("\n");
                Log.WriteLog("Conversion completed successfully");
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "/BrimeRel/MBOXConverter/SavingLog.txt") { UseShellExecute = true });
                if (variables.exportType != "Office 365" && variables.exportType != "Gmail" && variables.exportType != "Yahoo" && variables.exportType != "Outlook.com" && variables.exportType != "IMAP")
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(variables.destination) { UseShellExecute = true });

                }
            }
            // Next still reads "Stop" at this point, so it is hidden and the report button takes
            // its place. BackButtonClick hides the report button again when the user goes back to
            // the options tab.
            Next.Enabled = false;
            Next.Hidden = true;
            viewReport.Hidden = false;
            viewReport.Enabled = true;
            // The flag is cleared here because the next run reuses it. A leftover true would show
            // the aborted alert at the end of a run that finished normally.
            variables.stopExport = false;

        }


        /// <summary>
        /// NextButtonClick starts this on a new thread, but the whole body is posted to the main
        /// thread, so the connection attempt and its alerts run there. Each provider branch builds
        /// an Aspose ImapClient with SecurityOptions.Auto and calls ListFolders as the login check.
        /// Any exception leaves connected false and shows an alert. On success it switches to the
        /// export tab and starts the same BackgroundWorker flow as a file export, with its own
        /// one-second timer.
        /// </summary>
        public void startlogin()
        {
            // The lambda captures this value. It becomes true only when ListFolders returns
            // without throwing in the branch that matches exportType. If no branch matches, it
            // stays false and nothing further happens.
            bool connected = false;
            BeginInvokeOnMainThread(() =>
            {
                if (variables.exportType == "Office 365" || variables.exportType == "Outlook.com")
                {
                    try
                    {
                        int port = 993;
                        // LastIndexOf returns -1 only when the address has no @. A bare user name
                        // therefore gets the provider's domain added, and the longer address is
                        // written back to variables.emailId.
                        if (variables.emailId.LastIndexOf("@") == -1)
                        {
                            variables.emailId += "@outlook.com";
                        }
                        // Outlook.com and Office 365 share this branch and the same host. Port 993
                        // is the standard port for IMAP over TLS.
                        variables.imapClient = new Aspose.Email.Clients.Imap.ImapClient("outlook.office365.com", port, variables.emailId, variables.password);
                        variables.imapClient.Timeout = 40000;
                        variables.imapClient.SecurityOptions = Aspose.Email.Clients.SecurityOptions.Auto;
                        // ListFolders needs a real round trip to the server, so a failed login or
                        // an unreachable host shows up here as an exception.
                        variables.imapClient.ListFolders();
                        connected = true;
                    }
                    catch (Exception ex)
                    {
                        // The failure path hides the spinner and enables the address and password
                        // fields again, so the user can retry from the same tab.
                        HideLoginCursor();
                        connected = false;
                        var msg = new NSAlert();
                        // Messages are matched with case-sensitive Contains, and the text checked
                        // differs by provider: "Unauthorized" here, "Invalid credentials" for
                        // Gmail, and "Invalid Credentials" for Yahoo and IMAP. A message that
                        // contains none of these gets the general connection alert.
                        if (ex.Message.Contains("Unauthorized"))
                        {
                            msg.MessageText = "Authentication failed";
                            msg.InformativeText = "Please enter valid credentials.";

                            msg.Icon = NSImage.ImageNamed(NSImageName.Caution);
                            msg.RunModal();
                        }
                        else if (ex.Message.Contains("TimeoutException"))
                        {
                            msg.MessageText = "Authentication failed";
                            msg.InformativeText = "Please enter valid Office 365 host address.";

                            msg.Icon = NSImage.ImageNamed(NSImageName.Caution);
                            msg.RunModal();
                        }
                        else
                        {
                            msg.MessageText = "Authentication failed";
                            msg.InformativeText = "Please check your internet connection or Office 365 host address.";

                            msg.Icon = NSImage.ImageNamed(NSImageName.Caution);
                            msg.RunModal();
                        }
                    }
                }
                else if (variables.exportType == "Gmail")
                {
                    try
                    {

                        int port = 993;
                        if (variables.emailId.LastIndexOf("@") == -1)
                        {
                            variables.emailId += "@gmail.com";
                        }
                        variables.imapClient = new Aspose.Email.Clients.Imap.ImapClient("imap.gmail.com", port, variables.emailId, variables.password);
                        variables.imapClient.Timeout = 40000;
                        variables.imapClient.SecurityOptions = Aspose.Email.Clients.SecurityOptions.Auto;
                        variables.imapClient.ListFolders();
                        connected = true;
                    }
                    catch (Exception ex)
                    {
                        HideLoginCursor();
                        connected = false;
                        var msg = new NSAlert();
                        if (ex.Message.Contains("Invalid credentials"))
                        {
                            msg.MessageText = "Authentication failed";
                            msg.InformativeText = "Please enter valid credentials.";

                            msg.Icon = NSImage.ImageNamed(NSImageName.Caution);
                            msg.RunModal();
                        }
                        else if (ex.Message.Contains("TimeoutException"))
                        {
                            msg.MessageText = "Authentication failed";
                            msg.InformativeText = "Please enter valid Gmail host address.";

                            msg.Icon = NSImage.ImageNamed(NSImageName.Caution);
                            msg.RunModal();
                        }
                      
                        else
                        {
                            msg.MessageText = "Authentication failed";
                            msg.InformativeText = "Please check your internet connection or Gmail host address.";

                            msg.Icon = NSImage.ImageNamed(NSImageName.Caution);
                            msg.RunModal();
                        }
                    }
                }
                else if (variables.exportType == "Yahoo")
                {
                    try
                    {
                        int port = 993;
                        if (variables.emailId.LastIndexOf("@") == -1)
                        {
                            variables.emailId += "@yahoo.com";
                        }
                        variables.imapClient = new Aspose.Email.Clients.Imap.ImapClient("imap.mail.yahoo.com", port, variables.emailId, variables.password);
                        variables.imapClient.Timeout = 40000;
                        variables.imapClient.SecurityOptions = Aspose.Email.Clients.SecurityOptions.Auto;
                        variables.imapClient.ListFolders();
                        connected = true;
                    }
                    catch (Exception ex)
                    {
                        HideLoginCursor();
                        connected = false;
                        var msg = new NSAlert();
                        if (ex.Message.Contains("Invalid Credentials"))
                        {
                            msg.MessageText = "Authentication failed";
                            msg.InformativeText = "Please enter valid credentials.";

                            msg.Icon = NSImage.ImageNamed(NSImageName.Caution);
                            msg.RunModal();
                        }
                        else if (ex.Message.Contains("TimeoutException"))
                        {
                            msg.MessageText = "Authentication failed";
                            msg.InformativeText = "Please enter valid Yahoo mail host address.";

                            msg.Icon = NSImage.ImageNamed(NSImageName.Caution);
                            msg.RunModal();
                        }
                       
                        else
                        {
                            msg.MessageText = "Authentication failed";
                            msg.InformativeText = "Please check your internet connection or Yahoo host address.";

                            msg.Icon = NSImage.ImageNamed(NSImageName.Caution);
                            msg.RunModal();
                        }
                    }
                }
                else if (variables.exportType == "IMAP")
                {
                    try
                    {
                        // The port is parsed from the field as typed. For example, "993" parses,
                        // while an empty or non-numeric value throws FormatException, and the
                        // catch below turns that into the general connection alert. The IMAP
                        // branch adds no domain to the address.
                        int port = int.Parse(imapPort.StringValue.ToString());
                        variables.imapClient = new Aspose.Email.Clients.Imap.ImapClient(imapHost.StringValue, port, variables.emailId, variables.password);
                        variables.imapClient.Timeout = 40000;
                        variables.imapClient.SecurityOptions = Aspose.Email.Clients.SecurityOptions.Auto;
                        variables.imapClient.ListFolders();
                        connected = true;
                    }
                    catch (Exception ex)
                    {
                        HideLoginCursor();
                        connected = false;
                        var msg = new NSAlert();
                        if (ex.Message.Contains("Invalid Credentials"))
                        {
                            msg.MessageText = "Authentication failed";
                            msg.InformativeText = "Please enter valid credentials.";

                            msg.Icon = NSImage.ImageNamed(NSImageName.Caution);
                            msg.RunModal();
                        }
                        else if (ex.Message.Contains("TimeoutException"))
                        {
                            msg.MessageText = "Authentication failed";
                            msg.InformativeText = "Please enter valid IMAP host address.";

                            msg.Icon = NSImage.ImageNamed(NSImageName.Caution);
                            msg.RunModal();
                        }
                       
                        else
                        {
                            msg.MessageText = "Authentication failed";
                            msg.InformativeText = "Please check your internet connection or IMAP host address.";

                            msg.Icon = NSImage.ImageNamed(NSImageName.Caution);
                            msg.RunModal();
                        }
                    }
                }
                // The result is stored in shared state before branching, so other code can read
                // whether this login succeeded.
                variables.connected = connected;

                if (variables.connected == true)
                {
                    // The table is emptied before the tab switch, so rows from an earlier run are
                    // not shown before the first tick.
                    exportTable.ExportList.Clear();
                    ExportTable.DataSource = exportTable;
                    ExportTable.Delegate = new ExportTableDelegate(exportTable);
                    this.ExportTable.ReloadData();
                    tabview.Select(exportTab);
                    Back.Enabled = true;
                    Back.Hidden = false;
                    Next.Enabled = true;
                    Next.Hidden = false;
                    Next.Title = "Stop";
                    HideLoginCursor();
                    // DoWork runs on a pool thread. The completion handler is subscribed before
                    // the dispose lambda below, and handlers run in subscription order, so the
                    // completion handler finishes its work first.
                    BackgroundWorker Exportbgw;
                    Exportbgw = new BackgroundWorker();

                    Exportbgw.DoWork +=
                        new DoWorkEventHandler(Exportbgw_DoWork);
                    Exportbgw.RunWorkerCompleted +=
                        new RunWorkerCompletedEventHandler(
                    Exportbgw_RunWorkerCompleted);
                    // Ticks every 1000 ms into exportTimer_Elapsed. This timer, not exportTimer,
                    // drives progress for account exports, so the exportTimer.Stop() call in the
                    // completion handler does not affect it.
                    Timer t1 = new Timer() { Interval =1000, Enabled = true };
                    t1.Elapsed += new ElapsedEventHandler(exportTimer_Elapsed);
                    t1.Start();
                    // Released once the completion handler above has run.
                    Exportbgw.RunWorkerCompleted += (s, e) => t1.Dispose();
                    // The scale is set before the worker starts, so the first tick already draws
                    // against the right maximum.
                    exportProgress.MaxValue = variables.selectedFiles.Count;
                    if (Exportbgw.IsBusy != true)
                    {
                        Exportbgw.RunWorkerAsync();
                    }
                }
                else
                {

                }


            });
        }

        /// <summary>
        /// Runs on the worker's thread. It first writes a header to the run log, then calls one
        /// Export method, chosen by matching exportType exactly against the popup titles. A type
        /// that matches no branch runs nothing, and the worker completes at once with the completed
        /// alert. If an Export method throws, DoWork ends, and BackgroundWorker still raises
        /// RunWorkerCompleted.
        /// </summary>
        void Exportbgw_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {

                String pathString0 = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                pathString0 += "/BrimeRel/MBOXConverter";

                // The log folder is created on the first run. Directory.CreateDirectory also
                // builds any missing parent folders.
                if (!Directory.Exists(pathString0))
                {
                    Directory.CreateDirectory(pathString0);
                }
                Log.WriteLog("\n\n");
                Log.WriteLog("----------------------------------------------");
                Log.WriteLog("Start Date & Time : " + DateTime.Now.ToString());
                Log.WriteLog("----------------------------------------------");
                Log.WriteLog("\n");
                Log.WriteLog("Saving Type : " + variables.exportType);

            }
            catch (Exception e0)
            {
                // A failure while writing the header is only logged, and the export below still
                // runs.
                string strMsg = string.Format("{0} exception caught", e0);
                Log.WriteErrorLog(" " + strMsg + " in VC.Thread01");
            }
            if (variables.exportType == "PST")
            {
                Export.savetopst();
            }
            else if (variables.exportType == "EML" || variables.exportType == "EMLx" || variables.exportType == "MSG")
            {
                // The three single-message file types share one Export entry point.
                Export.save();
            }
            else if (variables.exportType == "PDF")
            {
                Export.savetoPDF();
            }
            else if (variables.exportType == "DOC")
            {
                Export.savetoDOC();
            }
            else if (variables.exportType == "TXT")
            {
                Export.savetoTXT();
            }
            else if (variables.exportType == "HTML")
            {
                Export.savetoHTML();
            }
            else if (variables.exportType == "MHT")
            {
                Export.savetoMHT();
            }
            else if (variables.exportType == "MBOX" || variables.exportType == "Thunderbird")
            {
                // Both titles share savetoMBOX. For the profile-folder title, exportTypeClicked
                // has already filled the destination with the profile's mail folder when it was
                // found.
                Export.savetoMBOX();
            }
            else if (variables.exportType == "CSV")
            {
                Export.savetoCSV();
            }
            else if (variables.exportType == "Office 365" || variables.exportType == "Outlook.com" || variables.exportType == "Gmail" || variables.exportType == "Yahoo" || variables.exportType == "IMAP")
            {
                // All five account types share savetoImap, which works over the
                // variables.imapClient connection opened in startlogin.
                Export.savetoImap();
            }

        }

        /// <summary>
        /// Walks the tree depth-first. Group nodes are always walked into whatever their own State
        /// is, and non-group nodes are added when State is true. For example, a group with ticked
        /// leaf a, unticked leaf b and a subgroup holding ticked leaf c adds a and then c.
        /// BackButtonClick clears selectedFiles when leaving the options tab, before the tree is
        /// walked again.
        /// </summary>
        public void getCheckedNodes(Node n)
        {
            if (n.IsItemGroup)
            {
                foreach (Node child in n.Tab2TableList)
                {
                    getCheckedNodes(child);
                }
            }
            else if (n.State == true)
            {
                variables.selectedFiles.Add(n);
            }
        }

        //Start mac working cursor
        public void ShowBusyCursor()
        {
            // Shows the spinner first and then starts its animation. A failure is caught, so the
            // caller's flow continues.
            try
            {
                BusyCursor.Hidden = false;
                BusyCursor.StartAnimation(this);
            }
            catch (Exception e2)
            {
                string strMsg = string.Format("{0} exception caught", e2);
            }


        }


        /// <summary>
        /// Stops the animation before hiding it. Exceptions are swallowed, so error paths that call
        /// this still go on.
        /// </summary>
        public void HideBusyCursor()
        {
            try
            {
                BusyCursor.StopAnimation(this);
                BusyCursor.Hidden = true;
            }
            catch { }
        }
        /// <summary>
        /// Same pattern as the busy spinner. exportTimer_Elapsed switches between this spinner and
        /// the one below as the export moves on.
        /// </summary>
        public void ShowExportCursor()
        {
            try
            {
                ExportCursor.Hidden = false;
                ExportCursor.StartAnimation(this);
            }
            catch
            {

            }


        }


        public void HideExportCursor()
        {
            try
            {
                ExportCursor.StopAnimation(this);
                ExportCursor.Hidden = true;
            }
            catch { }
        }
        public void ShowExport2Cursor()
        {
            try
            {
                Export2Cursor.Hidden = false;
                Export2Cursor.StartAnimation(this);
            }
            catch
            {

            }


        }


        public void HideExport2Cursor()
        {
            try
            {
                Export2Cursor.StopAnimation(this);
                Export2Cursor.Hidden = true;
            }
            catch { }
        }

        /// <summary>
        /// NextButtonClick runs this on its own thread, but the body is posted to the main thread
        /// because it reads and sets outlets. It adds one child to nodeTree for each listed path:
        /// folders are filled by the recursive addNodes, and files are accepted by their extension
        /// or by reading their first message. Whatever happens, it ends on the tree tab with Next
        /// enabled. It then warns when the root still has no children.
        /// </summary>
        public void getTreeview()
        {
            BeginInvokeOnMainThread(() =>
            {
                try
                {
                    try
                    {
                        // A new data source is created on each build, so a rebuilt tree does not
                        // carry over nodes from an earlier pass.
                        Tab2DataSourceObj = new Tab2TableDataSource();



                        foreach (SelectedPath path in this.DataSource.Paths)
                        {
                            if (path.isFolder)
                            {
                                // Folder nodes are filled recursively by addNodes, with this
                                // node's Tag as the base for the children's tags.
                                Node n = new Node(path.MBOXPath, Path.GetFileNameWithoutExtension(path.SourcePath), path.MBOXPath);
                                nodeTree.Tab2TableList.Add(n);
                                addNodes(n, path.MBOXPath);
                            }
                            else
                            {
                                FileInfo fi = new FileInfo(path.MBOXPath);
                                String extension = fi.Extension;
                                // FileInfo.Extension includes the dot, and this test is a
                                // case-sensitive substring check. ".mbox" passes without being
                                // opened, while ".MBOX" or a file with no extension goes to the
                                // probe below.
                                if (extension.Contains("mbox") || extension.Contains("mbs") ||
                                    extension.Contains("mbx") || extension.Contains("dbx"))
                                {
                                    nodeTree.Tab2TableList.Add(new Node(path.MBOXPath, Path.GetFileNameWithoutExtension(path.SourcePath), path.MBOXPath));
                                }
                                else
                                {
                                    using FileStream fileStream1 = new FileStream(path.MBOXPath, FileMode.Open, FileAccess.Read);
                                    // The file stream above is opened before this try. A file that
                                    // cannot be opened therefore throws past this catch into the
                                    // outer one, and no paths after it are added.
                                    try
                                    {

                                        using Aspose.Email.Storage.Mbox.MboxrdStorageReader inputReader = new Aspose.Email.Storage.Mbox.MboxrdStorageReader(path.MBOXPath, false);
                                        // The probe accepts a file only if the reader opens it and
                                        // the first message's Subject can be read. Any exception,
                                        // including the null access when no message comes back,
                                        // skips the file without telling the user.
                                        var subChk = inputReader.ReadNextMessage().Subject;

                                        // Files accepted by the probe keep their extension in the
                                        // label, while files accepted by extension are shown
                                        // without it.
                                        nodeTree.Tab2TableList.Add(new Node(path.MBOXPath, Path.GetFileName(path.SourcePath), path.MBOXPath));

                                        inputReader.Dispose();

                                    }
                                    catch (Exception)
                                    {

                                    }
                                }
                            }




                        }
                        // The root is added as the single top-level item. ExpandItem with true
                        // also expands every descendant, so the contents of nested folders are
                        // visible at once.
                        Tab2DataSourceObj.Tab2TableList.Add(nodeTree);
                        Tab2Table.DataSource = Tab2DataSourceObj;
                        Tab2Table.Delegate = new Tab2TableDelegate(Tab2DataSourceObj);
                        Tab2Table.ExpandItem(nodeTree, true);


                    }
                    catch
                    {

                    }

                    // This runs even when building the tree threw, so the wizard always moves to
                    // the tree tab and Next is enabled again.
                    tabview.Select(treeTab);
                    Back.Enabled = true;
                    Back.Hidden = false;
                    Next.Enabled = true;
                    Next.Hidden = false;
                    Next.Title = "Next";
                    HideBusyCursor();
                    Next.Enabled = true;
                }

                catch
                {
                    HideBusyCursor();
                    Next.Enabled = true;

                }
                // nodeTreeRoot is the same object that was just filled, so a zero count means no
                // path gave a usable node.
                if (nodeTreeRoot.Tab2TableList.Count == 0)
                {
                    var msg = new NSAlert()
                    {
                        MessageText = "Sorry! No valid MBOX found.",
                        InformativeText = "Please press Back button and select valid MBOX files again.",
                        Icon = NSImage.ImageNamed(NSImageName.Caution)
                    };
                    msg.RunModal();
                }
            });
        }

        /// <summary>
        /// Fills n with one child per mail file in path, then one group child per subfolder,
        /// recursing to the full folder depth. Each child's Tag is the parent's Tag, a separator
        /// and the child's name. For example, a parent with Tag "Mail" and subfolder "Archive"
        /// gives "Mail/Archive", and inbox.mbox inside that gives "Mail/Archive/inbox".
        /// </summary>
        public void addNodes(Node n, String path)
        {
            // GetFiles lists only this folder's own files. Subfolders are handled by the second
            // loop, which runs after all files here are added.
            foreach (String item in Directory.GetFiles(path))
            {
                FileInfo fi = new FileInfo(item);
                String extension = fi.Extension;

                if (extension.Contains("mbox") || extension.Contains("mbs") ||
                    extension.Contains("mbx") || extension.Contains("dbx"))
                {
                    // The arguments are the label (the file name with its extension), the relative
                    // tag without the extension, and the full file path.
                    n.Tab2TableList.Add(new Node(Path.GetFileName(item), n.Tag + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(item), item));
                }
                else
                {
                    using FileStream fileStream1 = new FileStream(item, FileMode.Open, FileAccess.Read);
                    // As in getTreeview, a file that cannot be opened throws out of this method
                    // before the try. The error goes up to getTreeview's outer catch.
                    try
                    {

                        using Aspose.Email.Storage.Mbox.MboxrdStorageReader inputReader = new Aspose.Email.Storage.Mbox.MboxrdStorageReader(item, false);
                        var subChk = inputReader.ReadNextMessage().Subject;

                        n.Tab2TableList.Add(new Node(Path.GetFileName(item), n.Tag + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(item), item));

                        inputReader.Dispose();

                    }
                    catch
                    {

                    }
                }

            }

            // Every subfolder gets a group node, even one that holds no mail files, so empty
            // groups can appear in the tree.
            foreach (String item in Directory.GetDirectories(path))
            {
                Node child = new Node(Path.GetFileName(item), n.Tag + Path.DirectorySeparatorChar + Path.GetFileName(item), item);
                n.Tab2TableList.Add(child);
                addNodes(child, item);
            }
        }

        /// <summary>
        /// When the window's close button reports a state of -1 (read as a long), the whole process
        /// is killed at once, skipping normal shutdown. In every other case nothing happens here.
        /// </summary>
        public override void ViewWillDisappear()
        {
            {
                if ((long)View.Window.StandardWindowButton(NSWindowButton.CloseButton).State == -1)
                {
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
            }
        }

        /// <summary>
        /// Order matters in this method. Licenses are loaded before anything uses the libraries,
        /// and the three config paths are set before readconfigfile, which builds its path from
        /// variables.configfilepath. Product type "2" offers 11 export types. Type "3" and every
        /// other value offer the same 17, but only the fallback shows the activation button.
        /// </summary>
        public override void ViewWillAppear()
        {
            base.ViewWillAppear();
            // File.ReadAllText throws when License1.lic is missing from the working directory.
            // Nothing here catches it, so the exception leaves ViewWillAppear.
            readDllLic();
            destPath.StringValue = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

            variables.configbasepath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            variables.configfilepath = Path.Combine(variables.configbasepath, variables.configdir);
            variables.configfilepathwithname = Path.Combine(variables.configfilepath, variables.configfile);


            // readconfigfile returns "1" when the file or the tag is missing, which lands in the
            // fallback branch below.
            variables.productType = readconfigfile(variables.configfile, "ProType:");


            if (variables.productType == "2")
            {
                gettitle(variables.personalProductName);
                ActLic.Hidden = true;
                ActLic.Enabled = false;
                exportType.RemoveAllItems();
                exportType.AddItem("PST");
                exportType.AddItem("EML");
                exportType.AddItem("EMLx");
                exportType.AddItem("MSG");
                exportType.AddItem("HTML");
                exportType.AddItem("MHT");
                exportType.AddItem("CSV");
                exportType.AddItem("MBOX");
                exportType.AddItem("Yahoo");
                exportType.AddItem("Gmail");
                exportType.AddItem("Outlook.com");
            }
            else if (variables.productType == "3")
            {
                gettitle(variables.businessProductName);
                ActLic.Hidden = true;
                ActLic.Enabled = false;
                exportType.RemoveAllItems();
                exportType.AddItem("PST");
                exportType.AddItem("EML");
                exportType.AddItem("EMLx");
                exportType.AddItem("MSG");
                exportType.AddItem("HTML");
                exportType.AddItem("MHT");
                exportType.AddItem("CSV");
                exportType.AddItem("MBOX");
                exportType.AddItem("Yahoo");
                exportType.AddItem("Gmail");
                exportType.AddItem("Outlook.com");
                exportType.AddItem("Thunderbird");
                exportType.AddItem("PDF");
                exportType.AddItem("IMAP");
                exportType.AddItem("Office 365");
                exportType.AddItem("DOC");
                exportType.AddItem("TXT");
            }
            else
            {
                gettitle(variables.demoProductName);
                ActLic.Hidden = false;
                ActLic.Enabled = true;

                exportType.RemoveAllItems();
                exportType.AddItem("PST");
                exportType.AddItem("EML");
                exportType.AddItem("EMLx");
                exportType.AddItem("MSG");
                exportType.AddItem("HTML");
                exportType.AddItem("MHT");
                exportType.AddItem("CSV");
                exportType.AddItem("MBOX");
                exportType.AddItem("Yahoo");
                exportType.AddItem("Gmail");
                exportType.AddItem("Outlook.com");
                exportType.AddItem("Thunderbird");
                exportType.AddItem("PDF");
                exportType.AddItem("IMAP");
                exportType.AddItem("Office 365");
                exportType.AddItem("DOC");
                exportType.AddItem("TXT");
            }

            // NextButtonClick stores the selected index, not the text, into variables.nameType.
            // Inserting or reordering items therefore changes what every later index means; for
            // example, "Auto Increment" is index 9.
            fileNames.RemoveAllItems();
            fileNames.AddItem ("Subject + Date (dd-mm-yyyy)");
			fileNames.AddItem ("From + Subject + Date (yyyy-mm-dd)");
			fileNames.AddItem ("From + Subject + Date (dd-mm-yyyy)");
			fileNames.AddItem ("Date (dd-mm-yyyy) + From + Subject");
			fileNames.AddItem ("Date (yyyy-mm-dd hh:mm:ss) + From + Subject");
			fileNames.AddItem ("Date (yyyy-mm-dd-hhmm)");
			fileNames.AddItem("From + Date (yyyy-mm-dd-hhmm)");
			fileNames.AddItem("Date (mm-dd-yyyy) + Subject + From");
			fileNames.AddItem("Date(yyyy-mm-dd) + From + Subject");
			fileNames.AddItem("Auto Increment");



        }

        /// <summary>
        /// Any exception while setting the window title is swallowed, and the title stays as it
        /// was.
        /// </summary>
        public void gettitle(String strTitle)
        {
            try
            {
                this.View.Window.Title = strTitle;
            }
            catch { }


        }

        /// <summary>
        /// Reads License1.lic twice, runs each read through EDL with the same key, and loads the
        /// results into the Aspose.Email and Aspose.Words licenses. The transformed strings are
        /// also kept in variables.dl and variables.dl1. The file name is relative, so it is
        /// resolved against the process's current working directory.
        /// </summary>
        private void readDllLic()
        {
            int key = 194;
            string line = System.IO.File.ReadAllText("License1.lic");
            variables.dl = EDL(key, line);
            // The transformed text is turned back into bytes as UTF-8. A MemoryStream built over a
            // byte array starts at position 0, so SetLicense reads it from the beginning.
            MemoryStream dll = new MemoryStream(Encoding.UTF8.GetBytes(variables.dl));
            Aspose.Email.License dlllicense = new Aspose.Email.License();
            dlllicense.SetLicense(dll);
            line = System.IO.File.ReadAllText("License1.lic");
            variables.dl1 = EDL(key, line);
            MemoryStream dll1 = new MemoryStream(Encoding.UTF8.GetBytes(variables.dl1));
            Aspose.Words.License dlllicense1 = new Aspose.Words.License();
            dlllicense1.SetLicense(dll1);
        }

        /// <summary>
        /// XORs each character code with k and returns a string of the same length. Running it
        /// twice with the same k gives back the input; for example, with k = 1, 'A' (65) becomes
        /// '@' (64), and '@' becomes 'A' again.
        /// </summary>
        private static string EDL(int k, string x)
        {
            char[] d = x.ToCharArray();
            string z = string.Empty;
            for (int i = 0; i < d.Length; i++)
            {
                z += (char)(d[i] ^ k);
            }
            return z;
        }

        /// <summary>
        /// Locks the address and password fields while a login check runs. HideLoginCursor unlocks
        /// them, and startlogin calls it on every failure and on success.
        /// </summary>
        public void ShowLoginCursor()
        {
            try
            {
                this.emailAddress.Enabled = false;
                this.passWord.Enabled = false;
                this.checkingText.Hidden = false;
                this.LoginCursor.Hidden = false;
                LoginCursor.StartAnimation(this);
            }
            catch (Exception e2)
            {
                string strMsg = string.Format("{0} exception caught", e2);
            }


        }

        public void HideLoginCursor()
        {
            try
            {

                this.emailAddress.Enabled = true;
                this.passWord.Enabled = true;
                this.checkingText.Hidden = true;
                LoginCursor.StopAnimation(this);
                LoginCursor.Hidden = true;

            }
            catch { }
        }
        /// <summary>
        /// Looks for a mail client's profile under the user's Library folder. It returns that
        /// profile's "Mail/Local Folders" path, or else the literal "Not Found", which
        /// exportTypeClicked compares against. The result is never null.
        /// </summary>
        public string FindThunderbirdPath()
        {
            string path = "Not Found";

            try
            {

                string strProfile = string.Empty;

                string strProfilePath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                String profileFolder =  strProfilePath + "/Library/Thunderbird/Profiles";
                try
                {
                    // Only the second line of profiles.ini is read, and "Default=Profiles/" is
                    // removed from it. For example, "Default=Profiles/x1.default" gives
                    // "x1.default". If the file is missing, the reader throws before any
                    // assignment, and strProfile stays empty.
                    strProfilePath += "/Library/Thunderbird/profiles.ini";

                    using (StreamReader sr = new StreamReader(strProfilePath))
                    {
                        sr.ReadLine();
                        strProfile = sr.ReadLine();
                        strProfile = strProfile.Replace("Default=Profiles/", "");
                    }
                }
                catch { }
                DirectoryInfo di = new DirectoryInfo(profileFolder);

                string strDefaultProfileFolder = string.Empty;

                // The named profile is used only if its folder exists and the name is not empty.
                // Otherwise the first folder in Profiles whose name ends with ".default" is taken,
                // in enumeration order. If the Profiles folder itself is missing, the enumeration
                // throws, and the outer catch returns "Not Found".
                if (System.IO.Directory.Exists(profileFolder + "/" + strProfile) && strProfile.Length > 0)
                {
                    strDefaultProfileFolder = profileFolder + "/" + strProfile;
                }

                else
                {
                    foreach (var item in di.EnumerateDirectories())
                    {
                        if (item.Name.EndsWith(".default") == true)
                        {
                            strDefaultProfileFolder = item.FullName;
                            break;
                        }
                    }
                }
                // When neither lookup finds a folder, the string stays empty and path keeps "Not
                // Found".
                if (strDefaultProfileFolder.Length > 0)
                {
                    strDefaultProfileFolder = strDefaultProfileFolder + "/Mail/Local Folders";
                    path = strDefaultProfileFolder;
                }

                return path;

            }
            catch
            {
                return path;
            }
        }

        /// <summary>
        /// Segue identifiers must match the storyboard's names, and any other segue gets only the
        /// base behaviour. The activation handler reads the product type again after the dialogue
        /// raises HideActButton, then sets the title and the activation button to match. Only type
        /// "2" rebuilds the export list; other values keep the list already shown.
        /// </summary>
        public override void PrepareForSegue(NSStoryboardSegue segue, NSObject sender)
        {
            base.PrepareForSegue(segue, sender);
            switch (segue.Identifier)
            {
                case "aboutus":
                    (segue.DestinationController as AboutUsDialogue).Presentor = this;
                    break;
                case "activation":
                    ActivationDialogue actwin = segue.DestinationController as ActivationDialogue;
                    actwin.HideActButton += delegate {
                        ActLic.Hidden = true;
                        variables.productType = readconfigfile(variables.configfile, "ProType:");


                        if (variables.productType == "2")
                        {
                            gettitle(variables.personalProductName);
                            ActLic.Hidden = true;
                            ActLic.Enabled = false;
                            exportType.RemoveAllItems();
                            exportType.AddItem("PST");
                            exportType.AddItem("EML");
                            exportType.AddItem("EMLx");
                            exportType.AddItem("MSG");
                            exportType.AddItem("HTML");
                            exportType.AddItem("MHT");
                            exportType.AddItem("CSV");
                            exportType.AddItem("MBOX");
                            exportType.AddItem("Yahoo");
                            exportType.AddItem("Gmail");
                            exportType.AddItem("Outlook.com");
                        }
                        else if (variables.productType == "3")
                        {
                            gettitle(variables.businessProductName);
                            ActLic.Hidden = true;
                            ActLic.Enabled = false;
                        }
                        else
                        {
                            gettitle(variables.demoProductName);
                            ActLic.Hidden = false;
                            ActLic.Enabled = true;
                        }
                    };
                    actwin.Presentor = this;
                    break;


            }
        }


        /// <summary>
        /// Reads variables.configfilepath joined with strFileName, decrypting each line with
        /// Security.Decrypt and variables.encdeckey. It returns the text after the tag from the
        /// first decrypted line that contains the tag. The result is "1" when the file is missing
        /// or no line matches. Any exception, such as a line that fails to decrypt, shows the
        /// ErrorCode008 alert and also returns "1".
        /// </summary>
        public string readconfigfile(string strFileName, string strDataToRead)
        {
            string strRetString = "1";

            try
            {

                string strFilePath = variables.configfilepath + "/" + strFileName + "";
                if (File.Exists(strFilePath))
                {

                    StreamReader sr = new StreamReader(new FileStream(strFilePath, FileMode.Open, FileAccess.Read));
                    string input;
                    while ((input = sr.ReadLine()) != null)
                    {
                        string strDecryptInput = Security.Decrypt(input, variables.encdeckey);
                        if (strDecryptInput.Contains(strDataToRead))
                        {
                            // The cut is made at the tag's length from the start of the line,
                            // which gives the value only when the line begins with the tag. For
                            // example, "ProType:3" with the 8-character tag gives "3".
                            strRetString = strDecryptInput.Substring(strDataToRead.Length);
                            break;
                        }

                    }


                }
                else
                {
                    strRetString = "1";
                }
            }
            catch
            {
                var msg = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Critical,
                    MessageText = "ErrorCode008: Error in reading product config file. ",
                    Icon = NSImage.ImageNamed(NSImageName.Caution)
                };
                msg.RunModal();
                strRetString = "1";
            }
            return strRetString;



        }

        /// <summary>
        /// RunModal returns 1 when the user clicks OK. Files already listed are skipped by
        /// fileexistsinlist, so picking the same file twice keeps one row. Both parallel lists get
        /// the entry with isFolder false.
        /// </summary>
        partial void addFilesbtn(NSObject sender)
        {
            NSOpenPanel openPanel = NSOpenPanel.OpenPanel;
            openPanel.CanChooseFiles = true;
            openPanel.CanChooseDirectories = false;
            openPanel.AllowsMultipleSelection = true;
            if (openPanel.RunModal() == 1)
            {
                foreach (NSUrl url in openPanel.Urls)
                {
                    if (!fileexistsinlist(url.RelativePath))
                    {
                        string fileName = Path.GetFileName(url.RelativePath);
                        variables.selectedPaths.Add(new SelectedPath(url.RelativePath, fileName, false));
                        DataSource.Paths.Add(new SelectedPath(url.RelativePath, fileName, false));
                    }
                }
                fileFolders.DataSource = DataSource;
                fileFolders.Delegate = new PathTableDelegate(DataSource);
                fileFolders.ReloadData();
            }
        }

        /// <summary>
        /// Folders are added to both parallel lists with isFolder true, which sends them through
        /// addNodes in getTreeview. There is no duplicate check here, so the same folder picked
        /// twice gives two rows. The table is refreshed by clearing its data source and setting it
        /// again.
        /// </summary>
        partial void addFoldersbtn(NSObject sender)
        {
            NSOpenPanel openPanel = NSOpenPanel.OpenPanel;
            openPanel.CanChooseFiles = false;
            openPanel.CanChooseDirectories = true;
            if (openPanel.RunModal() == 1)
            {
                foreach (NSUrl url in openPanel.Urls)
                {
                    string folderName = Path.GetFileName(url.RelativePath);
                    variables.selectedPaths.Add(new SelectedPath(url.RelativePath, folderName, true));
                    DataSource.Paths.Add(new SelectedPath(url.RelativePath, folderName, true));
                }
                fileFolders.DataSource = null;
                fileFolders.DataSource = DataSource;
                fileFolders.Delegate = new PathTableDelegate(DataSource);
            }
        }

        /// <summary>
        /// Steps back one tab per click, based on the selected tab. On the first tab, no branch
        /// matches and nothing happens.
        /// </summary>
        partial void BackButtonClick(NSObject sender)
        {
            if (tabview.Selected == treeTab)
            {
                tabview.Select(selectTab);
                Back.Enabled = true;
                Back.Hidden = true;
                Next.Enabled = true;
                Next.Hidden = false;
                Next.Title = "Next";
                HideBusyCursor();
                Next.Enabled = true;
                // The tree root is dropped, and the next Next from the first tab builds a new one.
                nodeTree = null;
            }
            else if (tabview.Selected == optionsTab)
            {
                // Cleared because the tree tab's Next appends ticked nodes again, and without this
                // each pass would add them twice.
                variables.selectedFiles.Clear();
                tabview.Select(treeTab);
                Back.Enabled = true;
                Back.Hidden = false;
                Next.Enabled = true;
                Next.Hidden = false;
                Next.Title = "Next";
                Next.Enabled = true;
            }
            else if (tabview.Selected == exportTab)
            {
                tabview.Select(optionsTab);
                Back.Enabled = true;
                Back.Hidden = false;
                Next.Enabled = true;
                Next.Hidden = false;
                Next.Title = "Export";
                viewReport.Hidden = true;
                viewReport.Enabled = false;
                Next.Enabled = true;
                // Resets every counter and list that exportTimer_Elapsed reads, so the next run
                // starts with an empty table. The lock is taken on the list object itself, so it
                // only excludes other code that locks that same list.
                variables.fileCount = 0;
                variables.exportStatlist.Clear();
                variables.totExportedCountlist.Clear();
                lock (variables.totItenCountlist)
                    variables.totItenCountlist.Clear();
                variables.emailCount = 0;
                variables.mboxfilesList.Clear();
                variables.fileCountdisp = 0;
            }
        }

        /// <summary>
        /// Only folders can be picked. The chosen folder's path replaces the destination text, and
        /// Cancel leaves the text unchanged.
        /// </summary>
        partial void browseButtonClick(NSObject sender)
        {
            NSOpenPanel openPanel = new NSOpenPanel();
            openPanel.CanChooseDirectories = true;
            openPanel.CanChooseFiles = false;
            if (openPanel.RunModal() == 1)
            {
                destPath.StringValue = openPanel.Url.RelativePath;
            }
        }

        /// <summary>
        /// Opens the product web page in the default browser through shell execute.
        /// </summary>
        partial void buyBtn(NSObject sender)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.brimerel.example/mbox/") { UseShellExecute = true });
        }

        /// <summary>
        /// This handler and extractAttachClick keep the two attachment buttons mutually exclusive.
        /// NextButtonClick reads them only for PDF.
        /// </summary>
        partial void embedAttachClick(NSObject sender)
        {
            embedAttach.State = NSCellStateValue.On;
            extractAttach.State = NSCellStateValue.Off;
        }

        /// <summary>
        /// The checks are separate if blocks, not else-if, so a title matched by several blocks
        /// ends with the last block's settings. For example, "MBOX" gets fileNames enabled by the
        /// fourth block and then disabled by the fifth, while "HTML" passes through the second and
        /// fourth blocks with the same result. The fourth block leaves loginBox as it was.
        /// </summary>
        partial void exportTypeClicked(NSObject sender)
        {
            if (exportType.SelectedItem.Title == "PST")
            {
                fileNames.Enabled = false;
                sepPST.Enabled = true;
                pstBox.Hidden = false;
                loginBox.Hidden = true;
                fileNameBox.Hidden = false;
                destBox.Hidden = false;
                pdfBox.Hidden = true;
                imapHost.Hidden = true;
                imaphostText.Hidden = true;
                imapPort.Hidden = true;
                imapPortText.Hidden = true;
            }
            if (exportType.SelectedItem.Title == "EML" || exportType.SelectedItem.Title == "MSG" || exportType.SelectedItem.Title == "TXT" ||
                exportType.SelectedItem.Title == "DOC" || exportType.SelectedItem.Title == "EMLx" || exportType.SelectedItem.Title == "HTML" ||
                exportType.SelectedItem.Title == "MHT")
            {
                fileNames.Enabled = true;
                sepPST.Enabled = false;
                pstBox.Hidden = true;
                pdfBox.Hidden = true;
                loginBox.Hidden = true;
                fileNameBox.Hidden = false;
                destBox.Hidden = false;
                imapHost.Hidden = true;
                imaphostText.Hidden = true;
                imapPort.Hidden = true;
                imapPortText.Hidden = true;
            }
            if (exportType.SelectedItem.Title == "PDF")
            {
                fileNames.Enabled = true;
                sepPST.Enabled = false;
                pstBox.Hidden = true;
                pdfBox.Hidden = false;
                loginBox.Hidden = true;
                fileNameBox.Hidden = false;
                destBox.Hidden = false;
                imapHost.Hidden = true;
                imaphostText.Hidden = true;
                imapPort.Hidden = true;
                imapPortText.Hidden = true;
            }
            if (exportType.SelectedItem.Title == "HTML" || exportType.SelectedItem.Title == "MHT" ||
                exportType.SelectedItem.Title == "MBOX" || exportType.SelectedItem.Title == "Thunderbird")
            {
                fileNames.Enabled = true;
                sepPST.Enabled = false;
                pstBox.Hidden = true;
                pdfBox.Hidden = true;
                fileNameBox.Hidden = false;
                destBox.Hidden = false;
                imapHost.Hidden = true;
                imaphostText.Hidden = true;
                imapPort.Hidden = true;
                imapPortText.Hidden = true;
            }
            if (exportType.SelectedItem.Title == "MBOX" || exportType.SelectedItem.Title == "CSV")
            {
                fileNames.Enabled = false;
                sepPST.Enabled = false;
                pstBox.Hidden = true;
                pdfBox.Hidden = true;
                loginBox.Hidden = true;
                fileNameBox.Hidden = false;
                destBox.Hidden = false;
                imapHost.Hidden = true;
                imaphostText.Hidden = true;
                imapPort.Hidden = true;
                imapPortText.Hidden = true;
            }
            // When the profile folder is found, its path goes into the destination field and the
            // method returns. Otherwise the field is cleared, and NextButtonClick will reject the
            // export until the user picks a folder.
            if (exportType.SelectedItem.Title == "Thunderbird")
            {
                fileNameBox.Hidden = false;
                destBox.Hidden = false;
                fileNames.Enabled = false;
                sepPST.Enabled = false;
                pstBox.Hidden = true;
                pdfBox.Hidden = true;
                loginBox.Hidden = true;
                imapHost.Hidden = true;
                imaphostText.Hidden = true;
                imapPort.Hidden = true;
                imapPortText.Hidden = true;
                string thunderbirdPath = FindThunderbirdPath();
                if (thunderbirdPath != "Not Found")
                {
                    destPath.StringValue = thunderbirdPath;
                    return;
                }
                destPath.StringValue = "";
                var msg = new NSAlert()
                {
                    MessageText = "Thunderbird Not Found",
                    InformativeText = "Thunderbird is not installed. For exporting messages, Please select a desired destination path and proceed.",
                    Icon = NSImage.ImageNamed(NSImageName.Caution)
                };
                msg.RunModal();
            }
            // The account types need no local folder or naming scheme, so those boxes are hidden
            // and the login box is shown. The label repeats the chosen title.
            if (exportType.SelectedItem.Title == "Office 365" || exportType.SelectedItem.Title == "Outlook.com" ||
                exportType.SelectedItem.Title == "Gmail" || exportType.SelectedItem.Title == "Yahoo")
            {
                fileNames.Enabled = false;
                sepPST.Enabled = false;
                pstBox.Hidden = true;
                pdfBox.Hidden = true;
                loginBox.Hidden = false;
                fileNameBox.Hidden = true;
                destBox.Hidden = true;
                accounDetails.StringValue = "Enter " + exportType.SelectedItem.Title + " Account Details :";
                imapHost.Hidden = true;
                imaphostText.Hidden = true;
                imapPort.Hidden = true;
                imapPortText.Hidden = true;
            }
            // IMAP is the only type that shows the host and port fields, and startlogin reads both
            // of them directly.
            if (exportType.SelectedItem.Title == "IMAP")
            {
                fileNames.Enabled = false;
                sepPST.Enabled = false;
                pstBox.Hidden = true;
                pdfBox.Hidden = true;
                loginBox.Hidden = false;
                fileNameBox.Hidden = true;
                destBox.Hidden = true;
                accounDetails.StringValue = "Enter " + exportType.SelectedItem.Title + " Account Details :";
                imapHost.Hidden = false;
                imaphostText.Hidden = false;
                imapPort.Hidden = false;
                imapPortText.Hidden = false;
            }
        }

        partial void extractAttachClick(NSObject sender)
        {
            embedAttach.State = NSCellStateValue.Off;
            extractAttach.State = NSCellStateValue.On;
        }

        partial void helpBtn(NSObject sender)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.brimerel.example/mbox/") { UseShellExecute = true });
        }

        /// <summary>
        /// Moves the wizard forward according to the selected tab. The first three tab branches
        /// each return, and only the options tab reaches the capture and export code at the bottom.
        /// </summary>
        partial void NextButtonClick(NSObject sender)
        {
            if (tabview.Selected == selectTab)
            {
                ShowBusyCursor();
                // The root gets an empty tag and path, so the tags of its direct children start
                // from the names added in getTreeview. nodeTreeRoot refers to this same object.
                nodeTree = new Node("Files/Folders Selected", "", "");
                nodeTreeRoot = nodeTree;
                nodeTree.Parent = null;
                nodeTree.State = true;
                // The empty check runs before the thread starts, so with nothing listed the busy
                // spinner is hidden again and the wizard stays on this tab.
                if (variables.selectedPaths.Count == 0)
                {
                    var msg = new NSAlert()
                    {
                        AlertStyle = NSAlertStyle.Informational,
                        MessageText = "You have not selected any files or folders",
                        Icon = NSImage.ImageNamed(NSImageName.Caution)
                    };
                    msg.RunModal();
                    HideBusyCursor();
                    return;
                }
                // Next stays disabled until getTreeview enables it again, which stops a second
                // build from starting while the first is still pending.
                Next.Enabled = false;
                Thread treeThread = new Thread(new ThreadStart(getTreeview));
                treeThread.Start();
                return;
            }

            if (tabview.Selected == treeTab)
            {
                Tab2Table.ReloadData();
                Tab2Table.DataSource = Tab2DataSourceObj;
                Tab2Table.Delegate = new Tab2TableDelegate(Tab2DataSourceObj);
                // The root itself is not checked. Top-level groups have their children walked by
                // getCheckedNodes, which recurses, and top-level files are added when ticked.
                foreach (Node node in nodeTree.Tab2TableList)
                {
                    if (node.IsItemGroup)
                    {
                        foreach (Node child in node.Tab2TableList)
                        {
                            getCheckedNodes(child);
                        }
                    }
                    else if (node.State == true)
                    {
                        variables.selectedFiles.Add(node);
                    }
                }
                // With nothing ticked, the wizard stays on the tree tab.
                if (variables.selectedFiles.Count == 0)
                {
                    var msg = new NSAlert()
                    {
                        AlertStyle = NSAlertStyle.Informational,
                        MessageText = "No MBOX Found",
                        InformativeText = "Please select at least one MBOX file and then press Next button.",
                        Icon = NSImage.ImageNamed(NSImageName.Caution)
                    };
                    msg.RunModal();
                    return;
                }
                tabview.Select(optionsTab);
                Back.Enabled = true;
                Back.Hidden = false;
                Next.Enabled = true;
                Next.Hidden = false;
                Next.Title = "Export";
                Next.Enabled = true;
                // The PST layout is repeated here because exportTypeClicked runs only when the
                // popup selection changes, and PST may already be showing.
                if (exportType.SelectedItem.Title == "PST")
                {
                    fileNames.Enabled = false;
                    sepPST.Enabled = true;
                    fileNameBox.Hidden = false;
                    destBox.Hidden = false;
                    loginBox.Hidden = true;
                    pstBox.Hidden = false;
                    pdfBox.Hidden = true;
                }
                return;
            }

            if (tabview.Selected == exportTab)
            {
                var stopAlert = new NSAlert()
                {
                    MessageText = "Aborted",
                    InformativeText = "Are you sure to want to stop the conversion?"
                };
                stopAlert.AddButton("Ok");
                stopAlert.AddButton("Cancel");
                // 1000 is the return value for the first added button, "Ok". Any other choice
                // leaves the export running.
                if (stopAlert.RunModal() == 1000)
                {
                    variables.stopExport = true;
                }
                return;
            }

            if (tabview.Selected != optionsTab)
            {
                return;
            }

            // All choices are copied into shared variables here, before any background work reads
            // them.
            variables.exportType = exportType.SelectedItem.Title;
            variables.emailId = emailAddress.StringValue;
            variables.password = passWord.StringValue;
            variables.nameType = (int)fileNames.IndexOfSelectedItem;
            // GetDateTimeFormats applies every standard format of the current culture to the
            // current time. The text at index 15 therefore depends on the culture, and it becomes
            // part of the output folder name or root name.
            string dateStamp = DateTime.Now.GetDateTimeFormats()[15];
            if (sepPST.State == NSCellStateValue.On)
            {
                variables.separatePST = true;
            }
            else
            {
                variables.separatePST = false;
            }
            // The attachment choice is recorded only for PDF, so other types keep whatever value
            // was stored before.
            if (variables.exportType == "PDF")
            {
                if (embedAttach.State == NSCellStateValue.On)
                {
                    variables.embedAttach = true;
                }
                else if (extractAttach.State == NSCellStateValue.On)
                {
                    variables.embedAttach = false;
                }
            }
            // Account exports need no local folder. The login runs on a new thread, and startlogin
            // starts the worker itself only if the login succeeds.
            if (variables.exportType == "Office 365" || variables.exportType == "Outlook.com" || variables.exportType == "Gmail" || variables.exportType == "Yahoo" || variables.exportType == "IMAP")
            {
                variables.rootname = "BrimeRel_" + dateStamp;
                ShowLoginCursor();
                Thread loginThread = new Thread(new ThreadStart(startlogin));
                loginThread.Start();
                return;
            }
            if (destPath.StringValue.Length != 0)
            {
                // Output goes into a new subfolder named with a fixed prefix and the date stamp,
                // under the chosen folder. If creating it throws, the export writes straight into
                // the chosen folder instead.
                variables.destination = destPath.StringValue + Path.DirectorySeparatorChar + "BrimeRel_" + dateStamp;
                try
                {
                    Directory.CreateDirectory(variables.destination);
                }
                catch
                {
                    variables.destination = destPath.StringValue;
                }
                exportTable.ExportList.Clear();
                ExportTable.DataSource = exportTable;
                ExportTable.Delegate = new ExportTableDelegate(exportTable);
                this.ExportTable.ReloadData();
                tabview.Select(exportTab);
                // Back stays disabled while the export runs, and the completion handler enables it
                // again.
                Back.Enabled = false;
                Back.Hidden = false;
                Next.Enabled = true;
                Next.Hidden = false;
                Next.Title = "Stop";
                BackgroundWorker Exportbgw = new BackgroundWorker();
                Exportbgw.DoWork += new DoWorkEventHandler(Exportbgw_DoWork);
                Exportbgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Exportbgw_RunWorkerCompleted);
                exportTimer.Enabled = true;
                exportTimer.Elapsed += new ElapsedEventHandler(exportTimer_Elapsed);
                exportTimer.Start();
                // The scale is set before the worker starts, so the first tick already draws
                // against the right maximum.
                exportProgress.MaxValue = variables.selectedFiles.Count;
                if (Exportbgw.IsBusy != true)
                {
                    Exportbgw.RunWorkerAsync();
                }
            }
            else
            {
                var msg = new NSAlert()
                {
                    MessageText = "You have not selected destination path.",
                    Icon = NSImage.ImageNamed(NSImageName.Caution)
                };
                msg.RunModal();
            }
        }

        /// <summary>
        /// Clears both parallel lists together, so their indexes stay aligned for later removals.
        /// </summary>
        partial void removeBtn(NSObject sender)
        {
            DataSource.Paths.Clear();
            fileFolders.DataSource = null;
            fileFolders.DataSource = DataSource;
            fileFolders.Delegate = new PathTableDelegate(DataSource);
            variables.selectedPaths.Clear();
        }

        /// <summary>
        /// NSIndexSet gives indexes in ascending order, and each earlier removal shifts the later
        /// rows down by one. Subtracting the number already removed corrects for that. For example,
        /// with rows 1 and 3 selected, row 1 is removed first, and then index 3 - 1 = 2 removes the
        /// row that was originally at 3.
        /// </summary>
        partial void remSelectedbtn(NSObject sender)
        {
            NSIndexSet selectedRows = fileFolders.SelectedRows;
            if (selectedRows.Count == 0)
            {
                var msg = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Informational,
                    MessageText = "You have not selected any files or folders to remove",
                    Icon = NSImage.ImageNamed(NSImageName.Caution)
                };
                msg.RunModal();
                return;
            }
            int removed = 0;
            foreach (nuint index in selectedRows)
            {
                int row = (int)index;
                variables.selectedPaths.RemoveAt(row - removed);
                DataSource.Paths.RemoveAt(row - removed);
                removed++;
            }
            fileFolders.DataSource = DataSource;
            fileFolders.Delegate = new PathTableDelegate(DataSource);
            fileFolders.ReloadData();
        }

        /// <summary>
        /// Opens the support web page in the default browser through shell execute.
        /// </summary>
        partial void supportBtn(NSObject sender)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.brimerel.example/support.html") { UseShellExecute = true });
        }

        /// <summary>
        /// Opens the same run log that the completion handler opens, in the default app for text
        /// files.
        /// </summary>
        partial void viewReportClick(NSObject sender)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "/BrimeRel/MBOXConverter/SavingLog.txt") { UseShellExecute = true });
        }


    }
}
