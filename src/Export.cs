/*
 * Exports messages from the selected mbox files to EML, HTML, MHT, TXT, DOC or PDF files, PST
 * storage, new mbox files, CSV, an Exchange mailbox or an IMAP account. Each save method walks
 * variables.selectedFiles, mirrors the node's Tag path as target folders, reads messages one at a
 * time and writes each one out, counting successes in variables.emailCount. Progress is kept in
 * lists on the static variables class at index fileCount, and mboxfilesList must hold the path
 * before countingmbox starts on its own thread to fill in the total. Most methods check
 * variables.stopExport between steps, and in those productType "1" caps each file at 25 exported
 * messages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Xml.Linq;
using System.Linq;
using Aspose.Email.Storage.Mbox;
using Aspose.Email;
using System.Threading;
using Aspose.Email.Storage.Pst;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients;
using Aspose.Email.Mapi;
using Aspose.Email.Clients.Imap;
using System.Text;
using System.Diagnostics;
using Aspose.Email.Clients.Exchange.WebService;

namespace CalnoTro
{
    class Export
	{
		/// <summary>
		/// Folders of the single shared PST that savetopst walks: rootfolder is the folder for the
		/// first Tag part and parentfolder is the deepest folder reached so far. Both keep their
		/// values between files until the next walk assigns them again.
		/// </summary>
		public static FolderInfo rootfolder = new FolderInfo();
		public static FolderInfo roottemp = new FolderInfo();
		public static FolderInfo parentfolder = new FolderInfo();

		/// <summary>
		/// Filled by savetoOffice365 from variables.client for each file. Its RootUri is where the
		/// export root folder is looked up or created.
		/// </summary>
		public static  ExchangeMailboxInfo mailboxInfo;

		#region "Save"

		/// <summary>
		/// State of the folder walk in savetoOffice365: rootUri is the mailbox root, exInfoUri is
		/// the export root folder named variables.rootname, and parentUri is the folder reached so
		/// far, which receives the messages. parentUri is set again only when rootUri is non-null;
		/// otherwise the value from the previous file stays.
		/// </summary>
		public static string rootUri = null;
		public static string exInfoUri = null;
		public static string parentUri = null;
		public static ExchangeFolderInfo root = null;
		public static ExchangeFolderInfo parent = null;
		/// <summary>
		/// Name of the IMAP folder that savetoImap appends messages to. It starts at the export
		/// root and moves down one level for each Tag part.
		/// </summary>
		public static string imapParent = null;

		/// <summary>
		/// Writes every message of each selected file as its own file in a folder tree that mirrors
		/// the node's Tag. For each file it resets emailCount, registers the file in the progress
		/// lists, starts the counting thread and then alternates save and read until the reader
		/// returns null, a stop is requested or the 25-message cap is reached.
		/// </summary>
		public static void save()
		{
			// get_email_file_path_using_message appends this extension to every name. Example:
			// exportType "EML" gives ".eml".
			variables.ext = "." + variables.exportType.ToLower();
			foreach (Node Filenode in variables.selectedFiles)
			{
				if (variables.stopExport)
					break;
				Log.WriteLog("\n");
				Log.WriteLog("Path : " + Filenode.FullPath);
				string destpath = null;
				destpath = variables.destination;
				variables.exportStatus = "In Progress";
				variables.emailCount = 0;
				variables.mboxfile = Filenode.FullPath;
				// Each Tag part becomes one folder level under the destination. Example:
				// destination "/out" and Tag "Archive/Inbox", with '/' as the separator, give
				// "/out/Archive/Inbox", created level by level when missing.
				var pathparts = Filenode.Tag.Split(Path.DirectorySeparatorChar);
				foreach (var part in pathparts)
				{
					destpath = Path.Combine(destpath, part);
					if (!Directory.Exists(destpath))
					{
						Directory.CreateDirectory(destpath);
					}
				}
				MailMessage msg = null;
				if (variables.stopExport)
					break;

				// These are inserts, not assignments: the newest value for a file lands at index
				// fileCount and that file's older entries move to higher indices, while the
				// entries of earlier files sit at lower indices and stay put. So the current value
				// for file k is the element at index k.
				variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
				variables.totExportedCountlist.Insert(variables.fileCount, 0);

				variables.mboxfilesList.Insert(variables.fileCount, Filenode.FullPath);
				// Locked because countingmbox writes into this list from its own thread.
				lock (variables.totItenCountlist)
					variables.totItenCountlist.Insert(variables.fileCount, 0);
				variables.fileCountdisp = variables.fileCountdisp + 1;

				using MboxStorageReader mboxReader = new MboxrdStorageReader(new FileStream(Filenode.FullPath, FileMode.Open, FileAccess.Read), false);
				// The index goes to Start as a boxed copy, so the counting thread keeps this
				// file's index after fileCount advances. The using declaration above disposes the
				// reader when this iteration ends, including by continue or break.
				new Thread(new ParameterizedThreadStart(countingmbox)).Start(variables.fileCount);
				string savepath1 = null;
				try
				{
					// An empty file gives a null first message. Setting its encoding then throws,
					// and the file is skipped without being marked Completed and without advancing
					// fileCount.
					msg = mboxReader.ReadNextMessage();
					msg.BodyEncoding = Encoding.UTF8;
				}
				catch
				{
					continue;
				}
				while (msg != null)
				{
					// emailCount counts only successful saves and is reset for each file, so with
					// productType "1" at most 25 messages per file are written.
					if (variables.stopExport || (variables.productType == "1" && variables.emailCount >= 25))
						break;
					try
					{
						// The path is built from the sender, subject and delivery time of a MAPI
						// copy of the message plus the running count. Equal senders, subjects and
						// dates still get distinct names through the bracketed count.
						savepath1 = get_email_file_path_using_message(MapiMessage.FromMailMessage(msg), variables.emailCount, destpath);
						msg.Save(savepath1, Aspose.Email.SaveOptions.DefaultEml);
						variables.emailCount++;
					}
					catch
					{
						// On a failed save the next message is read inside the catch. After the last
						// message it is null and the loop ends; a read that throws leaves this method.
						msg = mboxReader.ReadNextMessage();
						if (msg != null)
							msg.BodyEncoding = Encoding.UTF8;
						continue;
					}
					try
					{
						// When the last message has been read, this read yields null and the
						// encoding assignment throws. That takes the continue path with msg null,
						// so the loop ends.
						msg = mboxReader.ReadNextMessage();
						msg.BodyEncoding = Encoding.UTF8;
					}
					catch
					{
						continue;
					}
					if (variables.stopExport)
						break;

					// Progress is published only after the next message was read successfully. The
					// final count for the file is written after the loop.
					variables.totExportedCountlist.Insert(variables.fileCount, variables.emailCount);
					variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
				}

				// A stopped export leaves the file loop here, so the current file is not marked
				// Completed and fileCount is not advanced.
				if (variables.stopExport)
					break;

				variables.exportStatus = "Completed";
				variables.totExportedCountlist.Insert(variables.fileCount, variables.emailCount);
				variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);

				// The total read here is 0 until countingmbox has stored its count for this index.
				Log.WriteLog("Total Messages Converted : " + variables.emailCount.ToString() + "/" + variables.totItenCountlist[variables.fileCount]);
				variables.fileCount++;
			}
			Log.WriteLog("\n");
			Log.WriteLog("Destination Path : " + variables.destination);

			// The status is left empty once every file is done or the run was stopped.
			variables.exportStatus = "";
		}

		/// <summary>
		/// Adds every message to PST storage: either one shared file at the destination or, with
		/// variables.separatePST, one PST per source file in the mirrored Tag folders. In shared
		/// mode the Tag path becomes a folder chain inside the PST; in separate mode the messages
		/// go into one subfolder named after the mbox file. Each message is converted to a
		/// MapiMessage and added with FolderInfo.AddMessage, and the loop, cap and progress lists
		/// follow save().
		/// </summary>
		public static void savetopst()
		{
			PersonalStorage pstFile = null;
			// The shared file is used only when separatePST is off. It is created in Unicode
			// format before any source file is read, and every file's folders are added to it.
			string pstpath = variables.destination + Path.DirectorySeparatorChar + "BrimeRelConvertedPST.pst";
			if (!variables.separatePST)
			{
				pstFile = PersonalStorage.Create(pstpath, FileFormatVersion.Unicode);
			}

			foreach (Node Filenode in variables.selectedFiles)
			{
				variables.emailCount = 0;
				if (variables.stopExport)
					break;

				Log.WriteLog("\n");
				Log.WriteLog("Path : " + Filenode.FullPath);
				string destpath = null;
				destpath = variables.destination;
				variables.exportStatus = "In Progress";
				variables.emailCount = 0;
				variables.mboxfile = Filenode.FullPath;

				FolderInfo folder = null;
				PersonalStorage pst = null;

				if (variables.separatePST)
				{
					if (variables.stopExport)
						break;
					string pstpath1 = null;

					var pathparts = Filenode.Tag.Split(Path.DirectorySeparatorChar);
					foreach (var part in pathparts)
					{
						destpath = Path.Combine(destpath, part);
						if (!Directory.Exists(destpath))
						{
							Directory.CreateDirectory(destpath);
						}
					}

					// Example: destination "/out", Tag "Archive/Inbox" and source
					// "/mail/Inbox.mbox" give "/out/Archive/Inbox/Inbox.pst".
					pstpath1 = destpath + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(Filenode.FullPath) + ".pst";

					// A PST left at that path by an earlier file or run is opened and extended
					// rather than replaced.
					if (!File.Exists(pstpath1))
					{
						pst = PersonalStorage.Create(pstpath1, FileFormatVersion.Unicode);
					}
					else
					{
						pst = PersonalStorage.FromFile(pstpath1) ;
					}
					// A subfolder named after the source file, for "Inbox.mbox" the name "Inbox",
					// is added under the PST root and receives this file's messages.
					folder = pst.RootFolder.AddSubFolder(Path.GetFileNameWithoutExtension(Filenode.FullPath));
				}
				else
				{
					if (variables.stopExport)
						break;

					// Walks the Tag parts through the shared PST, reusing a folder that already
					// exists and adding it otherwise, so files with a common Tag prefix share
					// those folders. Example: Tag "Archive/Inbox" gives root, then "Archive", then
					// "Inbox" below it.
					int rootloop = 0;
					var folderpath = Filenode.Tag.Split(Path.DirectorySeparatorChar);
					foreach (var part in folderpath)
					{
						if (rootloop == 0)
						{
							FolderInfo roottemp = new FolderInfo();
							// Only the first part goes through Path.GetFileName. The parts hold no
							// primary separator after Split, so on platforms without a distinct
							// alternate separator the name is unchanged.
							roottemp = pstFile.RootFolder.GetSubFolder(Path.GetFileName(part));
							if (roottemp == null)
							{
								rootfolder = pstFile.RootFolder.AddSubFolder(Path.GetFileName(part));
							}
							else
							{
								rootfolder = roottemp;
							}
							// parentfolder starts at the top folder and moves down one level for
							// each later part; the last level reached receives the messages.
							parentfolder = rootfolder;
							rootloop++;
						}
						else
						{
							FolderInfo regularSubfolder = new FolderInfo();
							regularSubfolder = parentfolder.GetSubFolder(part);
							if (regularSubfolder == null)
							{
								parentfolder = parentfolder.AddSubFolder(part);
							}
							else
							{
								parentfolder = regularSubfolder;
							}
							rootloop++;
						}
					}
					folder = parentfolder;
				}
				// A separate PST is released when its source file is done, on every path.
				using PersonalStorage separatePst = pst;
				if (variables.stopExport)
					break;

				variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
				variables.totExportedCountlist.Insert(variables.fileCount, 0);
				variables.mboxfilesList.Insert(variables.fileCount, Filenode.FullPath);

				lock (variables.totItenCountlist)
					variables.totItenCountlist.Insert(variables.fileCount, 0);
				variables.fileCountdisp = variables.fileCountdisp + 1;

				using MboxStorageReader mboxReader = new MboxrdStorageReader(new FileStream(Filenode.FullPath, FileMode.Open, FileAccess.Read), false);
				MailMessage msg = null;
				if (variables.stopExport)
					break;
				// Started only after the path was inserted into mboxfilesList at this index, which
				// countingmbox reads back.
				new Thread(new ParameterizedThreadStart(countingmbox)).Start(variables.fileCount);
				try
				{
					msg = mboxReader.ReadNextMessage();
					msg.BodyEncoding = Encoding.UTF8;
				}
				catch
				{
					continue;
				}
				while (msg != null)
				{
					if(variables.stopExport)
						break;
					if (variables.productType == "1" && variables.emailCount >= 25)
					{
						break;
					}
					try 
					{
						// The MAPI conversion and the add share one try, so a failure in either
						// skips just this message and reads the next.
						MapiMessage mapi = MapiMessage.FromMailMessage(msg);
						folder.AddMessage(mapi);
						variables.emailCount++;
					}
					catch
					{
						msg = mboxReader.ReadNextMessage();
						if (msg != null)
							msg.BodyEncoding = Encoding.UTF8;
						continue;
					}

					if (variables.stopExport)
						break;
					try
					{		
						msg = mboxReader.ReadNextMessage();
						msg.BodyEncoding = Encoding.UTF8;
					}
					catch
					{
						continue;
					}

					if (variables.stopExport)
						break;

					variables.totExportedCountlist.Insert(variables.fileCount, variables.emailCount);
					variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
				}

				// Here the status is set to Completed and the final count recorded before the stop
				// check, so a stopped file is shown as Completed, while fileCount does not
				// advance.
				variables.exportStatus = "Completed";
				variables.totExportedCountlist.Insert(variables.fileCount, variables.emailCount);
				variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);

				if (variables.stopExport)
					break;
				Log.WriteLog("Total Messages Converted : " + variables.emailCount.ToString() + "/" + variables.totItenCountlist[variables.fileCount]);
				variables.fileCount++;
			}
			// The loop is left by running through the list or by break, so the shared PST is
			// disposed here either way. In separate mode pstFile stays null and each per-file PST
			// was disposed by its using declaration.
			if (pstFile != null)
				pstFile.Dispose();
			variables.exportStatus = "";
			Log.WriteLog("\n");
			Log.WriteLog("Destination Path : " + variables.destination);
		}


	//Save To PDF
		public static void savetoPDF()
		{
			// Each message is first saved as HTML, so ext is ".html" for
			// get_email_file_path_using_message. That HTML is converted to PDF with Aspose.Words,
			// optionally rewritten through iText to embed the saved attachments, and then deleted.
			// Unlike save(), a stop sets the status to "Aborted" before breaking.
			variables.ext = ".html";

				foreach (Node Filenode in variables.selectedFiles)
				{
					if (variables.stopExport)
					{
						variables.exportStatus = "Aborted";
						break;
					}
					Log.WriteLog("\n");
					Log.WriteLog("Path : " + Filenode.FullPath);

					string destpath = null;
					destpath = variables.destination;
					variables.exportStatus = "In Progress";
					variables.emailCount = 0;
					variables.mboxfile = Filenode.FullPath;
					var pathparts = Filenode.Tag.Split(Path.DirectorySeparatorChar);
					foreach (var part in pathparts)
					{
						destpath = Path.Combine(destpath, part);
						if (!Directory.Exists(destpath))
						{
							Directory.CreateDirectory(destpath);
						}
					}
					MailMessage msg = null;
					if (variables.stopExport)
					{
						variables.exportStatus = "Aborted";
						break;
					}
					variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
					variables.totExportedCountlist.Insert(variables.fileCount, 0);

					variables.mboxfilesList.Insert(variables.fileCount, Filenode.FullPath);
					lock (variables.totItenCountlist)
						variables.totItenCountlist.Insert(variables.fileCount, 0);
					variables.fileCountdisp = variables.fileCountdisp + 1;

					using MboxStorageReader mboxReader = new MboxrdStorageReader(new FileStream(Filenode.FullPath, FileMode.Open, FileAccess.Read), false);
					if (variables.stopExport)
					{
						variables.exportStatus = "Aborted";
						break;
					}
					new Thread(new ParameterizedThreadStart(countingmbox)).Start(variables.fileCount);
					string savepath1 = null;
					try
					{
						if (variables.stopExport)
						{
							variables.exportStatus = "Aborted";
							break;
						}
						msg = mboxReader.ReadNextMessage();
						msg.BodyEncoding = Encoding.UTF8;
					}
					catch
					{
						continue;
					}
					while (msg != null)
					{
						if (variables.stopExport)
						{
							break;
						}
						if (variables.productType == "1" && variables.emailCount >= 25)
						{
							break;
						}
						try
						{
							// WriteHeader puts the header fields above the body in the HTML that
							// becomes the PDF.
							HtmlSaveOptions htmlsave = new HtmlSaveOptions() { HtmlFormatOptions = HtmlFormatOptions.WriteHeader | HtmlFormatOptions.DisplayAsOutlook, CheckBodyContentEncoding = true };
							MapiMessage mapi = MapiMessage.FromMailMessage(msg);

							savepath1 = get_email_file_path_using_message(mapi, variables.emailCount, destpath);

							msg.Save(savepath1, htmlsave);

							int len = savepath1.Length;

							var filename = "";
							try
							{
								// The PDF name replaces the last four characters, the "html" of
								// ".html", with "pdf". Example: "/out/Inbox/Hi-01-02-2020[3].html"
								// becomes "/out/Inbox/Hi-01-02-2020[3].pdf".
								filename = savepath1.Substring(0, len - 4);
								filename += "pdf";
								// A name over 250 characters is rebuilt from the first 250
								// characters of the HTML path plus "pdf", with no dot added.
								// Example: a 300-character HTML path gives a 253-character name.
								if (filename.Length > 250)
								{
									filename = savepath1.Remove(250, savepath1.Length - 250);
									filename += "pdf";
								}
								int c = 0;
								// When the PDF name is taken, the full HTML path gets a numbered
								// suffix: "...[3].html_0.pdf", then "...[3].html_1.pdf", until a
								// free name is found.
								while (File.Exists(filename))
								{
									filename = savepath1 + "_" + c.ToString() + ".pdf";
									c++;
								}
							}
							catch
							{
								// When naming fails, the next message is read, the HTML file is
								// removed and the loop continues without raising emailCount.
								msg = mboxReader.ReadNextMessage();
								if (msg != null)
									msg.BodyEncoding = Encoding.UTF8;

								if (File.Exists(savepath1))
									File.Delete(savepath1);

								continue;
							}
							// The HTML is read into memory here; the file itself is deleted only
							// after the PDF has been produced.
							byte[] bytes = File.ReadAllBytes(savepath1);

							#region Convert .eml to .html
							string attachment_name = string.Empty;
							// The attachments of all messages from this folder go into one
							// Attachments folder under the mirrored destination.
							string embededfiles_path = Path.Combine(destpath, "Attachments");

							foreach (MapiAttachment attachment in mapi.Attachments)
							{
								try
								{
									// The name comes from LongFileName, else DisplayName, else
									// FileName. Non-empty names are also collected, e.g. "a.txt;
									// b.pdf; ", and a non-empty list later decides whether
									// embedding runs.
									string attachedFileName = string.Empty;
									if (attachment.LongFileName != null)
									{
										attachedFileName = attachment.LongFileName;
									}
									else if (attachment.DisplayName != null)
									{
										attachedFileName = attachment.DisplayName;
									}
									else if (attachment.FileName != null)
									{
										attachedFileName = attachment.FileName;
									}
									if (attachedFileName.Length > 0)
									{
										attachment_name += attachedFileName;
										attachment_name += "; ";
									}
									// After trimming, characters not allowed in Windows file names
									// plus tab and newline become '_'. Example: " Q1: plan?.pdf"
									// becomes "Q1_ plan_.pdf".
									attachedFileName = attachedFileName.Trim();
									attachedFileName = attachedFileName.Replace(':', '_');
									attachedFileName = attachedFileName.Replace('*', '_');
									attachedFileName = attachedFileName.Replace('?', '_');
									attachedFileName = attachedFileName.Replace('>', '_');
									attachedFileName = attachedFileName.Replace('<', '_');
									attachedFileName = attachedFileName.Replace('|', '_');
									attachedFileName = attachedFileName.Replace('"', '_');
									attachedFileName = attachedFileName.Replace('\\', '_');
									attachedFileName = attachedFileName.Replace('/', '_');
									attachedFileName = attachedFileName.Replace('\t', '_');
									attachedFileName = attachedFileName.Replace('\n', '_');
									{
										if (!Directory.Exists(embededfiles_path))
										{
											Directory.CreateDirectory(embededfiles_path);
										}
									}
									{
										string filepath1 = Path.Combine(embededfiles_path, attachedFileName);
										FileInfo info = new FileInfo(filepath1);
										string ext1 = info.Extension;
										string fname = attachedFileName;
										if (ext1.Length > 0)
										{
											fname = attachedFileName.Substring(0, attachedFileName.Length - ext1.Length);
										}
										else
										{
											ext1 = "";
										}
										int count = 0;
										// A taken name gets a counter before its extension:
										// "report.pdf", then "report_0.pdf", then "report_1.pdf".
										// A name without an extension leaves ext1 empty, so the
										// counter goes at the end.
										while (File.Exists(filepath1))
										{
											filepath1 = embededfiles_path + "/" + fname + "_" + count.ToString() + ext1;
											count++;
										}
										// A failing attachment is skipped by the empty catch
										// below; the message still goes on to be converted.
										attachment.Save(filepath1);
									}
								}
								catch
								{
								}
							}

							string alteredText1 = Encoding.UTF8.GetString(bytes);

							if (variables.stopExport)
							{
								variables.exportStatus = "Aborted";
								break;
							}

							// The HTML bytes are decoded as UTF-8 and encoded again into the
							// memory stream that Aspose.Words loads with UTF-8 as its encoding.
							MemoryStream writer = new MemoryStream(Encoding.UTF8.GetBytes(alteredText1));
							StreamWriter sw = new StreamWriter(writer);
							sw.Write(alteredText1);
							sw.Flush();

							Aspose.Words.LoadOptions loadOptions = new Aspose.Words.LoadOptions();
							loadOptions.Encoding = System.Text.Encoding.UTF8;
							Aspose.Words.Document doc = new Aspose.Words.Document(writer, loadOptions);
							// The PDF written here under the chosen name is the file the iText
							// step below reads.
							doc.Save(filename, Aspose.Words.SaveFormat.Pdf);

							if (variables.stopExport)
							{
								variables.exportStatus = "Aborted";
								break;
							}

							// The iText copy goes beside it with "1.pdf" in place of ".pdf".
							// Example: "...[3].pdf" becomes "...[3]1.pdf".
							var iTextFile = filename.Remove(filename.Length - 4);
							iTextFile += "1.pdf";
							#endregion

							if (File.Exists(savepath1))
								File.Delete(savepath1);

							// Opening the Aspose.Words PDF for reading and the copy for writing in
							// one PdfDocument keeps the pages and allows file attachments to be
							// added; the copy is written as PDF 2.0.
							iText.Kernel.Pdf.PdfReader pdfReader = new iText.Kernel.Pdf.PdfReader(filename);

							iText.Kernel.Pdf.PdfWriter pdfWriter = new iText.Kernel.Pdf.PdfWriter(iTextFile, new iText.Kernel.Pdf.WriterProperties().SetPdfVersion( iText.Kernel.Pdf.PdfVersion.PDF_2_0));
							
							iText.Kernel.Pdf.PdfDocument pdfDoc = new iText.Kernel.Pdf.PdfDocument(pdfReader,pdfWriter);

							iText.Layout.Document document = new iText.Layout.Document(pdfDoc);
						
							try
							{
								// Only with embedAttach are the saved attachments embedded and the
								// copy moved over the original. Without it, the attachments stay
								// in the Attachments folder next to the PDFs.
								if (variables.embedAttach)
								{
									if (attachment_name.Length > 0)
									{
										// Each file in the folder is embedded under its own file
										// name and deleted right after, so when this succeeds the
										// folder is empty before the next message and can be
										// removed.
										foreach (string filepath in Directory.EnumerateFiles(embededfiles_path, ".", SearchOption.AllDirectories))
										{
											FileInfo file = new FileInfo(filepath);

											byte[] attach_bytes = File.ReadAllBytes(filepath);

											iText.Kernel.Pdf.Filespec.PdfFileSpec fileSpec = iText.Kernel.Pdf.Filespec.PdfFileSpec.CreateEmbeddedFileSpec(pdfDoc, attach_bytes, null, file.Name, null, null, null);
											pdfDoc.AddFileAttachment(file.Name, fileSpec);
										
											if (File.Exists(filepath))
												File.Delete(filepath);

										}
										if (Directory.Exists(embededfiles_path))
											Directory.Delete(embededfiles_path);
									}

									// Closing finishes writing the copy, so it has to happen
									// before the original is deleted and the copy renamed.
									pdfDoc.Close();

									File.Delete(filename);
									// The copy takes over the chosen name, so the final PDF keeps
									// it. The later delete of the copy's old name then finds no
									// file, which File.Delete allows.
									File.Move(iTextFile, filename);
									File.Delete(iTextFile);
								}
							}
							catch { }
							finally
							{
								// Without embedding, or when it failed, the document is closed
								// too and its copy removed, so the Aspose.Words PDF stays alone.
								pdfDoc.Close();
								File.Delete(iTextFile);
							}
							if (variables.stopExport)
							{
								variables.exportStatus = "Aborted";
								break;
							}
							// The count rises only after the whole PDF step, so a message that
							// fails anywhere in the try is not counted.
							variables.emailCount++;
						}					
						catch
						{
							msg = mboxReader.ReadNextMessage();
							if (msg != null)
								msg.BodyEncoding = Encoding.UTF8;
							continue;
						}
						if (variables.stopExport)
						{
							variables.exportStatus = "Aborted";
							break;
						}
						variables.totExportedCountlist.Insert(variables.fileCount, variables.emailCount);
						variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);

						if (variables.stopExport)
						{
							break;
						}
						// At the end of the file the read returns null, the encoding assignment
						// throws and the empty catch leaves msg null, so the loop ends.
						try
						{
							msg = mboxReader.ReadNextMessage();
							msg.BodyEncoding = Encoding.UTF8;
						}
						catch
						{
						}
					}
					// A stop sets "Aborted" and leaves the file loop before the file is marked
					// Completed or fileCount advances.
					if (variables.stopExport)
					{
						variables.exportStatus = "Aborted";
						break;
					}
					variables.exportStatus = "Completed";
					variables.totExportedCountlist.Insert(variables.fileCount, variables.emailCount);
					variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);

					Log.WriteLog("Total Messages Converted : " + variables.emailCount.ToString() + "/" + variables.totItenCountlist[variables.fileCount]);
					variables.fileCount++;
				}
			Log.WriteLog("\n");
			Log.WriteLog("Destination Path : " + variables.destination);

			variables.exportStatus = "";
		}
	
	//Save To TXT
		public static void savetoTXT()
		{
			// Same steps as savetoPDF up to the Aspose.Words load, which here saves plain text.
			// There is no iText stage, so the saved attachments stay in the Attachments folder.
			variables.ext = ".html";

				foreach (Node Filenode in variables.selectedFiles)
				{
					if (variables.stopExport)
					{
						variables.exportStatus = "Aborted";
						break;
					}
					Log.WriteLog("\n");
					Log.WriteLog("Path : " + Filenode.FullPath);

					string destpath = null;
					destpath = variables.destination;
					variables.exportStatus = "In Progress";
					variables.emailCount = 0;
					variables.mboxfile = Filenode.FullPath;
					var pathparts = Filenode.Tag.Split(Path.DirectorySeparatorChar);
					foreach (var part in pathparts)
					{
						destpath = Path.Combine(destpath, part);
						if (!Directory.Exists(destpath))
						{
							Directory.CreateDirectory(destpath);
						}
					}
					MailMessage msg = null;
					if (variables.stopExport)
					{
						variables.exportStatus = "Aborted";
						break;
					}
					variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
					variables.totExportedCountlist.Insert(variables.fileCount, 0);

					variables.mboxfilesList.Insert(variables.fileCount, Filenode.FullPath);
					lock (variables.totItenCountlist)
						variables.totItenCountlist.Insert(variables.fileCount, 0);
					variables.fileCountdisp = variables.fileCountdisp + 1;

					using MboxStorageReader mboxReader = new MboxrdStorageReader(new FileStream(Filenode.FullPath, FileMode.Open, FileAccess.Read), false);
					if (variables.stopExport)
					{
						variables.exportStatus = "Aborted";
						break;
					}
					new Thread(new ParameterizedThreadStart(countingmbox)).Start(variables.fileCount);
					string savepath1 = null;
					try
					{
						if (variables.stopExport)
						{
							variables.exportStatus = "Aborted";
							break;
						}
						msg = mboxReader.ReadNextMessage();
						msg.BodyEncoding = Encoding.UTF8;
					}
					catch
					{
						continue;
					}
					while (msg != null)
					{
						if (variables.stopExport)
						{
							break;
						}
						if (variables.productType == "1" && variables.emailCount >= 25)
						{
							break;
						}
						try
						{
							HtmlSaveOptions htmlsave = new HtmlSaveOptions() { HtmlFormatOptions = HtmlFormatOptions.WriteHeader | HtmlFormatOptions.DisplayAsOutlook, CheckBodyContentEncoding = true };

							MapiMessage mapi = MapiMessage.FromMailMessage(msg);

							savepath1 = get_email_file_path_using_message(mapi, variables.emailCount, destpath);

							msg.Save(savepath1, htmlsave);

							int len = savepath1.Length;

							var filename = "";
							try
							{
								// Example: "...[3].html" becomes "...[3].txt"; a taken name
								// becomes "...[3].html_0.txt", then "...[3].html_1.txt".
								filename = savepath1.Substring(0, len - 4);
								filename += "txt";
								if (filename.Length > 250)
								{
									filename = savepath1.Remove(250, savepath1.Length - 250);
									filename += "txt";
								}
								int c = 0;
								while (File.Exists(filename))
								{
									filename = savepath1 + "_" + c.ToString() + ".txt";
									c++;
								}
							}
							catch
							{
								msg = mboxReader.ReadNextMessage();
								if (msg != null)
									msg.BodyEncoding = Encoding.UTF8;

								if (File.Exists(savepath1))
									File.Delete(savepath1);

								continue;
							}
							byte[] bytes = File.ReadAllBytes(savepath1);

							#region Convert .eml to .html
							string attachment_name = string.Empty;
							string embededfiles_path = Path.Combine(destpath, "Attachments");

							foreach (MapiAttachment attachment in mapi.Attachments)
							{
								try
								{
									string attachedFileName = string.Empty;
									if (attachment.LongFileName != null)
									{
										attachedFileName = attachment.LongFileName;
									}
									else if (attachment.DisplayName != null)
									{
										attachedFileName = attachment.DisplayName;
									}
									else if (attachment.FileName != null)
									{
										attachedFileName = attachment.FileName;
									}

									if (attachedFileName.Length > 0)
									{
										attachment_name += attachedFileName;
										attachment_name += "; ";
									}
									attachedFileName = attachedFileName.Trim();
									attachedFileName = attachedFileName.Replace(':', '_');
									attachedFileName = attachedFileName.Replace('*', '_');
									attachedFileName = attachedFileName.Replace('?', '_');
									attachedFileName = attachedFileName.Replace('>', '_');
									attachedFileName = attachedFileName.Replace('<', '_');
									attachedFileName = attachedFileName.Replace('|', '_');
									attachedFileName = attachedFileName.Replace('"', '_');
									attachedFileName = attachedFileName.Replace('\\', '_');
									attachedFileName = attachedFileName.Replace('/', '_');
									attachedFileName = attachedFileName.Replace('\t', '_');
									attachedFileName = attachedFileName.Replace('\n', '_');
									{
										if (!Directory.Exists(embededfiles_path))
										{
											Directory.CreateDirectory(embededfiles_path);
										}
									}
									{
										string filepath1 = Path.Combine(embededfiles_path, attachedFileName);
										FileInfo info = new FileInfo(filepath1);
										string ext1 = info.Extension;
										string fname = attachedFileName;
										if (ext1.Length > 0)
										{
											fname = attachedFileName.Substring(0, attachedFileName.Length - ext1.Length);
										}
										else
										{
											ext1 = "";
										}
										int count = 0;
										while (File.Exists(filepath1))
										{
											filepath1 = embededfiles_path + "/" + fname + "_" + count.ToString() + ext1;
											count++;
										}
										attachment.Save(filepath1);
									}
								}
								catch { }
							}

							string alteredText1 = Encoding.UTF8.GetString(bytes);

							if (variables.stopExport)
							{
								variables.exportStatus = "Aborted";
								break;
							}
							MemoryStream writer = new MemoryStream(Encoding.UTF8.GetBytes(alteredText1));
							StreamWriter sw = new StreamWriter(writer);
							sw.Write(alteredText1);
							sw.Flush();

							Aspose.Words.LoadOptions loadOptions = new Aspose.Words.LoadOptions();
							loadOptions.Encoding = System.Text.Encoding.UTF8;

							Aspose.Words.Document doc = new Aspose.Words.Document(writer, loadOptions);
							// SaveFormat.Text writes the text content of the loaded HTML to the
							// .txt file.
							doc.Save(filename, Aspose.Words.SaveFormat.Text);

							// The HTML file is deleted only after the text file was written. If
							// the conversion throws, the outer catch reads the next message and
							// this HTML file stays on disk.
							if (File.Exists(savepath1))
								File.Delete(savepath1);

							if (variables.stopExport)
							{
								variables.exportStatus = "Aborted";
								break;
							}
							#endregion

							variables.emailCount++;
						}
						catch
						{
							msg = mboxReader.ReadNextMessage();
							if (msg != null)
								msg.BodyEncoding = Encoding.UTF8;
							continue;
						}
						if (variables.stopExport)
						{
							variables.exportStatus = "Aborted";
							break;
						}
						variables.totExportedCountlist.Insert(variables.fileCount, variables.emailCount);
						variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);

						if (variables.stopExport)
						{
							break;
						}
						try
						{
							msg = mboxReader.ReadNextMessage();
							msg.BodyEncoding = Encoding.UTF8;
						}
						catch
						{
						}
					}
					if (variables.stopExport)
					{
						variables.exportStatus = "Aborted";
						break;
					}
					variables.exportStatus = "Completed";
					variables.totExportedCountlist.Insert(variables.fileCount, variables.emailCount);
					variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);

					Log.WriteLog("Total Messages Converted : " + variables.emailCount.ToString() + "/" + variables.totItenCountlist[variables.fileCount]);
					variables.fileCount++;
				}
			Log.WriteLog("\n");
			Log.WriteLog("Destination Path : " + variables.destination);

			variables.exportStatus = "";
		}

	//Save To DOC
		public static void savetoDOC()
		{
			// Same steps as savetoTXT, but each converted message is saved in the Word .doc
			// format.
			variables.ext = ".html";

				foreach (Node Filenode in variables.selectedFiles)
				{
					if (variables.stopExport)
					{
						variables.exportStatus = "Aborted";
						break;
					}
					Log.WriteLog("\n");
					Log.WriteLog("Path : " + Filenode.FullPath);

					string destpath = null;
					destpath = variables.destination;
					variables.exportStatus = "In Progress";
					variables.emailCount = 0;
					variables.mboxfile = Filenode.FullPath;
					var pathparts = Filenode.Tag.Split(Path.DirectorySeparatorChar);
					foreach (var part in pathparts)
					{
						destpath = Path.Combine(destpath, part);
						if (!Directory.Exists(destpath))
						{
							Directory.CreateDirectory(destpath);
						}
					}
					MailMessage msg = null;
					if (variables.stopExport)
					{
						variables.exportStatus = "Aborted";
						break;
					}
					variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
					variables.totExportedCountlist.Insert(variables.fileCount, 0);

					variables.mboxfilesList.Insert(variables.fileCount, Filenode.FullPath);
					lock (variables.totItenCountlist)
						variables.totItenCountlist.Insert(variables.fileCount, 0);
					variables.fileCountdisp = variables.fileCountdisp + 1;

					using MboxStorageReader mboxReader = new MboxrdStorageReader(new FileStream(Filenode.FullPath, FileMode.Open, FileAccess.Read), false);
					if (variables.stopExport)
					{
						variables.exportStatus = "Aborted";
						break;
					}
					new Thread(new ParameterizedThreadStart(countingmbox)).Start(variables.fileCount);
					string savepath1 = null;
					try
					{
						if (variables.stopExport)
						{
							variables.exportStatus = "Aborted";
							break;
						}
						msg = mboxReader.ReadNextMessage();
						msg.BodyEncoding = Encoding.UTF8;
					}
					catch
					{
						continue;
					}
					while (msg != null)
					{
						if (variables.stopExport)
						{
							break;
						}
						if (variables.productType == "1" && variables.emailCount >= 25)
						{
							break;
						}
						try
						{
							HtmlSaveOptions htmlsave = new HtmlSaveOptions() { HtmlFormatOptions = HtmlFormatOptions.WriteHeader | HtmlFormatOptions.DisplayAsOutlook, CheckBodyContentEncoding = true };

							MapiMessage mapi = MapiMessage.FromMailMessage(msg);

							savepath1 = get_email_file_path_using_message(mapi, variables.emailCount, destpath);

							msg.Save(savepath1, htmlsave);

							int len = savepath1.Length;

							var filename = "";
							try
							{
								// Example: "...[3].html" becomes "...[3].doc"; a taken name
								// becomes "...[3].html_0.doc", then "...[3].html_1.doc".
								filename = savepath1.Substring(0, len - 4);
								filename += "doc";
								if (filename.Length > 250)
								{
									filename = savepath1.Remove(250, savepath1.Length - 250);
									filename += "doc";
								}
								int c = 0;
								while (File.Exists(filename))
								{
									filename = savepath1 + "_" + c.ToString() + ".doc";
									c++;
								}
							}
							catch
							{
								msg = mboxReader.ReadNextMessage();
								if (msg != null)
									msg.BodyEncoding = Encoding.UTF8;

								if (File.Exists(savepath1))
									File.Delete(savepath1);

								continue;
							}
							byte[] bytes = File.ReadAllBytes(savepath1);

							#region Convert .eml to .html
							string attachment_name = string.Empty;
							string embededfiles_path = Path.Combine(destpath, "Attachments");

							foreach (MapiAttachment attachment in mapi.Attachments)
							{
								try
								{
									string attachedFileName = string.Empty;
									if (attachment.LongFileName != null)
									{
										attachedFileName = attachment.LongFileName;
									}
									else if (attachment.DisplayName != null)
									{
										attachedFileName = attachment.DisplayName;
									}
									else if (attachment.FileName != null)
									{
										attachedFileName = attachment.FileName;
									}

									if (attachedFileName.Length > 0)
									{
										attachment_name += attachedFileName;
										attachment_name += "; ";
									}
									attachedFileName = attachedFileName.Trim();
									attachedFileName = attachedFileName.Replace(':', '_');
									attachedFileName = attachedFileName.Replace('*', '_');
									attachedFileName = attachedFileName.Replace('?', '_');
									attachedFileName = attachedFileName.Replace('>', '_');
									attachedFileName = attachedFileName.Replace('<', '_');
									attachedFileName = attachedFileName.Replace('|', '_');
									attachedFileName = attachedFileName.Replace('"', '_');
									attachedFileName = attachedFileName.Replace('\\', '_');
									attachedFileName = attachedFileName.Replace('/', '_');
									attachedFileName = attachedFileName.Replace('\t', '_');
									attachedFileName = attachedFileName.Replace('\n', '_');
									{
										if (!Directory.Exists(embededfiles_path))
										{
											Directory.CreateDirectory(embededfiles_path);
										}
									}
									{
										string filepath1 = Path.Combine(embededfiles_path, attachedFileName);

										FileInfo info = new FileInfo(filepath1);
										string ext1 = info.Extension;
										string fname = attachedFileName;
										if (ext1.Length > 0)
										{
											fname = attachedFileName.Substring(0, attachedFileName.Length - ext1.Length);
										}
										else
										{
											ext1 = "";
										}
										int count = 0;
										while (File.Exists(filepath1))
										{
											filepath1 = embededfiles_path + "/" + fname + "_" + count.ToString() + ext1;
											count++;
										}
										attachment.Save(filepath1);
									}
								}
								catch { }
							}

							string alteredText1 = Encoding.UTF8.GetString(bytes);

							if (variables.stopExport)
							{
								variables.exportStatus = "Aborted";
								break;
							}
							MemoryStream writer = new MemoryStream(Encoding.UTF8.GetBytes(alteredText1));
							StreamWriter sw = new StreamWriter(writer);
							sw.Write(alteredText1);
							sw.Flush();

							Aspose.Words.LoadOptions loadOptions = new Aspose.Words.LoadOptions();
							loadOptions.Encoding = System.Text.Encoding.UTF8;
							Aspose.Words.Document doc = new Aspose.Words.Document(writer, loadOptions);
							// SaveFormat.Doc writes the loaded HTML, headers included, as a Word
							// document under the name chosen above.
							doc.Save(filename, Aspose.Words.SaveFormat.Doc);

							if (File.Exists(savepath1))
								File.Delete(savepath1);

							if (variables.stopExport)
							{
								variables.exportStatus = "Aborted";
								break;
							}
							#endregion

							variables.emailCount++;
						}
						catch
						{
							msg = mboxReader.ReadNextMessage();
							if (msg != null)
								msg.BodyEncoding = Encoding.UTF8;
							continue;
						}
						if (variables.stopExport)
						{
							variables.exportStatus = "Aborted";
							break;
						}
						variables.totExportedCountlist.Insert(variables.fileCount, variables.emailCount);
						variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);

						if (variables.stopExport)
						{
							break;
						}

						try
						{
							msg = mboxReader.ReadNextMessage();
							msg.BodyEncoding = Encoding.UTF8;
						}
						catch
						{
						}
					}
					if (variables.stopExport)
					{
						variables.exportStatus = "Aborted";
						break;
					}
					variables.exportStatus = "Completed";
					variables.totExportedCountlist.Insert(variables.fileCount, variables.emailCount);
					variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);

					Log.WriteLog("Total Messages Converted : " + variables.emailCount.ToString() + "/" + variables.totItenCountlist[variables.fileCount]);
					variables.fileCount++;
				}
			Log.WriteLog("\n");
			Log.WriteLog("Destination Path : " + variables.destination);

			variables.exportStatus = "";
		}

	//Save To HTML
		public static void savetoHTML()
		{
			// Writes each message as an HTML file in the mirrored folder and saves its attachments
			// as separate files under an Attachments subfolder. The HTML file is the final output;
			// nothing is converted or deleted afterwards.
			variables.ext = ".html";
			string attachtemp = Path.GetTempPath();
			attachtemp = (attachtemp.Substring(attachtemp.Length - 1, 1) != "/") ?  attachtemp + "/MBOXWizardforMac" : attachtemp + "MBOXWizardforMac";
			if (!Directory.Exists(attachtemp))
			{
					Directory.CreateDirectory(attachtemp);
			}

				foreach (Node Filenode in variables.selectedFiles)
				{
					if (variables.stopExport)
					{
						break;
					}
					Log.WriteLog("\n");
					Log.WriteLog("Path : " + Filenode.FullPath);

					string destpath = null;
					destpath = variables.destination;
					variables.exportStatus = "In Progress";
					variables.emailCount = 0;
					variables.mboxfile = Filenode.FullPath;
					var pathparts = Filenode.Tag.Split(Path.DirectorySeparatorChar);
					foreach (var part in pathparts)
					{
						destpath = Path.Combine(destpath, part);
						if (!Directory.Exists(destpath))
						{
							Directory.CreateDirectory(destpath);
						}
					}
					MailMessage msg = null;
					if (variables.stopExport)
					{
						break;
					}
					variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
					variables.totExportedCountlist.Insert(variables.fileCount, 0);

					variables.mboxfilesList.Insert(variables.fileCount, Filenode.FullPath);
					lock (variables.totItenCountlist)
						variables.totItenCountlist.Insert(variables.fileCount, 0);
					variables.fileCountdisp = variables.fileCountdisp + 1;

					using MboxStorageReader mboxReader = new MboxrdStorageReader(new FileStream(Filenode.FullPath, FileMode.Open, FileAccess.Read), false);
					new Thread(new ParameterizedThreadStart(countingmbox)).Start(variables.fileCount);
					string savepath1 = null;
					if (variables.stopExport)
					{
						break;
					}
					try
					{
						msg = mboxReader.ReadNextMessage();
						msg.BodyEncoding = Encoding.UTF8;
					}
					catch
					{
						continue;
					}
					while (msg != null)
					{
						if (variables.stopExport)
						{
							break;
						}
						if (variables.productType == "1" && variables.emailCount >= 25)
						{
							break;
						}
						try
						{
							HtmlSaveOptions htmlsave = new HtmlSaveOptions() { HtmlFormatOptions = HtmlFormatOptions.WriteHeader | HtmlFormatOptions.DisplayAsOutlook, CheckBodyContentEncoding = true };
							
							MapiMessage mapi = MapiMessage.FromMailMessage(msg);
							savepath1 = get_email_file_path_using_message(mapi, variables.emailCount, destpath);

							msg.Save(savepath1, htmlsave);
							// A stop here leaves the HTML file written, while the message is not
							// counted and its attachments are not saved.
							if (variables.stopExport)
							{
								break;
							}
							//create Attachments
							string attachment_name = string.Empty;

							// Attachment names follow the same rules as in savetoPDF:
							// LongFileName, then DisplayName, then FileName, unsafe characters
							// replaced, and a numbered suffix when a name is taken.
							foreach (MapiAttachment attachment in mapi.Attachments)
							{
								try
								{
									string attachedFileName = string.Empty;
									if (attachment.LongFileName != null)
									{
										attachedFileName = attachment.LongFileName;
									}
									else if (attachment.DisplayName != null)
									{
										attachedFileName = attachment.DisplayName;
									}
									else if (attachment.FileName != null)
									{
										attachedFileName = attachment.FileName;
									}

									if (attachedFileName.Length > 0)
									{
										attachment_name += attachedFileName;
										attachment_name += "; ";
									}
									attachedFileName = attachedFileName.Trim();
									attachedFileName = attachedFileName.Replace(':', '_');
									attachedFileName = attachedFileName.Replace('*', '_');
									attachedFileName = attachedFileName.Replace('?', '_');
									attachedFileName = attachedFileName.Replace('>', '_');
									attachedFileName = attachedFileName.Replace('<', '_');
									attachedFileName = attachedFileName.Replace('|', '_');
									attachedFileName = attachedFileName.Replace('"', '_');
									attachedFileName = attachedFileName.Replace('\\', '_');
									attachedFileName = attachedFileName.Replace('/', '_');
									attachedFileName = attachedFileName.Replace('\t', '_');
									attachedFileName = attachedFileName.Replace('\n', '_');
									{
										string attachmentspath = Path.Combine(destpath, "Attachments");
										if (!Directory.Exists(attachmentspath))
										{
											Directory.CreateDirectory(attachmentspath);
										}
										string filepath1 = Path.Combine(attachmentspath, attachedFileName);

										FileInfo info = new FileInfo(filepath1);
										string ext1 = info.Extension;
										string fname = attachedFileName;
										if (ext1.Length > 0)
										{
											fname = attachedFileName.Substring(0, attachedFileName.Length - ext1.Length);
										}
										else
										{
											ext1 = "";
										}
										int count = 0;
										while (File.Exists(filepath1))
										{
											filepath1 = attachmentspath + "/" + fname + "_" + count.ToString() + ext1;
											count++;
										}
										attachment.Save(filepath1);
									}
								}
								catch (Exception ex)
								{
									// A failed attachment is only written to the debug output; the
									// message still counts as exported.
									Debug.WriteLine(string.Format("{0} exception caught", ex));
								}
							}
							if (variables.stopExport)
							{
								break;
							}
							// The count rises after the HTML and its attachments were written and
							// no stop was seen.
							variables.emailCount++;
						}
						catch
						{
							msg = mboxReader.ReadNextMessage();
							if (msg != null)
								msg.BodyEncoding = Encoding.UTF8;
							continue;
						}
						if (variables.stopExport)
						{
							break;
						}
						variables.totExportedCountlist.Insert(variables.fileCount, variables.emailCount);
						variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
						try
						{
							msg = mboxReader.ReadNextMessage();
							msg.BodyEncoding = Encoding.UTF8;
						}
						catch
						{
						}
					}
					if (variables.stopExport)
					{
						break;
					}
					variables.exportStatus = "Completed";
					variables.totExportedCountlist.Insert(variables.fileCount, variables.emailCount);
					variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);

					Log.WriteLog("Total Messages Converted : " + variables.emailCount.ToString() + "/" + variables.totItenCountlist[variables.fileCount]);
					variables.fileCount++;
				}
			variables.exportStatus = "";
			Log.WriteLog("\n");
			Log.WriteLog("Destination Path : " + variables.destination);
		}


	//Save To MHT
		public static void savetoMHT()
		{
			// Same flow as savetoHTML, but each message is saved in MHT form with ".mht" as the
			// extension, and its attachments are also saved as separate files.
			variables.ext = ".mht";
			string attachtemp = Path.GetTempPath();
			attachtemp = (attachtemp.Substring(attachtemp.Length - 1, 1) != "/") ?  attachtemp + "/MBOXWizardforMac" : attachtemp + "MBOXWizardforMac";
			if (!Directory.Exists(attachtemp))
			{
			    Directory.CreateDirectory(attachtemp);
			}

				foreach (Node Filenode in variables.selectedFiles)
				{
					if (variables.stopExport)
					{
						break;
					}
					Log.WriteLog("\n");
					Log.WriteLog("Path : " + Filenode.FullPath);

					string destpath = null;
					destpath = variables.destination;
					variables.exportStatus = "In Progress";
					variables.emailCount = 0;
					variables.mboxfile = Filenode.FullPath;
					var pathparts = Filenode.Tag.Split(Path.DirectorySeparatorChar);
					foreach (var part in pathparts)
					{
						destpath = Path.Combine(destpath, part);
						if (!Directory.Exists(destpath))
						{
							Directory.CreateDirectory(destpath);
						}
					}
					MailMessage msg = null;
					if (variables.stopExport)
					{
						break;
					}
					if (variables.productType == "1" && variables.emailCount >= 25)
					{
						break;
					}
					variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
					variables.totExportedCountlist.Insert(variables.fileCount, 0);

					variables.mboxfilesList.Insert(variables.fileCount, Filenode.FullPath);
					lock (variables.totItenCountlist)
						variables.totItenCountlist.Insert(variables.fileCount, 0);
					variables.fileCountdisp = variables.fileCountdisp + 1;

					using MboxStorageReader mboxReader = new MboxrdStorageReader(new FileStream(Filenode.FullPath, FileMode.Open, FileAccess.Read), false);
					new Thread(new ParameterizedThreadStart(countingmbox)).Start(variables.fileCount);
					string savepath1 = null;
					if (variables.stopExport)
					{
						break;
					}
					try
					{
						msg = mboxReader.ReadNextMessage();
						msg.BodyEncoding = Encoding.UTF8;
					}
					catch
					{
						continue;
					}
					while (msg != null)
					{
						if (variables.stopExport)
						{
							break;
						}
						if (variables.productType == "1" && variables.emailCount >= 25)
						{
							break;
						}
						try
						{
							// WriteHeader puts the header fields above the body in the MHT output.
							MhtSaveOptions mhtsave = new MhtSaveOptions() { MhtFormatOptions = MhtFormatOptions.WriteHeader | MhtFormatOptions.DisplayAsOutlook, CheckBodyContentEncoding = true };

							MapiMessage mapi = MapiMessage.FromMailMessage(msg);
							savepath1 = get_email_file_path_using_message(mapi, variables.emailCount, destpath);

							msg.Save(savepath1, mhtsave);

							//create Attachments
							string attachment_name = string.Empty;

							foreach (MapiAttachment attachment in mapi.Attachments)
							{
								try
								{
									string attachedFileName = string.Empty;
									if (attachment.LongFileName != null)
									{
										attachedFileName = attachment.LongFileName;
									}
									else if (attachment.DisplayName != null)
									{
										attachedFileName = attachment.DisplayName;
									}
									else if (attachment.FileName != null)
									{
										attachedFileName = attachment.FileName;
									}

									if (attachedFileName.Length > 0)
									{
										attachment_name += attachedFileName;
										attachment_name += "; ";
									}
									attachedFileName = attachedFileName.Trim();
									attachedFileName = attachedFileName.Replace(':', '_');
									attachedFileName = attachedFileName.Replace('*', '_');
									attachedFileName = attachedFileName.Replace('?', '_');
									attachedFileName = attachedFileName.Replace('>', '_');
									attachedFileName = attachedFileName.Replace('<', '_');
									attachedFileName = attachedFileName.Replace('|', '_');
									attachedFileName = attachedFileName.Replace('"', '_');
									attachedFileName = attachedFileName.Replace('\\', '_');
									attachedFileName = attachedFileName.Replace('/', '_');
									attachedFileName = attachedFileName.Replace('\t', '_');
									attachedFileName = attachedFileName.Replace('\n', '_');
									{
										string attachmentspath = Path.Combine(destpath, "Attachments");
										if (!Directory.Exists(attachmentspath))
										{
											Directory.CreateDirectory(attachmentspath);
										}
										string filepath1 = Path.Combine(attachmentspath, attachedFileName);
										FileInfo info = new FileInfo(filepath1);
										string ext1 = info.Extension;
										string fname = attachedFileName;
										if (ext1.Length > 0)
										{
											fname = attachedFileName.Substring(0, attachedFileName.Length - ext1.Length);
										}
										else
										{
											ext1 = "";
										}
										int count = 0;
										while (File.Exists(filepath1))
										{
											filepath1 = attachmentspath + "/" + fname + "_" + count.ToString() + ext1;
											count++;
										}
										attachment.Save(filepath1);
									}
								}
								catch (Exception ex)
								{
									Debug.WriteLine(string.Format("{0} exception caught", ex));
								}
							}
							if (variables.stopExport)
							{
								break;
							}
							variables.emailCount++;
						}
						catch
						{
							msg = mboxReader.ReadNextMessage();
							if (msg != null)
								msg.BodyEncoding = Encoding.UTF8;
							continue;
						}
						if (variables.stopExport)
						{
							break;
						}
						variables.totExportedCountlist.Insert(variables.fileCount, variables.emailCount);
						variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
						try
						{
							msg = mboxReader.ReadNextMessage();
							msg.BodyEncoding = Encoding.UTF8;
						}
						catch
						{
						}
					}
					if (variables.stopExport)
					{
						break;
					}
					variables.exportStatus = "Completed";
					variables.totExportedCountlist.Insert(variables.fileCount, variables.emailCount);
					variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);

					Log.WriteLog("Total Messages Converted : " + variables.emailCount.ToString() + "/" + variables.totItenCountlist[variables.fileCount]);
					variables.fileCount++;
				}
			variables.exportStatus = "";
			Log.WriteLog("\n");
			Log.WriteLog("Destination Path : " + variables.destination);
		}

	//Save To MBOX
		public static void savetoMBOX ()
		{
			// Copies messages into new mbox files through an MboxrdStorageWriter, one output file
			// per source file. For exportType "MBOX" the file goes into the mirrored Tag folders;
			// for the other type handled here the Tag parts become nested ".sbd" folders and the
			// file sits in the parent of the deepest one.
			variables.ext = ".mbox";
			string attachtemp = Path.GetTempPath();
			attachtemp = (attachtemp.Substring(attachtemp.Length - 1, 1) != "/") ?  attachtemp + "/MBOXWizardforMac" : attachtemp + "MBOXWizardforMac";
			if (!Directory.Exists(attachtemp))
			{
			    Directory.CreateDirectory(attachtemp);
			}
				foreach (Node Filenode in variables.selectedFiles)
				{
					if (variables.stopExport)
						break;
					Log.WriteLog("\n");
					Log.WriteLog("Path : " + Filenode.FullPath);
				string destpath = null;
					if (variables.exportType == "MBOX")
					{
					destpath = variables.destination;
					variables.exportStatus = "In Progress";
					variables.emailCount = 0;
					variables.mboxfile = Filenode.FullPath;
					var pathparts = Filenode.Tag.Split(Path.DirectorySeparatorChar);
					string mboxname = Path.GetFileNameWithoutExtension(Filenode.FullPath);
					for (int i = 0; i < pathparts.Length; i++)
					{
						var part = pathparts[i];
						// Mirroring stops at the last Tag part when it is the source's own name, so
						// the output file is not placed inside a folder of the same name.
						if (i == pathparts.Length - 1 && part == mboxname)
						{
							break;
						}
						destpath = Path.Combine(destpath, part);
						if (!Directory.Exists(destpath))
						{
							Directory.CreateDirectory(destpath);
						}
					}

					// Example: destination "/out", Tag "Mail/Inbox" and source "Inbox.mbox" create
					// only "/out/Mail" and give "/out/Mail/Inbox.mbox"; with Tag "Inbox" alone the
					// output is "/out/Inbox.mbox".
					destpath = destpath + Path.DirectorySeparatorChar + mboxname + variables.ext;
				}
					else if (variables.exportType == "Thunderbird")
					{
						String newtbdir = null;
						// The top folder is a fixed prefix plus the destination folder's own name
						// plus ".sbd", created inside the destination.
						newtbdir = Path.Combine (variables.destination, "MBOXWizard_" + Path.GetFileName (variables.destination) + ".sbd");
						if (!Directory.Exists(newtbdir))
						{
							Directory.CreateDirectory(newtbdir);
						}
						variables.exportStatus = "In Progress";
						variables.emailCount = 0;
						variables.mboxfile = Filenode.FullPath;
						var pathparts = Filenode.Tag.Split(Path.DirectorySeparatorChar);
						string mbxname = Path.GetFileNameWithoutExtension(Filenode.FullPath);
						// The last level is created too: Tag "Mail/Inbox" makes
						// ".../Mail.sbd/Inbox.sbd", and the output then sits in "Mail.sbd" next to
						// that empty "Inbox.sbd" folder.
						foreach (var part in pathparts)
						{
							newtbdir = Path.Combine(newtbdir, part + ".sbd");
							if (!Directory.Exists(newtbdir))
							{
								Directory.CreateDirectory(newtbdir);
							}
						}
						// Takes the last directory off to place the mbox file beside it.
						// Example: ".../A.sbd/B.sbd" becomes ".../A.sbd" + "/" + "Inbox.mbox".
						destpath = Path.GetDirectoryName (newtbdir) + Path.DirectorySeparatorChar + mbxname + variables.ext;
					}
					// FileMode.Create replaces an existing file of the same name. The file is
					// created before the first read, so a source with no readable first message
					// still leaves an empty output file.
					using (Stream output = new FileStream(destpath, FileMode.Create))
					{
						using (MboxStorageWriter writer = new MboxrdStorageWriter(output, true))
						{
							if (variables.stopExport)
							{
								// A break inside these using blocks leaves the file loop after the
								// writer and the stream have been disposed.
								break;
							}

							variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
							variables.totExportedCountlist.Insert(variables.fileCount, 0);

							variables.mboxfilesList.Insert(variables.fileCount, Filenode.FullPath); 
							lock (variables.totItenCountlist)
								variables.totItenCountlist.Insert(variables.fileCount, 0);
							variables.fileCountdisp = variables.fileCountdisp + 1;

							using MboxStorageReader mboxReader = new MboxrdStorageReader(new FileStream(Filenode.FullPath, FileMode.Open, FileAccess.Read), false);
							MailMessage msg = null;

							new Thread(new ParameterizedThreadStart(countingmbox)).Start(variables.fileCount);
							try
							{
								if (variables.stopExport)
								{
									break;
								}

								msg = mboxReader.ReadNextMessage();
								msg.BodyEncoding = Encoding.UTF8;
							}
							catch
							{
								continue;
							}
							while (msg != null)
							{
								if (variables.stopExport)
								{
									break;
								}
								if (variables.productType == "1" && variables.emailCount >= 25)
								{
									break;
								}
								try
								{
									// WriteMessage appends the message to the output stream in
									// mboxrd form. A failing message is skipped and the next one
									// is read.
									writer.WriteMessage(msg);
									variables.emailCount++;
								}
								catch
								{
									msg = mboxReader.ReadNextMessage();
									if (msg != null)
										msg.BodyEncoding = Encoding.UTF8;
									continue;
								}
								// After writing an item, check whether the export was stopped
								if (variables.stopExport)
								{
									break;
								}

								variables.totExportedCountlist.Insert(variables.fileCount, variables.emailCount);
								variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);

								try
								{
									msg = mboxReader.ReadNextMessage();
									msg.BodyEncoding = Encoding.UTF8;
								}
								catch
								{
								}
							}
						}
					}
					if (variables.stopExport)
					{
						break;
					}
					variables.exportStatus = "Completed";
					variables.totExportedCountlist.Insert(variables.fileCount, variables.emailCount);
					variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);

					Log.WriteLog("Total Messages Converted : " + variables.emailCount.ToString() + "/" + variables.totItenCountlist[variables.fileCount]);
					variables.fileCount++;
				}
			variables.exportStatus = "";
			Log.WriteLog("\n");
			Log.WriteLog("Destination Path : " + variables.destination);
		}
	
	//Converting Main MBOX Message To CSV Format
		public static void savetoCSV()
		{
			// Writes one CSV file per source file, named after it and placed like the mbox output,
			// with a header row and one record per message built by GetCSVStringFromEmail.
			// Attachments are saved into an Attachments folder beside the CSV.
			variables.ext = ".csv";
				foreach (Node Filenode in variables.selectedFiles)
				{
					if (variables.stopExport)
						break;
					Log.WriteLog("\n");
					Log.WriteLog("Path : " + Filenode.FullPath);
					variables.emailCount = 0;
				string savepath = null;
				string destpath = null;
				destpath = variables.destination;
					variables.exportStatus = "In Progress";
					variables.emailCount = 0;
					variables.mboxfile = Filenode.FullPath;
					var pathparts = Filenode.Tag.Split(Path.DirectorySeparatorChar);
					string mboxname = Path.GetFileNameWithoutExtension(Filenode.FullPath);
					for (int i = 0; i < pathparts.Length; i++)
					{
						var part = pathparts[i];
						if (i == pathparts.Length - 1 && part == mboxname)
						{
							break;
						}
						destpath = Path.Combine(destpath, part);
						if (!Directory.Exists(destpath))
						{
							Directory.CreateDirectory(destpath);
						}
					}
				// Example: destination "/out", Tag "Inbox" and source "Inbox.mbox" give
				// "/out/Inbox.csv"; Tag "Mail/Inbox" gives "/out/Mail/Inbox.csv".
				savepath = destpath + Path.DirectorySeparatorChar + mboxname + variables.ext;

					if (variables.stopExport)
						break;

					variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
					variables.totExportedCountlist.Insert(variables.fileCount, 0);

					variables.mboxfilesList.Insert(variables.fileCount, Filenode.FullPath);
					lock (variables.totItenCountlist)
						variables.totItenCountlist.Insert(variables.fileCount, 0);
					variables.fileCountdisp = variables.fileCountdisp + 1;

				using MboxStorageReader mboxfileReader = new MboxrdStorageReader(new FileStream(Filenode.FullPath, FileMode.Open, FileAccess.Read), false);
				MailMessage mailmsg = null;
				new Thread(new ParameterizedThreadStart(countingmbox)).Start(variables.fileCount);
				if (variables.stopExport)
					break;
				try
				{
					mailmsg = mboxfileReader.ReadNextMessage();
					mailmsg.BodyEncoding = Encoding.UTF8;
				}
				catch
				{
					continue;
				}

				while (mailmsg != null)
				{
					MapiMessage mapiobj = null;
					string attachmentspath = null;
					if (variables.stopExport || (variables.productType == "1" && variables.emailCount >= 25))
						break;
					try
					{
						// The Attachments folder is created and its path passed on only when the
						// message has attachments; otherwise attachmentspath stays null.
						mapiobj = MapiMessage.FromMailMessage(mailmsg, MapiConversionOptions.UnicodeFormat);
						if (mapiobj.Attachments.Count > 0)
						{
							attachmentspath = Path.Combine(destpath, "Attachments");
							if (!Directory.Exists(attachmentspath))
							{
								Directory.CreateDirectory(attachmentspath);
							}
						}
					}
					catch
					{
						mailmsg = mboxfileReader.ReadNextMessage();
						if (mailmsg != null)
							mailmsg.BodyEncoding = Encoding.UTF8;
						continue;
					}

					try
					{
						// The header is written only when the file is missing, so a CSV left by an
						// earlier run is appended to, not replaced. The header has no line break
						// at its end; each record is appended as "\r\n" followed by the record.
						if (!File.Exists(savepath))
						{
							string txt1 = "\"Date\",\"Subject\",\"Body\",\"From:\",\"To:\",\"CC:\",\"Attachments:\",\"Attachments Path:\"";
							System.IO.File.WriteAllText(savepath, txt1, Encoding.UTF8);
						}
					}
					catch
					{
						mailmsg = mboxfileReader.ReadNextMessage();
						if (mailmsg != null)
							mailmsg.BodyEncoding = Encoding.UTF8;
						continue;
					}

					string filetempcsv = string.Empty;

					try
					{
						filetempcsv = GetCSVStringFromEmail(mapiobj, mailmsg, attachmentspath);
						System.IO.File.AppendAllText(savepath, "\r\n");
						System.IO.File.AppendAllText(savepath, filetempcsv);
					}
					catch
					{
						mailmsg = mboxfileReader.ReadNextMessage();
						if (mailmsg != null)
							mailmsg.BodyEncoding = Encoding.UTF8;
						continue;
					}

					if (variables.stopExport)
						break;

					// Here the count rises only after the record was appended and no stop was
					// seen.
					variables.emailCount++;
					variables.totExportedCountlist.Insert(variables.fileCount, variables.emailCount);
					variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);

					try
					{
						mailmsg = mboxfileReader.ReadNextMessage();
						mailmsg.BodyEncoding = Encoding.UTF8;
					}
					catch
					{
					}
				}

				if (variables.stopExport)
					break;

					variables.exportStatus = "Completed";
					variables.totExportedCountlist.Insert(variables.fileCount, variables.emailCount);
					variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
					Log.WriteLog("Total Messages Converted : " + variables.emailCount.ToString() + "/" + variables.totItenCountlist[variables.fileCount]);
					variables.fileCount++;
				}
			variables.exportStatus = "";
			Log.WriteLog("\n");
			Log.WriteLog("Destination Path : " + variables.destination);
		}

		//End Convert To CSV
		public static void savetoOffice365()
		{
			// Uploads each message to an Exchange mailbox through variables.client. For every file
			// it reads the mailbox info, finds or creates a folder named variables.rootname at the
			// mailbox root and then one folder per Tag part below it, and appends the messages to
			// the last one.
			rootUri = null;
			foreach (Node Filenode in variables.selectedFiles)
			{
				if (variables.stopExport)
					break;
				Log.WriteLog("\n");
				Log.WriteLog("Path : " + Filenode.FullPath);
				variables.emailCount = 0;
				variables.exportStatus = "In Progress";
				variables.emailCount = 0;
				variables.mboxfile = Filenode.FullPath;
				try
				{
					// Mailbox info is requested again for every file. A failure skips the file
					// before any progress entry or counting thread is created.
					mailboxInfo = variables.client.GetMailboxInfo();
				}
				catch
				{
					continue;
				}
				rootUri = mailboxInfo.RootUri;
				if (rootUri != null)
				{
					ExchangeFolderInfo exchangeFolderInfo = null;
					// FolderExists hands a match back through the out parameter; null leads to a
					// new folder whose URI is used instead.
					variables.client.FolderExists(rootUri, variables.rootname, out exchangeFolderInfo);
					if (exchangeFolderInfo == null)
					{
						root = variables.client.CreateFolder(rootUri, variables.rootname);
						variables.client.ListSubFolders(rootUri);

						exInfoUri = root.Uri;
					}
					else
					{
						exInfoUri = exchangeFolderInfo.Uri;
					}
					parentUri = exInfoUri;
				}
				var o365folderpath = Filenode.Tag.Split(Path.DirectorySeparatorChar);
				// Example: rootname "Import" and Tag "Mail/Inbox" give Import, then Mail, then
				// Inbox, each found or created under the previous URI. A part whose lookup throws
				// is skipped, and a failed create leaves parentUri unchanged, so the following
				// parts go one level higher.
				foreach (var part in o365folderpath)
				{
					ExchangeFolderInfo xfi = null;
					try
					{
						variables.client.FolderExists(parentUri, part, out xfi);
					}
					catch
					{
						continue;
					}
					try
					{
						if (xfi == null)
						{
							parent = variables.client.CreateFolder(parentUri, part);
							parentUri = parent.Uri;
						}
						else
						{
							parentUri = xfi.Uri;
						}

					}
					catch (Exception)
					{
					}
				}
				MailMessage msg = null;
				if (variables.stopExport)
					break;
				if (variables.productType == "1" && variables.emailCount >= 25)
					break;
				variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
				variables.totExportedCountlist.Insert(variables.fileCount, 0);

				variables.mboxfilesList.Insert(variables.fileCount, Filenode.FullPath);
				lock (variables.totItenCountlist)
					variables.totItenCountlist.Insert(variables.fileCount, 0);
				variables.fileCountdisp = variables.fileCountdisp + 1;

				using MboxStorageReader mboxReader = new MboxrdStorageReader(new FileStream(Filenode.FullPath, FileMode.Open, FileAccess.Read), false);
				new Thread(new ParameterizedThreadStart(countingmbox)).Start(variables.fileCount);

				if (variables.stopExport)
					break;
				try
				{
					msg = mboxReader.ReadNextMessage();
					msg.BodyEncoding = Encoding.UTF8;
				}
				catch
				{
					continue;
				}
				while (msg != null)
				{
					if (variables.stopExport || (variables.productType == "1" && variables.emailCount >= 25))
						break;
					try
					{
						// AppendMessage uploads the message into the folder that the walk above
						// reached.
						variables.client.AppendMessage(parentUri, msg);
						variables.emailCount++;
					}
					catch
					{
						msg = mboxReader.ReadNextMessage();
						if (msg != null)
							msg.BodyEncoding = Encoding.UTF8;
						continue;
					}
					try
					{
							msg = mboxReader.ReadNextMessage();
							msg.BodyEncoding = Encoding.UTF8;
						}
						catch
						{
							continue;
						}

						if (variables.stopExport)
						break;
					variables.totExportedCountlist.Insert(variables.fileCount, variables.emailCount);
					variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
				}
				if (variables.stopExport)
					break;
				variables.exportStatus = "Completed";
				variables.totExportedCountlist.Insert(variables.fileCount, variables.emailCount);
				variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);

				Log.WriteLog("Total Messages Converted : " + variables.emailCount.ToString() + "/" + variables.totItenCountlist[variables.fileCount]);
				variables.fileCount++;
			}
			variables.exportStatus = "";
			Log.WriteLog("\n");
			Log.WriteLog("Destination Path : " + variables.destination);
		}

	//Save To Imap
		public static void savetoImap()
		{
			// Appends each message to an IMAP folder built from variables.rootname and the Tag
			// parts, with '/' between levels. The folder setup runs for every file before the file
			// is registered in the progress lists.
			foreach (Node Filenode in variables.selectedFiles)
			{
				if (variables.stopExport)
					break;
				Log.WriteLog("\n");
				Log.WriteLog("Path : " + Filenode.FullPath);
				variables.emailCount = 0;
				variables.exportStatus = "In Progress";
				variables.emailCount = 0;
				variables.mboxfile = Filenode.FullPath;
				// The root folder is looked up for every file. When it is missing it is created
				// and its given name starts the walk; otherwise the Name of the found folder does.
				string imaprootfolder = variables.rootname;
				ImapFolderInfo finfo = null;
				variables.imapClient.ExistFolder(imaprootfolder, out finfo);

				if (finfo == null)
				{
					variables.imapClient.CreateFolder(imaprootfolder);

					variables.imapClient.ListFolders(imaprootfolder);
					imapParent = imaprootfolder;
				}
				else
				{
					imapParent = finfo.Name;
				}
				{
					var imapfolderpath = Filenode.Tag.Split(Path.DirectorySeparatorChar);
					foreach (var part in imapfolderpath)
					{
						string destination = null;
						// Double spaces become single ones in one pass: "My  Mail" becomes "My
						// Mail", while three spaces become two.
						if (part.Contains("  "))
						{
							var part1 = part.Replace("  ", " ");
							// Example: rootname "Import" and Tag "Mail/Inbox" give "Import/Mail"
							// and then "Import/Mail/Inbox".
							destination = imapParent + "/" + part1;
						}
						else
						{
							destination = imapParent + "/" + part;
						}
						ImapFolderInfo fold = null;
						variables.imapClient.ExistFolder(destination, out fold);
						if (fold == null)
						{
							// The new folder is created by its full path from the root, with the
							// export root selected first.
							variables.imapClient.SelectFolder(imaprootfolder);
							variables.imapClient.CreateFolder(destination);
							imapParent = destination;
						}
						else
						{
							imapParent = fold.Name;
						}
					}
					if (variables.stopExport)
					break;
				}
				MailMessage msg = null;
				variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
				variables.totExportedCountlist.Insert(variables.fileCount, 0);

				variables.mboxfilesList.Insert(variables.fileCount, Filenode.FullPath);
				lock (variables.totItenCountlist)
					variables.totItenCountlist.Insert(variables.fileCount, 0);
				variables.fileCountdisp = variables.fileCountdisp + 1;

				using MboxStorageReader mboxReader = new MboxrdStorageReader(new FileStream(Filenode.FullPath, FileMode.Open, FileAccess.Read), false);
				if (variables.stopExport)
					break;
				new Thread(new ParameterizedThreadStart(countingmbox)).Start(variables.fileCount);
				try
				{
					msg = mboxReader.ReadNextMessage();
					msg.BodyEncoding = Encoding.UTF8;
				}
				catch
				{
					continue;
				}
				while (msg != null)
				{
					if (variables.stopExport || (variables.productType == "1" && variables.emailCount >= 25))
						break;
					try
					{
						// Messages go into the deepest folder reached by the walk above.
						variables.imapClient.AppendMessage(imapParent, msg);
						variables.emailCount++;
					}
					catch
					{
						msg = mboxReader.ReadNextMessage();
						if (msg != null)
							msg.BodyEncoding = Encoding.UTF8;
						continue;
					}
					if (variables.stopExport)
						break;
					try
					{
						msg = mboxReader.ReadNextMessage();
						msg.BodyEncoding = Encoding.UTF8;
					}
					catch
					{
						continue;
					}
					variables.totExportedCountlist.Insert(variables.fileCount, variables.emailCount);
					variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
				}
				if (variables.stopExport)
					break;
				variables.exportStatus = "Completed";
				variables.totExportedCountlist.Insert(variables.fileCount, variables.emailCount);
				variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);

				Log.WriteLog("Total Messages Converted : " + variables.emailCount.ToString() + "/" + variables.totItenCountlist[variables.fileCount]);
				variables.fileCount++;
				if (variables.stopExport)
				break;
			}
			variables.exportStatus = "";
			Log.WriteLog("\n");
			// The log names the account type instead of a local path, because the messages went to
			// the server.
			Log.WriteLog("Destination Path : Check your " + variables.exportType + " account");
		}
#endregion

		public static void savetoPDFsample()
		{
			// Converts each message to a .doc file: it is saved as HTML with the default options,
			// loaded from that file by Aspose.Words, saved in Doc format, and the HTML is deleted.
			// Unlike the other methods it has no stop checks, no 25-message cap and no per-file
			// log, and it sets no body encoding.
			variables.ext = ".html";
			string attachtemp = Path.GetTempPath();
			// Adds a fixed folder name to the temp path, putting "/" in front when the path does
			// not already end in one. Example: "/var/tmp" becomes "/var/tmp/" plus the name.
			attachtemp = (attachtemp.Substring(attachtemp.Length - 1, 1) != "/") ?  attachtemp + "/MBOXWizardforMac" : attachtemp + "MBOXWizardforMac";
			if (!Directory.Exists(attachtemp))
			{
				Directory.CreateDirectory(attachtemp);
			}

			foreach (Node Filenode in variables.selectedFiles)
			{
				string destpath = null;
				destpath = variables.destination;
				variables.exportStatus = "In Progress";
				variables.emailCount = 0;
				variables.mboxfile = Filenode.FullPath;
				var pathparts = Filenode.Tag.Split(Path.DirectorySeparatorChar);
				foreach (var part in pathparts)
				{
					destpath = Path.Combine(destpath, part);
					if (!Directory.Exists(destpath))
					{
						Directory.CreateDirectory(destpath);
					}
				}
				MailMessage msg = null;
				variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
				variables.totExportedCountlist.Insert(variables.fileCount, 0);

				variables.mboxfilesList.Insert(variables.fileCount, Filenode.FullPath);
				lock (variables.totItenCountlist)
					variables.totItenCountlist.Insert(variables.fileCount, 0);
				variables.fileCountdisp = variables.fileCountdisp + 1;

				using MboxStorageReader mboxReader = new MboxrdStorageReader(new FileStream(Filenode.FullPath, FileMode.Open, FileAccess.Read), false);
				new Thread(new ParameterizedThreadStart(countingmbox)).Start(variables.fileCount);
				string savepath1 = null;
				try
				{
					msg = mboxReader.ReadNextMessage();
				}
				catch
				{
					continue;
				}
				while (msg != null)
				{
					try
					{
						HtmlSaveOptions htmlsave = new HtmlSaveOptions();
						htmlsave.HtmlFormatOptions = HtmlFormatOptions.WriteHeader;
						htmlsave.CheckBodyContentEncoding = true;
						MapiMessage mapi = MapiMessage.FromMailMessage(msg);

						savepath1 = get_email_file_path_using_message(mapi, variables.emailCount, destpath);

						msg.Save(savepath1, Aspose.Email.SaveOptions.DefaultHtml);

						int len = savepath1.Length;

						var filename = "";
						try
						{
							// Example: "...[3].html" becomes "...[3].doc"; a taken name becomes
							// "...[3].html_0.doc".
							filename = savepath1.Substring(0, len - 4);
							filename += "doc";
							if (filename.Length > 250)
							{
								filename = savepath1.Remove(250, savepath1.Length - 250);
								filename += "doc";
							}
							int c = 0;
							while (File.Exists(filename))
							{
								filename = savepath1 + "_" + c.ToString() + ".doc";
								c++;
							}
							// The chosen HTML and .doc paths are written to the console.
							Console.WriteLine(savepath1);
							Console.WriteLine(filename);
						}
						catch
						{
							msg = mboxReader.ReadNextMessage();

							if (File.Exists(savepath1))
								File.Delete(savepath1);

							continue;
						}
						string bodyText = File.ReadAllText(savepath1);
						string headerText = null;
						string charset = "utf-8";
						headerText = "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html;charset=" + charset + "\"></head><body>";

						try
						{
							if (mapi.DeliveryTime.ToString().Length > 0)
							{
								headerText = headerText + "<b>Date : " + mapi.DeliveryTime.ToString() + "</b><br />";
							}
							else if (msg.Date.ToString().Length > 0)
							{
								headerText = headerText + "<b>Date : " + msg.Date.ToString() + "</b><br />";
							}
						}
						catch (Exception ex)
						{
							Debug.WriteLine(string.Format("{0} exception caught", ex));
						}

						try
						{
							if (msg.From.ToString().Length > 0)
							{
								headerText = headerText + "<b>From : " + msg.From.ToString() + "</b><br />";
							}
						}
						catch (Exception ex)
						{
							Debug.WriteLine(string.Format("{0} exception caught", ex));
						}

						try
						{
							if (msg.To.ToString().Length > 0)
							{
								headerText = headerText + "<b>To : " + msg.To.ToString() + "</b><br />";
							}
						}
						catch (Exception ex)
						{
							Debug.WriteLine(string.Format("{0} exception caught", ex));
						}

						try
						{
							if (msg.CC.Count > 0)
							{
								headerText = headerText + "<b>Cc : " + msg.CC.ToString() + "</b><br />";
							}
						}
						catch (Exception ex)
						{
							Debug.WriteLine(string.Format("{0} exception caught", ex));
						}

						try
						{
							if (msg.Bcc.Count > 0)
							{
								headerText = headerText + "<b>BCc : " + msg.Bcc.ToString() + "</b><br />";
							}
						}
						catch (Exception ex)
						{
							Debug.WriteLine(string.Format("{0} exception caught", ex));
						}

						try
						{
							if (msg.Subject.Length > 0)
							{
								headerText = headerText + "<b>Subject : " + msg.Subject + "</b><br />";
							}
						}
						catch (Exception ex)
						{
							Debug.WriteLine(string.Format("{0} exception caught", ex));
						}

						string attachment_name = string.Empty;
						foreach (MapiAttachment attachment in mapi.Attachments)
						{
							try
							{
								string attachedFileName = string.Empty;
								if (attachment.LongFileName != null)
								{
									attachedFileName = attachment.LongFileName;
								}
								else if (attachment.DisplayName != null)
								{
									attachedFileName = attachment.DisplayName;
								}
								else if (attachment.FileName != null)
								{
									attachedFileName = attachment.FileName;
								}

								if (attachedFileName.Length > 0)
								{
									attachment_name += attachedFileName;
									attachment_name += "; ";
								}
								attachedFileName = attachedFileName.Trim();
								attachedFileName = attachedFileName.Replace(':', '_');
								attachedFileName = attachedFileName.Replace('*', '_');
								attachedFileName = attachedFileName.Replace('?', '_');
								attachedFileName = attachedFileName.Replace('>', '_');
								attachedFileName = attachedFileName.Replace('<', '_');
								attachedFileName = attachedFileName.Replace('|', '_');
								attachedFileName = attachedFileName.Replace('"', '_');
								attachedFileName = attachedFileName.Replace('\\', '_');
								attachedFileName = attachedFileName.Replace('/', '_');
								attachedFileName = attachedFileName.Replace('\t', '_');
								attachedFileName = attachedFileName.Replace('\n', '_');
								string filepath1 = null;
								// With embedAttach the attachment goes to the temp folder made
								// above, otherwise to Attachments beside the output. No numbered
								// suffix is added here, so attachments with the same cleaned name
								// get the same path.
								if (variables.embedAttach)
								{
									filepath1 = Path.Combine(attachtemp, attachedFileName);
								}
								else
								{
									string attachmentspath = Path.Combine(destpath, "Attachments");
									if (!Directory.Exists(attachmentspath))
									{
										Directory.CreateDirectory(attachmentspath);
									}
									filepath1 = Path.Combine(attachmentspath, attachedFileName);
								}
								attachment.Save(filepath1);
							}
							catch (Exception ex)
							{
								Debug.WriteLine(string.Format("{0} exception caught", ex));
							}
						}
						if (attachment_name.Length > 0)
						{
							headerText = headerText + "<b>Attachments : " + attachment_name + "<b><br />";
						}
						headerText += "\r\n";
						headerText += bodyText;
						headerText += "</body></html>";

						try
						{
							// The .doc is made from the saved HTML file. A conversion failure
							// reads the next message, deletes the HTML and continues without
							// counting.
							Aspose.Words.Document doc = new Aspose.Words.Document(savepath1);
							doc.Save(filename, Aspose.Words.SaveFormat.Doc);
						}
						catch (Exception)
						{
							msg = mboxReader.ReadNextMessage();
							if (File.Exists(savepath1))
								File.Delete(savepath1);
							continue;
						}

						if (File.Exists(savepath1))
							File.Delete(savepath1);

						variables.emailCount++;
					}
					catch
					{
						msg = mboxReader.ReadNextMessage();
						continue;
					}
					variables.totExportedCountlist.Insert(variables.fileCount, variables.emailCount);
					variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
					try
					{
						// At the end of the file the read returns null and the loop ends.
						msg = mboxReader.ReadNextMessage();
					}
					catch
					{
					}
				}
				// This runs for every file, so a file whose first read returns null is also marked
				// Completed and advances fileCount.
				variables.exportStatus = "Completed";
				variables.totExportedCountlist.Insert(variables.fileCount, variables.emailCount);
				variables.exportStatlist.Insert(variables.fileCount, variables.exportStatus);
				variables.fileCount++;
			}
			// The count is cleared once all files are done.
			variables.emailCount = 0;
			variables.exportStatus = "";
		}

	//Counting Available Mail in Mbox
		public static void countingmbox(object fileIndex)
		{
			// MBOX file count: the index that the export loop had when it started this thread
			int filetoGetCount = (int)fileIndex;
			// The file is opened again with its own read-only stream, so counting does not move
			// the export loop's reader. Both opens use read access with the default read sharing,
			// so they can be open at the same time.
			int count = 0;

			using MboxrdStorageReader mboxFileReader = new MboxrdStorageReader(new FileStream(variables.mboxfilesList[filetoGetCount], FileMode.Open, FileAccess.Read),false);
				// Counting runs on this thread, so the export loop goes on without waiting for the
				// total.
				count = mboxFileReader.GetTotalItemsCount ();
			
				// Set at the file's own index, which the export loop's 0 placeholder holds, even
				// when the export has already moved on to a later file. The list is locked while
				// the export loop inserts into it, and is empty again once Back has cleared it.
				lock (variables.totItenCountlist)
					if (filetoGetCount < variables.totItenCountlist.Count)
						variables.totItenCountlist[filetoGetCount] = count;
			
		}
		public static string GetCSVStringFromEmail( MapiMessage mapiMessageObj, MailMessage mailMessageObj, string strFolderPath)
		{
		  // To avoid code errors due to unhandled exception
			string strEmailAsCSVRecord = string.Empty;
				try
				{
						char cQuotes = '"';
						char cComma = ',';

						// 1. Email Delivery Date
						try
						{
							DateTime datetest = mapiMessageObj.DeliveryTime;
							// DateTime.ToString() uses the current culture's default date and time
							// format, so the text of this field depends on the machine.
							strEmailAsCSVRecord += cQuotes + datetest.ToString() + cQuotes + cComma;
						}
						catch
						{
							strEmailAsCSVRecord += cQuotes.ToString() + cQuotes + cComma;
						}

						try
						{
							// Quotes are removed from the subject as from the other fields,
							// because fields are quoted with no escaping.
							strEmailAsCSVRecord += cQuotes + mapiMessageObj.Subject.Replace("\"", "") + cQuotes + cComma;
						}
						catch
						{
							strEmailAsCSVRecord += cQuotes.ToString() + cQuotes + cComma;
						}

						// Email Message Body
						try
						{
							string emailBody = mapiMessageObj.Body;
							emailBody = emailBody.Replace("\"", "");

							// The body is cut to its first 32500 characters.
							if (emailBody.Length > 32500)
							{
								emailBody = emailBody.Remove(32500);
							}
							strEmailAsCSVRecord += cQuotes + emailBody + cQuotes + cComma;

						}
						catch
						{
							strEmailAsCSVRecord += cQuotes.ToString() + cQuotes + cComma;

						}
					// Email From Address
						try
						{
						string senderEmailAddress = mapiMessageObj.SenderEmailAddress;
						senderEmailAddress = senderEmailAddress.Replace("\"", "");
						senderEmailAddress  = senderEmailAddress .Replace (",", ";");

							strEmailAsCSVRecord += cQuotes + senderEmailAddress + cQuotes + cComma;
						}
						catch {
							strEmailAsCSVRecord += cQuotes.ToString() + cQuotes + cComma;

						}

						// Email To Address
						try
						{
						// DisplayTo and DisplayCc hold the display text of the recipients; an
						// empty or failing value gives an empty quoted field.
						string displayTo = mapiMessageObj.DisplayTo;
						displayTo = displayTo.Replace("\"", "");
						displayTo = displayTo.Replace(",", ";");

						strEmailAsCSVRecord += cQuotes + displayTo + cQuotes + cComma;
						}
						catch
						{
							strEmailAsCSVRecord += cQuotes.ToString() + cQuotes + cComma;
						}

						// Email CC Address
						try
						{
						string displayCc = mapiMessageObj.DisplayCc;
						displayCc = displayCc.Replace("\"", "");
						displayCc = displayCc.Replace(",", ";");

						strEmailAsCSVRecord += cQuotes + displayCc + cQuotes + cComma;
						}
						catch
						{
							strEmailAsCSVRecord += cQuotes.ToString() + cQuotes + cComma;
						}

					string attachedFiles = string.Empty;

					try
					{
						foreach (MapiAttachment attachment in mapiMessageObj.Attachments)
						{
							string attachedFileName = string.Empty;

							if (attachment.LongFileName != null)
							{
								attachedFileName = attachment.LongFileName;
							}
							else if (attachment.DisplayName != null)
							{
								attachedFileName = attachment.DisplayName;
							}
							else if (attachment.FileName != null)
							{
								attachedFileName = attachment.FileName;
							}

							// Only attachments with a non-empty name are listed and saved; the
							// name is cleaned of the same characters as in the file exports.
							if (attachedFileName.Length > 0)
							{
								attachedFiles += attachedFileName;
								attachedFiles += "; ";

								attachedFileName = attachedFileName.Trim();
								attachedFileName = attachedFileName.Replace(':', '_');
								attachedFileName = attachedFileName.Replace('*', '_');
								attachedFileName = attachedFileName.Replace('?', '_');
								attachedFileName = attachedFileName.Replace('>', '_');
								attachedFileName = attachedFileName.Replace('<', '_');
								attachedFileName = attachedFileName.Replace('|', '_');
								attachedFileName = attachedFileName.Replace('"', '_');
								attachedFileName = attachedFileName.Replace('\\', '_');
								attachedFileName = attachedFileName.Replace('/', '_');
								attachedFileName = attachedFileName.Replace('\t', '_');
								attachedFileName = attachedFileName.Replace('\n', '_');

								try
								{
									// No numbered suffix is added here, so attachments with the
									// same cleaned name in this folder get the same path.
									string strFileName = strFolderPath + "/" + attachedFileName;
									attachment.Save(strFileName);
								}
								catch{ }
							}
						}

						strEmailAsCSVRecord += (cQuotes + attachedFiles + cQuotes + cComma);

					}
					catch {
							strEmailAsCSVRecord += cQuotes.ToString() + cQuotes + cComma;
					
					}
					try
					{
					// The path column appears only when a name was listed, so a record holds seven
					// or eight quoted fields, each followed by a comma.
					if (attachedFiles.Length > 0)
					{
			
							strEmailAsCSVRecord += (cQuotes + strFolderPath + cQuotes + cComma);
							return strEmailAsCSVRecord;
					}
					else
							return strEmailAsCSVRecord;
					}
					catch
					{
						return strEmailAsCSVRecord;
					}
				}
				catch
				{
						// Anything that throws outside the field blocks returns the part of the
						// record built so far.
						return strEmailAsCSVRecord;

				}
		}

	//Generating Path For Email And Attachments To Save
		public static string get_email_file_path_using_message(MapiMessage msg, int message_num, string folder_name)
		{
			// Builds "<folder><separator><name>[n]<ext>". Example: folder "/out/Inbox", message 3,
			// ext ".eml", nameType 0 and subject "Q1/Q2" dated 1 February 2020 give
			// "/out/Inbox/Q1_Q2-01-02-2020[3].eml".
			char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
			// The bracketed count keeps names distinct when sender, subject and date repeat. The
			// length passed on adds one for the separator, e.g. "[3].eml" is 7 characters, so 8
			// are reserved.
			var end_str = "[" + message_num.ToString() + "]" + variables.ext;
			var msg_from = "";
			var msg_subject = "";
			if (msg.SenderSmtpAddress != null)
				msg_from = msg.SenderSmtpAddress;
			if (msg.Subject != null)
				msg_subject = msg.Subject;

			string filename;
			filename = get_email_file_name(msg_from, msg_subject, msg.DeliveryTime, folder_name.Length, end_str.Length + 1, message_num);

			// Invalid characters are replaced one for one, so the length estimate made above still
			// holds. Which characters are invalid depends on the platform; '/' is replaced on
			// every platform.
			foreach (char invalidName in invalidFileNameChars)
				filename = filename.Replace(invalidName.ToString(), "_");
			return folder_name + Path.DirectorySeparatorChar + filename + end_str;
		}

		public static string get_email_file_name(string msg_from, string msg_subject, DateTime msg_date, int folder_name_len, int pad_len, int count)
		{
			//Long File name length limit
			string filename = "";
			// remaining_chars_allowed is how far the estimated path would exceed 259 characters;
			// when positive, the subject is shortened by that many characters. nameType 0 counts
			// only the subject, nameType 1 adds the 10-character date and one dash, and nameTypes
			// 2 to 8 also add the sender and a second dash. Example for nameType 0: folder 200,
			// reserved 9 and subject 60 give 200 + 9 + 60 - 259 = 10, so 50 subject characters
			// remain.
			int subjectLength = msg_subject.Length;
			int to_len = 10;
			int maximum_len = 259;
			if (variables.nameType == 0)
			{
				var remaining_chars_allowed = folder_name_len + pad_len + subjectLength - maximum_len;
				var formated_date = "";

				// Example: 1 February 2020 gives "01-02-2020", so subject "Hello" gives
				// "Hello-01-02-2020".
				formated_date = msg_date.ToString("dd-MM-yyyy");
				if (remaining_chars_allowed > 0)
				{
					// When the excess is larger than the whole subject, the length passed to
					// Substring is negative and ArgumentOutOfRangeException reaches the caller,
					// whose catch skips the message.
					filename = msg_subject.Substring(0, subjectLength - remaining_chars_allowed) + "-" + formated_date;
				}
				else
				{
					filename = msg_subject + "-" + formated_date;
				}
			}
			else if (variables.nameType == 1)
			{
				var remaining_chars_allowed = folder_name_len + pad_len + subjectLength + to_len + 1 - maximum_len;
				var formated_date = "";

				formated_date = msg_date.ToString("yyyy-MM-dd");
				if (remaining_chars_allowed > 0)
				{
					filename = msg_from + "-" + msg_subject.Substring(0, subjectLength - remaining_chars_allowed) + "-" + formated_date;
				}
				else
				{
					filename = msg_from + "-" + msg_subject + "-" + formated_date;
				}
			}
			else if(variables.nameType == 2)
			{
				var remaining_chars_allowed = (folder_name_len + pad_len + msg_from.Length + subjectLength + to_len + 2) - maximum_len;
				var formated_date = "";

				formated_date = msg_date.ToString("dd-MM-yyyy");
				if (remaining_chars_allowed > 0)
				{
					filename = msg_from + "-" + msg_subject.Substring(0, subjectLength - remaining_chars_allowed) + "-" + formated_date;
				}
				else
				{
					filename = msg_from + "-" + msg_subject + "-" + formated_date;
				}
			}
			else if (variables.nameType == 3)
			{
				var remaining_chars_allowed = (folder_name_len + pad_len + msg_from.Length + subjectLength + to_len + 2) - maximum_len;
				var formated_date = "";

				formated_date = msg_date.ToString("dd-MM-yyyy");
				if (remaining_chars_allowed > 0)
				{
					filename = formated_date + "-" + msg_from + "-" + msg_subject.Substring(0, subjectLength - remaining_chars_allowed);
				}
				else
				{
					filename = formated_date + "-" + msg_from + "-" + msg_subject;
				}
			}
			else if (variables.nameType == 4)
			{
				var remaining_chars_allowed = (folder_name_len + pad_len + msg_from.Length + subjectLength + to_len + 2) - maximum_len;
				var formated_date = "";

				// hh is the 12-hour clock with no AM/PM marker, so 01:30 and 13:30 give the same
				// text and only the bracketed count keeps such names apart. The colons are
				// replaced later only on platforms where they are invalid in file names.
				formated_date = msg_date.ToString("yyyy-MM-dd hh:mm:ss");
				if (remaining_chars_allowed > 0)
				{
					filename = formated_date + "-" + msg_from + "-" + msg_subject.Substring(0, subjectLength - remaining_chars_allowed);
				}
				else
				{
					filename = formated_date + "-" + msg_from + "-" + msg_subject;
				}
			}
			else if (variables.nameType == 5)
			{
				var remaining_chars_allowed = (folder_name_len + pad_len + msg_from.Length + subjectLength + to_len + 2) - maximum_len;
				var formated_date = "";

				// Both branches give only the date and time, e.g. "2020-02-01-0130"; the subject
				// and sender are not used.
				formated_date = msg_date.ToString("yyyy-MM-dd-hhmm");
				if (remaining_chars_allowed > 0)
				{
					filename = formated_date;
				}
				else
				{
					filename = formated_date;
				}
			}
			else if (variables.nameType == 6)
			{
				var remaining_chars_allowed = (folder_name_len + pad_len + msg_from.Length + subjectLength + to_len + 2) - maximum_len;
				var formated_date = "";

				formated_date = msg_date.ToString("yyyy-MM-dd-hhmm");
				if (remaining_chars_allowed > 0)
				{
					filename = msg_from + "-" + formated_date;
				}
				else
				{
					filename = msg_from + "-" + formated_date;
				}
			}
			else if (variables.nameType == 7)
			{
				var remaining_chars_allowed = (folder_name_len + pad_len + msg_from.Length + subjectLength + to_len + 2) - maximum_len;
				var formated_date = "";

				formated_date = msg_date.ToString("MM-dd-yyyy");
				if (remaining_chars_allowed > 0)
				{
					filename = formated_date + "-" + msg_subject.Substring(0, subjectLength - remaining_chars_allowed) + "-" + msg_from;
				}
				else
				{
					filename = formated_date + "-" + msg_subject + "-" + msg_from;
				}
			}
			else if (variables.nameType == 8)
			{
				var remaining_chars_allowed = (folder_name_len + pad_len + msg_from.Length + subjectLength + to_len + 2) - maximum_len;
				var formated_date = "";

				formated_date = msg_date.ToString("yyyy-MM-dd");
				if (remaining_chars_allowed > 0)
				{
					filename = formated_date + "-" + msg_from + "-" + msg_subject.Substring(0, subjectLength - remaining_chars_allowed);
				}
				else
				{
					filename = formated_date + "-" + msg_from + "-" + msg_subject;
				}
			}
			else if (variables.nameType == 9)
			{
				// An empty name leaves only the bracketed count and extension, e.g. "[3].eml"; any
				// nameType value not listed here also returns an empty name.
				filename = "";
			}

	return filename;
		}

    }
}
